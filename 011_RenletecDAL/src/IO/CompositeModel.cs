/*
 * Names shared by composite model packages: metadata tag names, the metadata file extension and
 * the catalog file name, plus an enum of the parts a package holds for each side.
 */
using Renletec.Common.Params;

namespace Renletec.DAL.IO
{
	public static class CompositeModelTraits
	{
		public const string kFormatMetaTag = "format";
		public const string kVersionMetaTag = "version";
		public const string kCreateDateMetaTag = "created";
		public const string kMetaRootTag = "meta";

		public const string kMetaExtension = ".meta";
		public const string kCatalogName = "composite_model.meta";
	}

	public enum CompositeModelPart
	{
		LeftModel,
		LeftGeometry,
		LeftMillMesh,
		RightModel,
		RightGeometry,
		RightMillMesh,

		/// <summary>
		/// The package's own catalog (model_catalog.xml at the root in 1.1 and xmodel packages).
		/// </summary>
		Catalog,

		/// <summary>
		/// The aliases reuse the six side values, so Model and LeftModel, or MillMeshOpposite and
		/// RightMillMesh, cannot be told apart at run time.
		/// </summary>
		MillLeft = LeftMillMesh,
		MillRight = RightMillMesh,
		Model = LeftModel,
		ModelOpposite = RightModel,
		DigiData = LeftGeometry,
		DigiDataOpposite = RightGeometry,
		MillMesh = LeftMillMesh,
		MillMeshOpposite = RightMillMesh,
	}
}
