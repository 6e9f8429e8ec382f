/*
 * Ties .xshape files into the generic resource browser. ShapeLibraryBrowser supplies the extension
 * and library schema, and it saves a shape by writing a serializer to a file and registering that
 * file with a library row. ShapeResource parses the descriptive fields of a single shape file.
 * Both paths meet in SaveSerializableResource, which reloads the file it has just written through
 * ShapeResource.LoadResource before registering it.
 */
using System;
using System.IO;

using IO = System.IO;
using System.Xml;
using Renletec.Common.Xml;
using Renletec.Common.Utility;
using Rig.Interop.Xml;
using Rig.Interop.Core;
using Rig.Interop.Core.Resources;
using Rig.Interop.Resources.ResourceDS.ResourceManagerDSTableAdapters;

namespace Rig.Interop.Resources
{
	public class ShapeLibraryBrowser : ResourceBrowser
	{
		#region Public Properties
		protected override String ResourceExtension
		{
			get { return ".xshape"; }
		}

		protected override String ResourceLibraryXsdUri
		{
		  get { return Renletec.Common.Xml.XmlConstants.kXmlShapeLibUri; }
		}

		protected override String ResourceLibraryXsdFileName
		{
			get { return XsdPathResolver.Current.GetXsdPath(Renletec.Common.Xml.XmlConstants.kXsdShapeLibraryFileName); }
		}
		#endregion

		#region Protected Methods
		protected override Resource LoadResourceImpl(IResourceLibrary library, String resourceUrl)
		{
			return ShapeResource.LoadResource(library, resourceUrl);
		}

		/// <summary>
		/// Accepts either a ShapeInstance, for which a serializer is created and disposed around
		/// the save, or a ShapeLibSerializer. Any other descriptor fails the explicit cast with
		/// InvalidCastException.
		/// </summary>
		protected override void SaveResourceImpl(IResourceDescriptor resource, IResourceLibrary resourceLibrary, ResourceDS.ResourceManagerDS.LibrariesRow libRow)
		{
			if(resource is ShapeInstance)
			{	// If a (subdiv) shape is passed, save out the stored coarse subdiv shape.
				using(var ser = (resource as ShapeInstance).CreateLibrarySerializer())
					SaveSerializableResource(ser, resourceLibrary, libRow);
			}
			else
			  SaveSerializableResource((ShapeLibSerializer)resource, resourceLibrary, libRow);
		}

		protected void SaveSerializableResource(ShapeLibSerializer serializer, IResourceLibrary resourceLibrary, ResourceDS.ResourceManagerDS.LibrariesRow libRow)
		{
			// The file name is composed from the serializer's own descriptor data and then passed
			// through ValidateFileName.
			String shapeFileName = ((IResourceDescriptor)serializer).ComposeResourceFileName().ValidateFileName();

			// An empty result means the name yields no usable file name, so the save stops here
			// before anything is written.
			if(String.IsNullOrEmpty(shapeFileName))
				throw new ArgumentException("shape name cannot be converted into filename.");

			String filePath = resourceLibrary.ResourceAccessor.GetUniqueFilePath(shapeFileName, ResourceExtension);
			serializer.Write(filePath, resourceLibrary.ResourceAccessor);

			// With a null libRow the file is written but never reloaded or registered.
			if(libRow != null)
			{
				// We can always load back the newly created shape resource at this point.
				try
				{
					ShapeResource shapeResource
					  = ShapeResource.LoadResource(resourceLibrary, filePath);
					RegisterResource(shapeResource, libRow);
				}
				catch(Exception)
				{
					// Unlikely to happen, at least clean-up on this path.
					resourceLibrary.ResourceAccessor.DeleteResource(filePath);
					// The file written above is deleted first, then the original exception is
					// rethrown with its stack trace intact.
					throw;
				}
			}
		}
		#endregion
	}

	public class ShapeResource : PreviewResource
	{
		private String m_description = null;
		/// <summary>
		/// Both fields hold these initial values only until Load replaces them from the file.
		/// </summary>
		private ShapeDesign m_designSide = ShapeDesignExtensions.ShapeDesignFoot;
		/// <summary>
		/// Protected, so outside subclasses an instance comes only from LoadResource, which parses
		/// the file straight after construction.
		/// </summary>
		protected ShapeResource(IResourceLibrary library, String resourceUrl)
		  : base(library, resourceUrl)
		{
			IsSubdivShape = false;
		}

		public ShapeDesign DesignSide { get { return m_designSide; } }
		public String Description { get { return m_description; } }
		public bool IsSubdivShape { get; private set; }

		public static ShapeResource LoadResource(IResourceLibrary library, String resourceUrl)
		{
			ShapeResource resource = new ShapeResource(library, resourceUrl);
			resource.Load();
			return resource;
		}

		private void Load()
		{
			using(Stream stream = Library.ResourceAccessor.OpenResourceForReading(ResourceUrl))
			{
				XmlReaderSettings settings = new XmlReaderSettings();
				// Schemas for several shape format versions, common types and geometry types are
				// registered together, so one set of reader settings validates files written
				// against any of them.
				settings.Schemas.Add(XmlConstants.kXmlShape11Uri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdShape11FileName));
				settings.Schemas.Add(XmlConstants.kXmlShape20Uri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdShape20FileName));
				settings.Schemas.Add(XmlConstants.kXmlShape2022Uri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdShape2022FileName));
				settings.Schemas.Add(XmlConstants.kXmlShape2023Uri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdShape2023FileName));
				settings.Schemas.Add(XmlConstants.kXmlCommonTypes11Uri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdCommonTypes11FileName));
				settings.Schemas.Add(XmlConstants.kXmlCommonTypes2022Uri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdCommonTypes2022FileName));
				settings.Schemas.Add(XmlConstants.kXmlCommonTypes2023Uri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdCommonTypes2023FileName));
				settings.Schemas.Add(XmlConstants.kXmlGeoTypesUri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdGeoTypesFileName));
				settings.ValidationType = ValidationType.Schema;
				XmlDocument resourceXml = XmlFactory.Read(stream, settings);
				XmlNamespaceManager resourceNsManager = new XmlNamespaceManager(resourceXml.NameTable);
				// The shape prefix is bound to the namespace ReadXmlns yields for this document
				// given the 2022 URI, and every XPath below depends on that binding.
				resourceNsManager.AddNamespace("shape", resourceXml.ReadXmlns(XmlConstants.kXmlShape2022Uri));
				m_resourceUid = resourceXml.DocumentElement.SelectSingleNode("shape:ShapeID", resourceNsManager).ReadGuid();
				m_resourceName = resourceXml.DocumentElement.SelectNodes("shape:ShapeName", resourceNsManager).ReadLocalizedString();
				m_resourceVersion = resourceXml.DocumentElement.SelectSingleNode("shape:Version", resourceNsManager).ReadInt(1);
				m_designSide = resourceXml.DocumentElement.SelectSingleNode("shape:DesignSide", resourceNsManager).ReadShapeDesign();
				m_description = resourceXml.DocumentElement.SelectSingleNode("shape:Description", resourceNsManager).ReadString(String.Empty);

				// A Subdiv/CoarseMesh element marks a subdivision shape. In that case the coarse
				// mesh file, not the Mesh element, becomes the related file.
				IsSubdivShape = resourceXml.DocumentElement.SelectSingleNode("shape:Subdiv/shape:CoarseMesh", resourceNsManager) != null;
				if(IsSubdivShape)
					RelatedFiles.Add(resourceXml.DocumentElement.SelectSingleNode("shape:Subdiv/shape:CoarseMesh", resourceNsManager).ReadString());
				else
    			RelatedFiles.Add(resourceXml.DocumentElement.SelectSingleNode("shape:Mesh", resourceNsManager).ReadString());

				// The FFD surface file is added to RelatedFiles only when its path is non-empty.
				String ffdSurface = resourceXml.DocumentElement.SelectSingleNode("shape:FFD/shape:Surface", resourceNsManager).ReadString(String.Empty);
				if(!String.IsNullOrEmpty(ffdSurface))
					RelatedFiles.Add(ffdSurface);

				// The preview path comes from the Preview element and its format from that
				// element's format attribute.
				InitializePreview(
				  resourceXml.DocumentElement.SelectSingleNode("shape:Preview", resourceNsManager).ReadString(String.Empty),
				  resourceXml.DocumentElement.SelectSingleNode("shape:Preview/@format", resourceNsManager).ReadString(String.Empty));
			}
		}
	}
}
