using System;
using Rig.Interop.Core.Resources;

namespace Renletec.DAL.IO
{
	/// <summary>
	/// Reads a catalog-only package whose optional geometry lives in original_data.lyr and is
	/// always reported as the left geometry.
	/// </summary>
	internal class CompositeModelXmodelReader : CompositeModelReader
	{
		private readonly bool m_hasGeometry;
		private static readonly Version kVersion = new Version(1, 1);

		#region Construction

		public CompositeModelXmodelReader(IResourceAccessor accessor, bool releaseAccessor) :
			base(accessor, releaseAccessor)
		{
			// Geometry presence is checked once at construction; files added later are not seen.
			m_hasGeometry = Accessor.ContainsResource("original_data.lyr");
		}

		#endregion

		#region Overridden implementation of CompositeModelReader

		public override Version Version
		{
			get { return kVersion; }
		}

		public override CompositeModelPartInfo GetPartInfo(CompositeModelPart part)
		{
			// Only the left geometry has a name; every other part, including the catalog, gets
			// empty info.
			if (part == CompositeModelPart.LeftGeometry && m_hasGeometry)
			{
				return new CompositeModelPartInfo
				{
					PartName = "original_data.lyr"
				};
			}

			return new CompositeModelPartInfo();
		}

		public override bool ContainsModelPart(CompositeModelPart part)
		{
			// the xmodel1.1 format (which is basically the kit format) is a simple catalog only situation (XmlReader)
			switch (part)
			{
				// model catalog
				case CompositeModelPart.Catalog:
					// The catalog is always reported present because a match requires
					// model_catalog.xml.
					return true;

				// geometry (could be either or both left/right cuts that share a common geometry).
				case CompositeModelPart.LeftGeometry:
					return m_hasGeometry;

				// literally anything else must be considered false
				default:
					return false;
			}
		}

		public override string ReadFormat(CompositeModelPart part)
		{
			switch (part)
			{
				// model catalog
				case CompositeModelPart.Catalog:
					return "rig://format/xmldel1.1";

				// geometry (could be either or both left/right cuts that share a common geometry).
				case CompositeModelPart.LeftGeometry:
					if (m_hasGeometry)
						return "rig://format/spike_s1";

					return string.Empty;

				// anything else has no format
				default:
					return string.Empty;
			}
		}

		#endregion

		#region Static Methods

		/// <summary>
		/// Detection rests only on model_catalog.xml existing; the content is not validated.
		/// </summary>
		public static bool MatchFormat(IResourceAccessor accessor)
		{
			return accessor.ContainsResource("model_catalog.xml");
		}

		#endregion
	}
}
