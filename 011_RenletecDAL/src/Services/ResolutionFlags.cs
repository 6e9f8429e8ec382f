using System;

namespace Renletec.DAL.Services
{
	[Flags]
	public enum ResolutionFlags
	{
		Client = 1,
		Order = 2,
		Attachment = 4,
		Production = 8,
		Workflow = 16,
		Measurement = 32,

		/// <summary>
		/// All leaves out Workflow.
		/// </summary>
		All = Client | Order | Attachment | Production | Measurement,
	}
}
