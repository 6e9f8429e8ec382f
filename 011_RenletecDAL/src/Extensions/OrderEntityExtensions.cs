/*
 * Extension helpers on OrderEntity: one turns the free-text shoe size into a number within a fixed
 * range, and one exports one side's model as a mesh in a fixed native format inside a new
 * OrderGeometry.
 */
using System;
using System.Globalization;

using RigInterop = Rig.Interop;
using Rig.Interop.Core;
using Rig.Interop.Core.Model;

namespace Renletec.DAL.Extensions
{
	public static class OrderEntityExtensions
	{
		/// <summary>
		/// The cultures are captured once at type initialization, so later culture changes on the
		/// thread are not seen.
		/// </summary>
		private static readonly CultureInfo[] kCultureChain =
		{
			CultureInfo.CurrentUICulture,
			CultureInfo.InstalledUICulture,
			CultureInfo.CurrentCulture,
			CultureInfo.InvariantCulture,
			CultureInfo.InvariantCulture // end mark of fallback chain
		};

		public static double? ConvertShoeSize(this OrderEntity order)
		{
			if (string.IsNullOrWhiteSpace(order?.ShoeSize))
			{
				return null;
			}

			// allow leading or trailing spaces and use most general decimal separator
			var formats = NumberStyles.AllowLeadingWhite |
						  NumberStyles.AllowTrailingWhite |
						  NumberStyles.AllowDecimalPoint;

			foreach (var ci in kCultureChain)
			{
				// An out-of-range result does not stop the loop; the next culture is tried. Under
				// a comma-decimal UI culture, " 42,5 " yields 42.5, while "8" parses but stays
				// outside 15 to 60 and gives null.
				if (double.TryParse(order.ShoeSize, formats, ci, out var result) && 15d <= result && result <= 60d)
				{
					return result;
				}
			}

			return null;
		}

		private const string kMillMeshFormat = "rig://format/native_20";

		public static OrderGeometry ExportProductionMesh(this OrderEntity order, ShapeDesign side, MeshExportType exportType)
		{
			if (order == null)
			{
				throw new ArgumentNullException(nameof(order));
			}

			var mesh = InstanceOf<OrderGeometry>.Create();
			using (var formatWriter = RigInterop::GeoFormatManager.Current[kMillMeshFormat].CreateWriter(mesh.Data))
			{
				var model = side == ShapeDesign.LeftFoot ? order.LeftModel : order.RightModel;
				if (model.HasData)
				{
					model.ExportMesh(formatWriter, exportType);
					mesh.Format = kMillMeshFormat;
				}
			}

			// The mesh is rewound so the caller reads it from its start. With no model data,
			// Format stays unset.
			mesh.Data.Position = 0;
			return mesh;
		}
	}
}
