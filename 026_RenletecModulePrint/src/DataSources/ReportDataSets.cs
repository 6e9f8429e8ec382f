using System.Data;
using Renletec.Module.Print.Utility;

namespace Renletec.Module.Print.DataSources
{
    /// <summary>
    /// A data set of one report level: its "Report" table, which the templates bind to as
    /// "ReportDS", holds one row per entity with the columns <see cref="MapHelper"/> fills and the
    /// ids of the pictures in the image cache.
    /// </summary>
    public abstract class ReportDataSet : DataSet
    {
        protected ReportDataSet(ReportType level)
        {
            DataSetName = GetType().Name;
            Report = Tables.Add("Report");
            MapHelper.AddColumns(Report, level);
        }

        public DataTable Report { get; }
    }

    public class ClientDS : ReportDataSet
    {
        public ClientDS() : base(ReportType.Client)
        {
        }
    }

    public class OrderDS : ReportDataSet
    {
        public OrderDS() : base(ReportType.Order)
        {
        }
    }

    public class ProductionDS : ReportDataSet
    {
        public ProductionDS() : base(ReportType.Production)
        {
        }
    }

    /// <summary>
    /// The picture an image subreport shows, bound as "ImageDS": its bytes, mime type, resolution
    /// and size.
    /// </summary>
    public class ImageCacheDS : DataSet
    {
        public ImageCacheDS()
        {
            DataSetName = nameof(ImageCacheDS);
            Tables.Add(ImageCache);
        }

        public ImageCacheDataTable ImageCache { get; } = new ImageCacheDataTable();

        public class ImageCacheDataTable : DataTable
        {
            public ImageCacheDataTable() : base("ImageCache")
            {
                Columns.Add("ImageData", typeof(byte[]));
                Columns.Add("MimeType", typeof(string));
                Columns.Add("DpiX", typeof(double));
                Columns.Add("DpiY", typeof(double));
                Columns.Add("PixelWidth", typeof(int));
                Columns.Add("PixelHeight", typeof(int));
            }

            public DataRow AddImageCacheRow(byte[] imageData, string mimeType, double dpiX, double dpiY, int pixelWidth, int pixelHeight)
            {
                return Rows.Add(imageData, mimeType, dpiX, dpiY, pixelWidth, pixelHeight);
            }
        }
    }
}
