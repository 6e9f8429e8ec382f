/*
 * Bit flags naming entity kinds for conflict resolution. All is 1|2|4|8|32 = 47, which leaves out
 * Workflow (16), and the aliases reuse these bits, so IgnoreAllCollisions is also 47.
 */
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

		All = Client | Order | Attachment | Production | Measurement,

		ClientAction = Client,
		OrderAction = Order,
		AttachmentAction = Attachment,
		ProductionAction = Production,
		DisableOrderAction = Order,
		DisableAttachmentAction = Attachment,
		DisableProductionAction = Production,
		DisableMeasurementAction = Measurement,
		SaveClients = Client,
		UpdateClients = Client,
		DeleteOrders = Order,
		DeleteMeasurements = Measurement,
		IgnoreAllCollisions = All,
	}
}
