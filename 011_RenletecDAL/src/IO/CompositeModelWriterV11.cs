using Rig.Interop.Core.Resources;
using System;

namespace Renletec.DAL.IO
{
	/// <summary>
	/// Represents a base implementation of a writer for version 1.1 composite model data storage formats.
	/// </summary>
	internal class CompositeModelWriterV11 : CompositeModelWriter
	{
		#region Construction

		public CompositeModelWriterV11(
			IResourceAccessor accessor,
			bool releaseAccessor) :
			base(accessor, releaseAccessor)
		{
		}

		#endregion

		#region Implementation of CompositeModelWriter

		/// <summary>
		/// Version and part layout both come from the shared 1.1 format definition, keeping the
		/// writer aligned with the reader.
		/// </summary>
		public override Version Version
		{
			get { return CompositeModelFormatV11.Version; }
		}

		public override CompositeModelPartInfo GetPartInfo(CompositeModelPart part)
		{
			return CompositeModelFormatV11.GetPartInfo(part);
		}

		#endregion
	}
}
