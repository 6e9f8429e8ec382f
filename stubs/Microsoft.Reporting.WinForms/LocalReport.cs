// Stand-in for the local report of Microsoft.Reporting.WinForms (the RDLC report engine, not
// served by any registry here), written from 026's PrintViewModel. The report engine is not
// rebuilt: a LocalReport holds the definitions, parameters and data handed to it and renders, in
// any format asked for, a plain text listing of them that says at its top what it is.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>Hands out the stream a rendered output is written to.</summary>
    public delegate Stream CreateStreamCallback(string name, string extension, Encoding encoding, string mimeType, bool willSeek);

    public delegate void SubreportProcessingEventHandler(object sender, SubreportProcessingEventArgs e);

    /// <summary>A named parameter of a report, with its values.</summary>
    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Values.Add(value);
        }

        public string Name { get; }

        public List<string> Values { get; } = new List<string>();
    }

    /// <summary>The rows a report binds to under a data set name.</summary>
    public class ReportDataSource
    {
        public ReportDataSource(string name, DataTable value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public DataTable Value { get; }
    }

    /// <summary>The data a subreport asks for: its data set names and parameters; handlers add the data sources.</summary>
    public class SubreportProcessingEventArgs : EventArgs
    {
        public List<string> DataSourceNames { get; } = new List<string>();

        public Dictionary<string, ReportParameter> Parameters { get; } = new Dictionary<string, ReportParameter>();

        public List<ReportDataSource> DataSources { get; } = new List<ReportDataSource>();
    }

    /// <summary>A problem found while rendering; the listing has none.</summary>
    public class Warning
    {
    }

    public class LocalReport
    {
        private readonly Dictionary<string, ReportParameter> m_parameters = new Dictionary<string, ReportParameter>();
        private readonly List<string> m_subreports = new List<string>();
        private XDocument m_definition;

        public string DisplayName { get; set; } = string.Empty;

        public List<ReportDataSource> DataSources { get; } = new List<ReportDataSource>();

        /// <summary>Raised by a report engine for each subreport; this stand-in renders no subreport.</summary>
        public event SubreportProcessingEventHandler SubreportProcessing;

        /// <summary>Reads the definition from the stream's position; it must be XML.</summary>
        public void LoadReportDefinition(Stream definition)
        {
            m_definition = XDocument.Load(definition);
        }

        public void LoadSubreportDefinition(string reportName, Stream definition)
        {
            XDocument.Load(definition);
            m_subreports.Add(reportName);
        }

        /// <summary>A parameter set again replaces the earlier value.</summary>
        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            foreach (var parameter in parameters)
            {
                m_parameters[parameter.Name] = parameter;
            }
        }

        public void SetParameters(ReportParameter parameter)
        {
            SetParameters(new[] { parameter });
        }

        /// <summary>
        /// Writes the listing to the one stream the callback hands out, for "PDF", "EXCELOPENXML"
        /// or "WORDOPENXML"; another format throws ArgumentException, a report without definition
        /// InvalidOperationException.
        /// </summary>
        public void Render(string format, string deviceInfo, CreateStreamCallback createStream, out Warning[] warnings)
        {
            string extension = format switch
            {
                "PDF" => "pdf",
                "EXCELOPENXML" => "xlsx",
                "WORDOPENXML" => "docx",
                _ => throw new ArgumentException("Unsupported rendering format: " + format, nameof(format)),
            };
            var bytes = Encoding.UTF8.GetBytes(CreateListing(format));
            var stream = createStream(DisplayName, extension, Encoding.UTF8, "text/plain", false);
            stream.Write(bytes, 0, bytes.Length);
            warnings = new Warning[0];
        }

        internal string CreateListing(string format)
        {
            if (m_definition == null)
            {
                throw new InvalidOperationException("No report definition has been loaded.");
            }

            var text = new StringBuilder();
            text.AppendLine("Report listing (stand-in for the RDLC report engine, which is not rebuilt; format " + format + ")");
            text.AppendLine("Report: " + DisplayName);
            text.AppendLine("Parameters:");
            foreach (var parameter in m_parameters.Values)
            {
                text.AppendLine("  " + parameter.Name + " = " + string.Join(", ", parameter.Values));
            }

            foreach (var source in DataSources)
            {
                var columns = source.Value.Columns.Cast<DataColumn>().ToList();
                text.AppendLine("Data source " + source.Name + " (" + source.Value.Rows.Count + " rows):");
                foreach (DataRow row in source.Value.Rows)
                {
                    text.AppendLine("  " + string.Join("; ", columns.Select(c => c.ColumnName + "=" + row[c])));
                }
            }

            if (m_subreports.Count != 0)
            {
                text.AppendLine("Subreports: " + string.Join(", ", m_subreports));
            }

            return text.ToString();
        }
    }
}
