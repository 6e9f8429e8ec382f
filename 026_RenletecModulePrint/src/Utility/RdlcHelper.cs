using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Xml;
using Microsoft.Reporting.WinForms;
using Renletec.Module.Print.Services;

namespace Renletec.Module.Print.Utility
{
    /// <summary>
    /// What the report definitions (RDLC) and their image subreports tell: an image subreport
    /// binds the data set "ImageDS" and takes the picture's id in "ImageId", its type in
    /// "ImageType" and the margins cut off it, in millimetres, in "CropLeft", "CropTop",
    /// "CropRight" and "CropBottom".
    /// </summary>
    internal static class RdlcHelper
    {
        public const string kImageDataSource = "ImageDS";

        /// <summary>
        /// Readies a subreport's definition for loading: it must be a report definition, and it is
        /// read from its start.
        /// </summary>
        public static void CustomizeSubReportFromDefinition(Stream definition, ReportSubreport subreport)
        {
            using (var reader = XmlReader.Create(definition, new XmlReaderSettings { CloseInput = false }))
            {
                if (reader.MoveToContent() != XmlNodeType.Element || reader.LocalName != "Report")
                {
                    throw new InvalidDataException($"The subreport {subreport.Name} is no report definition.");
                }
            }

            definition.Position = 0;
        }

        public static bool ContainsImageDataSource(IList<string> dataSourceNames) => dataSourceNames.Contains(kImageDataSource);

        /// <summary>
        /// The margins to cut off as a rectangle of left, top, right and bottom; null when the
        /// subreport gives none.
        /// </summary>
        public static Rect? GetImageCropRect(IDictionary<string, ReportParameter> parameters)
        {
            var margins = new[] { "CropLeft", "CropTop", "CropRight", "CropBottom" };
            if (!Array.Exists(margins, parameters.ContainsKey))
            {
                return null;
            }

            var mm = Array.ConvertAll(margins, m => parameters.TryGetValue(m, out var p) ? double.Parse(p.Values[0], CultureInfo.InvariantCulture) : 0.0);
            return new Rect(mm[0], mm[1], mm[2], mm[3]);
        }

        /// <summary>The image type named in "ImageType"; Default when there is none.</summary>
        public static PrintImageType GetImageType(IDictionary<string, ReportParameter> parameters)
        {
            return parameters.TryGetValue("ImageType", out var p) ? (PrintImageType)Enum.Parse(typeof(PrintImageType), p.Values[0], true) : PrintImageType.Default;
        }
    }
}
