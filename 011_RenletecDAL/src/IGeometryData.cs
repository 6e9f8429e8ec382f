using System.IO;

using Dasi = Rig.Interop;

namespace Renletec.DAL
{
	/// <summary>
	/// Format holds a format id string, such as the mill format used in OrderEntityExtensions.
	/// </summary>
	public interface IGeometryData
	{
		string Format { get; set; }
		bool HasData { get; }

		Stream Data { get; }
		Dasi::GeoFormatReader CreateGeoReader();
	}
}
