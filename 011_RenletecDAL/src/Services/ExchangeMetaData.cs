using System;
using System.IO;
using System.Xml;
using Renletec.DAL.Xml;
using Renletec.Common.Xml;

namespace Renletec.DAL.Services
{
	/// <summary>
	/// Holds meta-data for an exchange xml document.
	/// </summary>
	public class ExchangeMetaData : IXmlExchange
	{
		/// <summary>
		/// Gets or sets the version number.
		/// </summary>
		public Version Version { get; set; }

		/// <summary>
		/// Gets or sets the export creation date.
		/// </summary>
		public DateTime CreationDate { get; set; }

		/// <summary>
		/// Gets or sets the machine name.
		/// </summary>
		public string Machine { get; set; }

		/// <summary>
		/// Gets or sets the user name.
		/// </summary>
		public string User { get; set; }

		/// <summary>
		/// Gets or sets the source identifier.
		/// </summary>
		public string SourceId { get; set; }

		/// <summary>
		/// Gets or sets the extension of the handler used for import or null if the entity was read using Xml.
		/// </summary>
		public string ImportExtension { get; set; }

		/// <summary>
		/// Creates a new instance of ExchangeMetaData class.
		/// </summary>
		public static ExchangeMetaData Create(IDBConnectionService dbService)
		{
			var m = new ExchangeMetaData();
			// Local time is stored, not UTC.
			m.CreationDate = DateTime.Now;
			m.Machine = Environment.MachineName;
			m.User = Environment.UserName;

			// SourceId stays null when no connection service is given.
			if (dbService != null)
			{
				m.SourceId = dbService.DatabaseId;
			}

			return m;
		}

		/// <summary>
		/// Creates an exchange xml element for this instance.
		/// </summary>
		/// <returns>The document element containing the exchange xml info.</returns>
		public virtual XmlDocument WriteXml()
		{
			var xml = Common.Xml.XmlFactory.CreateDocument("meta");
			xml.DocumentElement.AddElement("version").WriteVersion(this.Version);
			xml.DocumentElement.AddElement("created").WriteDateTime(this.CreationDate);
			xml.DocumentElement.AddElement("machine").WriteString(this.Machine);
			xml.DocumentElement.AddElement("user").WriteString(this.User);
			xml.DocumentElement.AddElement("sourceid").WriteString(this.SourceId);
			
			// The importext element is written only when an extension is set, so files read
			// through Xml carry no such element.
			if (!String.IsNullOrEmpty(this.ImportExtension))
			{
				xml.DocumentElement.AddElement("importext").WriteString(this.ImportExtension);
			}

			return xml;
		}

		/// <summary>
		/// Reads an xml instance into this instance.
		/// </summary>
		/// <param name="xml">The xml stream for an exchange xml element.</param>
		/// <remarks>
		/// This routine does not validate the incoming stream against the expected schema.
		/// </remarks>
		public virtual void ReadXml(Stream xml)
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.ValidationType = ValidationType.None;
			var doc = Common.Xml.XmlFactory.Read(xml, settings);
			// The lookups use paths relative to the root element, so the root name is not checked
			// on read.
			this.Version = doc.DocumentElement.SelectSingleNode("version").ReadVersion();
			this.CreationDate = doc.DocumentElement.SelectSingleNode("created").ReadDateTime();
			// The string fields fall back to an empty string, so after a round trip a null
			// ImportExtension comes back as empty rather than null.
			this.Machine = doc.DocumentElement.SelectSingleNode("machine").ReadString(String.Empty);
			this.User = doc.DocumentElement.SelectSingleNode("user").ReadString(String.Empty);
			this.SourceId = doc.DocumentElement.SelectSingleNode("sourceid").ReadString(String.Empty);
			this.ImportExtension = doc.DocumentElement.SelectSingleNode("importext").ReadString(String.Empty);
		}
	}
}
