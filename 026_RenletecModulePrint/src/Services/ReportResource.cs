using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Renletec.Module.Print.DataSources;
using Rig.Interop.Core.Resources;
using Rig.Interop.Resources;

namespace Renletec.Module.Print.Services
{
    /// <summary>
    /// A subreport a template shows, found beside the template in its library under its name.
    /// </summary>
    public sealed class ReportSubreport
    {
        internal ReportSubreport(string name, string uri)
        {
            Name = name;
            Uri = uri;
        }

        public string Name { get; }

        public string Uri { get; }
    }

    /// <summary>
    /// A report template: a report definition (RDLC) in a report library, read as its designer
    /// wrote it. Its id is the definition's ReportID; its name the Description, else the file
    /// name; its language the Language (none, or an expression, fits every language); its level
    /// the typed data set (ClientDS, OrderDS, ProductionDS) its data set "ReportDS" was made
    /// from. A definition of no level, such as an image subreport, is not listed.
    /// </summary>
    public class ReportResource : Resource, IResourceBrowserExtensions
    {
        protected ReportResource(IResourceLibrary library, string resourceUrl) : base(library, resourceUrl)
        {
        }

        public ReportType ReportType { get; private set; }

        public CultureInfo Language { get; private set; }

        public IList<ReportSubreport> Subreports { get; } = new List<ReportSubreport>();

        public bool IsVisible => ReportType != ReportType.Unknown;

        /// <summary>A definition that can't be read, or has no ReportID, throws.</summary>
        public static ReportResource LoadResource(IResourceLibrary library, string resourceUrl)
        {
            var resource = new ReportResource(library, resourceUrl);
            resource.Load();
            return resource;
        }

        private void Load()
        {
            XElement report;
            using (var stream = Library.ResourceAccessor.OpenResourceForReading(ResourceUrl))
            {
                report = XDocument.Load(stream).Root;
            }

            m_resourceUid = Guid.Parse(Child(report, "ReportID").Value);
            m_resourceName = Child(report, "Description")?.Value ?? Path.GetFileNameWithoutExtension(ResourceUrl);
            var language = Child(report, "Language")?.Value;
            Language = string.IsNullOrEmpty(language) || language.StartsWith("=") ? null : CultureInfo.GetCultureInfo(language);

            var dataSet = report.Descendants().FirstOrDefault(e => e.Name.LocalName == "DataSet" && (string)e.Attribute("Name") == "ReportDS");
            ReportType = dataSet?.Descendants().FirstOrDefault(e => e.Name.LocalName == "DataSetName")?.Value switch
            {
                nameof(ClientDS) => ReportType.Client,
                nameof(OrderDS) => ReportType.Order,
                nameof(ProductionDS) => ReportType.Production,
                _ => ReportType.Unknown,
            };

            var folder = Path.GetDirectoryName(ResourceUrl);
            foreach (var name in report.Descendants().Where(e => e.Name.LocalName == "Subreport").Select(s => Child(s, "ReportName")?.Value).Where(n => n != null).Distinct())
            {
                Subreports.Add(new ReportSubreport(name, Path.Combine(folder, name + ".rdlc")));
            }
        }

        private static XElement Child(XElement element, string localName) => element.Elements().FirstOrDefault(e => e.Name.LocalName == localName);
    }
}
