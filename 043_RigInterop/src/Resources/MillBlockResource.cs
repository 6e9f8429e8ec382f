/*
 * Loads an .xblock resource from a resource library. LoadResource constructs the instance and
 * immediately runs Load, which reads the XML stream with schema validation against several block
 * schema versions plus the common types schema. Load then fills the identity fields and the size
 * and design side. It also collects every referenced file path (the upper bound, plus the optional
 * lower bound, FFD surfaces and preview) into RelatedFiles. The preview path and its format go to
 * PreviewResource.InitializePreview, which decides whether a preview is available.
 */
using System.Xml;
using Renletec.Common.Utility;
using Renletec.Common.Xml;
using Rig.Interop.Core;
using Rig.Interop.Core.Resources;
using Rig.Interop.Xml;

namespace Rig.Interop.Resources
{
    /// <summary>
    /// Defines xblock resource.
    /// </summary>
    public class MillBlockResource : PreviewResource
    {
        /// <summary>
        /// Protected, so callers outside derived types obtain instances only through LoadResource,
        /// which always runs Load first.
        /// </summary>
        protected MillBlockResource(IResourceLibrary library, string resourceUrl)
            : base(library, resourceUrl)
        {
        }

        public ShapeDesign DesignSide => m_designSide;

        public double Size => m_size;

        #region loading
        /// <summary>
        /// Loads a block resource from the specified url
        /// </summary>
        /// <param name="library">the library to load the resource from</param>
        /// <param name="resourceUrl">the url of the xblock file</param>, relative to the specified <paramref name="library"/>.
        public static MillBlockResource LoadResource(IResourceLibrary library, string resourceUrl)
        {
            // Any read or validation error in Load propagates, so no half-loaded resource is
            // returned.
            var resource = new MillBlockResource(library, resourceUrl);
            resource.Load();
            return resource;
        }

        private void Load()
        {
            // The stream stays open only for the parse, and the using block disposes it even when
            // validation fails.
            using (var stream = Library.ResourceAccessor.OpenResourceForReading(ResourceUrl))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // Each schema is registered under its own namespace URI, so a document in any of
                // these block versions can validate.
                settings.Schemas.Add(XmlConstants.kXmlBlock11Uri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdBlock11FileName));
                settings.Schemas.Add(XmlConstants.kXmlBlock20Uri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdBlock20FileName));
                settings.Schemas.Add(XmlConstants.kXmlBlock28Uri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdBlock28FileName));
                settings.Schemas.Add(XmlConstants.kXmlBlock30Uri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdBlock30FileName));
                settings.Schemas.Add(XmlConstants.kXmlBlock2022Uri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdBlock2022FileName));
                settings.Schemas.Add(XmlConstants.kXmlCommonTypes11Uri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdCommonTypes11FileName));
                settings.ValidationType = ValidationType.Schema;

                var doc = XmlFactory.Read(stream, settings);

                XmlNamespaceManager nsMgr = new XmlNamespaceManager(doc.NameTable);
                // Every XPath query below uses the "block" prefix, so each resolves in whatever
                // namespace this call yields for the document.
                nsMgr.AddNamespace("block", doc.ReadXmlns(XmlConstants.kXmlBlock2022Uri));

                m_resourceUid = doc.DocumentElement.SelectSingleNode("block:BlockID", nsMgr).ReadGuid();
                m_resourceName = doc.DocumentElement.SelectNodes("block:BlockName", nsMgr).ReadLocalizedString();
                // Version falls back to 1 and Size to 0 through the arguments passed to ReadInt
                // and ReadDouble.
                m_resourceVersion = doc.DocumentElement.SelectSingleNode("block:Version", nsMgr).ReadInt(1);
                m_size = doc.DocumentElement.SelectSingleNode("block:Size", nsMgr).ReadDouble(0);
                m_designSide = doc.DocumentElement.SelectSingleNode("block:DesignSide", nsMgr).ReadShapeDesign();

                // The upper bound is added with no empty check, unlike the optional entries that
                // follow.
                RelatedFiles.Add(doc.DocumentElement.SelectSingleNode("block:UpperBound", nsMgr).ReadString());
                
                // Optional entries default to an empty string and are added only when non-empty,
                // so RelatedFiles never holds blank paths from them.
                var lowerBound = doc.DocumentElement.SelectSingleNode("block:LowerBound", nsMgr).ReadString(string.Empty);
                if (!string.IsNullOrEmpty(lowerBound)) RelatedFiles.Add(lowerBound);

                var ffdSurface = doc.DocumentElement.SelectSingleNode("block:FFD/block:Surface", nsMgr).ReadString(string.Empty);

                if (!string.IsNullOrEmpty(ffdSurface)) RelatedFiles.Add(ffdSurface);

                var ffdLowerSurface = doc.DocumentElement.SelectSingleNode("block:FFD/block:LowerSurface", nsMgr).ReadString(string.Empty);

                if (!string.IsNullOrEmpty(ffdLowerSurface)) RelatedFiles.Add(ffdLowerSurface);

                // Both the preview path and its format attribute are passed, and InitializePreview
                // accepts the preview only if both are non-empty and the file exists.
                InitializePreview(doc.DocumentElement.SelectSingleNode("block:Preview", nsMgr).ReadString(string.Empty),
                    doc.DocumentElement.SelectSingleNode("block:Preview/@format", nsMgr).ReadString(string.Empty));
            }
        }
        #endregion

        /// <summary>
        /// Stays Both unless Load reads a DesignSide node.
        /// </summary>
        private ShapeDesign m_designSide = ShapeDesign.Both;
        private double m_size;
    }
}
