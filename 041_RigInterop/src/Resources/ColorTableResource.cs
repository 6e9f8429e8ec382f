/*
 * Reads a color table resource from the library's resource accessor as XML validated against the
 * color table and common types schemas, then fills the resource ID, name, version and description
 * from the root element's children. LoadResource creates the instance and runs Load before
 * returning it.
 */
using System;
using System.IO;
using System.Xml;

using Renletec.Common.Xml;

using Rig.Interop.Core.Resources;

namespace Rig.Interop.Resources
{
	public class ColorTableResource :
		Resource
	{
		private string m_description;

		protected ColorTableResource(IResourceLibrary library, string resourceUrl) :
			base(library, resourceUrl)
		{
		}

		/// <summary>
		/// Any failure to open, validate or read the document propagates from Load, so no instance
		/// is returned.
		/// </summary>
		internal static ColorTableResource LoadResource(IResourceLibrary library, string resourceUrl)
		{
			ColorTableResource resource = new ColorTableResource(library, resourceUrl);
			resource.Load();
			return resource;
		}

		public string Description
		{
			get { return this.m_description; }
		}

		private void Load()
		{
			using (Stream stream = this.Library.ResourceAccessor.OpenResourceForReading(this.ResourceUrl))
			{
				XmlReaderSettings readerSettings = new XmlReaderSettings();

				readerSettings.Schemas.Add(XmlConstants.kXmlColorTableUri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdColorTableFileName));
				readerSettings.Schemas.Add(XmlConstants.kXmlCommonTypes11Uri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdCommonTypes11FileName));
				// Schema validation makes reading fail on documents that don't match the
				// registered schemas.
				readerSettings.ValidationType = ValidationType.Schema;

				// Load the document.
				XmlDocument document = XmlFactory.Read(stream, readerSettings);
				XmlNamespaceManager nsManager = new XmlNamespaceManager(document.NameTable);
				// The "ct" prefix registered here is the one the queries below use.
				nsManager.AddNamespace("ct", XmlConstants.kXmlColorTableUri);

				// Load the document contents
				this.m_resourceUid = document.DocumentElement.SelectSingleNode("ct:ColorTableID", nsManager).ReadGuid();
				// Name and description pass all matching nodes to ReadLocalizedString, unlike ID
				// and version, which read a single node.
				this.m_resourceName = document.DocumentElement.SelectNodes("ct:ColorTableName", nsManager).ReadLocalizedString();
				this.m_resourceVersion = document.DocumentElement.SelectSingleNode("ct:Version", nsManager).ReadInt(1);
				this.m_description = document.DocumentElement.SelectNodes("ct:Description", nsManager).ReadLocalizedString();
			}
		}
	}
}
