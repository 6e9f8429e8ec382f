/*
 * Reads a composite model package described by a schema-validated catalog.xml: the constructor
 * parses the catalog into a map from model part to its file, format and compression flag, and
 * every later query and Read consults that map. Left and right entries present as left.lyr and
 * right.lyr are keyed as whole models when their format is compressed, and otherwise as geometry
 * parts, or as mill parts for a mill reader. Compressed parts are copied into a buffer and opened
 * as a zip before the caller's reader callback runs.
 */
using System.Collections.Generic;
using Renletec.Common.Xml;
using Rig.Interop.Core.Resources;
using Rig.Interop.Resources;
using System;
using System.Xml;

namespace Renletec.DAL.IO
{
	internal class CompositeModelRenletecReader : CompositeModelReader
	{
		private readonly bool m_millReader;
		private readonly Dictionary<CompositeModelPart, PartData> m_partCatalog = new Dictionary<CompositeModelPart, PartData>();
		/// <summary>
		/// One meta document shared by every part; ReadMeta and Read hand out this same instance.
		/// </summary>
		private readonly XmlDocument m_xmlMeta = XmlFactory.CreateDocument("meta");

		private static readonly Version kVersion = new Version(1, 0);

		#region Construction

		public CompositeModelRenletecReader(
			IResourceAccessor accessor,
			bool millReader,
			bool releaseAccessor) :
			base(accessor, releaseAccessor)
		{
			m_millReader = millReader;
			// Parsing here means any exception from opening or reading the catalog surfaces from
			// the constructor rather than from a later call.
			ParseCatalog(ReadCatalog(Accessor));
		}

		#endregion

		#region Overridden implementation of CompositeModelReader

		public override Version Version
		{
			get { return kVersion; }
		}

		public override CompositeModelPartInfo GetPartInfo(CompositeModelPart part)
		{
			if (m_partCatalog.ContainsKey(part))
			{
				// The object initializer runs the parameterless constructor first, so PartLocation
				// stays empty and only the name is set.
				return new CompositeModelPartInfo
				{
					PartName = m_partCatalog[part].FileName
				};
			}

			return new CompositeModelPartInfo();
		}

		public override bool ContainsModelPart(CompositeModelPart part)
		{
			return m_partCatalog.ContainsKey(part);
		}

		public override string ReadFormat(CompositeModelPart part)
		{
			return m_partCatalog.ContainsKey(part) ? m_partCatalog[part].Format : string.Empty;
		}

		public override XmlDocument ReadMeta(CompositeModelPart part)
		{
			return m_xmlMeta;
		}

		public override bool Read(CompositeModelPart part, Action<IResourceAccessor, XmlNode, string> reader)
		{
			if (!m_partCatalog.ContainsKey(part))
			{
				return false;
			}

			try
			{
				var partData = m_partCatalog[part];

				// get access to resource for reading
				if (partData.Compressed)
				{
					// Truncates the reused buffer so bytes left from an earlier, longer part
					// cannot trail the new data.
					m_tempBuffer.SetLength(0);
					Accessor.ReadResource(partData.FileName, m_tempBuffer);

					using (var accessor = new ZipResourceAccessor(m_tempBuffer, true))
					{
						reader(accessor, m_xmlMeta, partData.FileName);
					}
				}
				else
				{
					reader(Accessor, m_xmlMeta, partData.FileName);
				}

				return true;
			}
			catch (Exception)
			{
				// Any failure, including one thrown by the callback, is reported as false rather
				// than propagated.
				return false;
			}
		}

		#endregion

		#region Static Methods

		public static bool MatchFormat(IResourceAccessor accessor)
		{
			if (!accessor.ContainsResource("catalog.xml"))
			{
				return false;
			}

			try
			{
                // Reading the catalog with the schema settings doubles as the format test: no
                // exception counts as a match.
                ReadCatalog(accessor);
                return true;
            }
			catch (Exception)
			{
                return false;
			}
		}

		#endregion

		#region Private Methods

		private static XmlDocument ReadCatalog(IResourceAccessor accessor)
		{
			using (var stream = accessor.OpenResourceForReading("catalog.xml"))
			{
				string xsdpath;

				// new DLL data built with 10.2 xsds
				if (XsdPathResolver.Current.XsdFileExists(XmlConstants.kXsdDataStorage10FileName))
				{
					xsdpath = XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdDataStorage10FileName);
				}
				// legacy prior to namespace change
				else
				{
					xsdpath = XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdDataStorage10AltFileName);
				}

				var settings = new XmlReaderSettings();
				settings.Schemas.Add(XmlConstants.kXmlDataStorage10Uri, xsdpath);
				settings.ValidationType = ValidationType.Schema;

				return XmlFactory.Read(stream, settings);
			}
		}

		private void ParseCatalog(XmlDocument xmlCatalog)
		{
			// The prefix is needed because XPath selects namespaced elements only through a prefix
			// mapped to the catalog's namespace URI.
			var nsmgr = new XmlNamespaceManager(xmlCatalog.NameTable);
			nsmgr.AddNamespace("renletec", XmlConstants.kXmlDataStorage10Uri);

			// left file part
			var leftFileNode = xmlCatalog.DocumentElement.SelectSingleNode("renletec:CatalogElement[@side='Left']/@file", nsmgr);

			if (leftFileNode != null &&
				Accessor.ContainsResource("left.lyr"))
			{
				var partData = new PartData();
				partData.Format = leftFileNode.GetValue();
				partData.FileName = "left.lyr";
				partData.Compressed = IsCompressedFile(partData.Format);

				if (partData.Compressed)
				{
					m_partCatalog.Add(CompositeModelPart.LeftModel, partData);
				}
				else
				{
					// Uncompressed files map to geometry parts, or to mill parts when the reader
					// was constructed with millReader true.
					m_partCatalog.Add(m_millReader ? CompositeModelPart.MillLeft : CompositeModelPart.LeftGeometry, partData);
				}
			}

			// right file part
			var rightFileNode = xmlCatalog.DocumentElement.SelectSingleNode("renletec:CatalogElement[@side='Right']/@file", nsmgr);

			if (rightFileNode != null &&
				Accessor.ContainsResource("right.lyr"))
			{
				var partData = new PartData();
				partData.Format = rightFileNode.GetValue();
				partData.FileName = "right.lyr";
				partData.Compressed = IsCompressedFile(partData.Format);

				if (partData.Compressed)
				{
					m_partCatalog.Add(CompositeModelPart.RightModel, partData);
				}
				else
				{
					m_partCatalog.Add(m_millReader ? CompositeModelPart.MillRight : CompositeModelPart.RightGeometry, partData);
				}
			}
		}

		private static bool IsCompressedFile(string fileFormat)
		{
			// new format uses rig://format/xmodel1.1
			// existing v10.2 and prior format uses "ZIP"
			return 0 == string.Compare(fileFormat, "rig://format/xmodel1.1", true) ||
				   0 == string.Compare(fileFormat, "zip", true);
		}

		#endregion

		#region PartData Class

		private sealed class PartData
		{
			public string Format;
			public string FileName;
			public bool Compressed;
		}

		#endregion
	}
}
