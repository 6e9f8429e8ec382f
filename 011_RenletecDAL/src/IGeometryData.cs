/*
 * Contract for geometry payloads: a format tag, a data-presence check, the data stream and a
 * reader factory.
 */
using System.IO;

using RigInterop = Rig.Interop;

namespace Renletec.DAL
{
	public interface IGeometryData
	{
		string Format { get; set; }
		bool HasData { get; }

		Stream Data { get; }
		RigInterop::GeoFormatReader CreateGeoReader();
	}
}
