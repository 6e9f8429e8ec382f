/*
 * Loads a model preset from its resource library entry and keeps its details for later use. The
 * static factory builds the instance and parses it right away, so callers only receive populated
 * objects. Parsing opens the resource stream and reads the XML with schema validation turned on.
 * It then copies the preset ID, name, version, creation date, description, hidden flag, related
 * file names and preview data into fields and base-class members. Read-only properties expose the
 * creation date, the description and the visibility.
 */
using System;
using System.IO;
using System.Xml;
using Renletec.Common.Utility;
using Renletec.Common.Xml;
using Rig.Interop.Core.Resources;

namespace Rig.Interop.Resources
{
    /// <summary>
    /// Resource for caching Model preset information
    /// API code cannot access interop services to create instance of this class via LoadResource() method
    /// </summary>
    public class ModelPresetResource : PreviewResource, IResourceBrowserExtensions
    {
        #region ctor()

        /// <summary>
        /// Protected Constructor
        /// </summary>
        /// <param name="library">Resource container</param>
        /// <param name="resourceUrl">Resource identifier</param>
        protected ModelPresetResource( IResourceLibrary library, string resourceUrl )
            : base( library, resourceUrl )
        {
        }

        #endregion
        #region Resource properties


        /// <summary>
        /// Creation date value as stored in model preset XML
        /// </summary>
        public DateTime CreationDate
        {
            get
            {
                // Only Load assigns this, so an instance made through the protected constructor
                // without Load returns the default DateTime.
                return m_creationDate;
            }
        }


        /// <summary>
        /// Description value as stored in model preset XML
        /// </summary>
        public string Description
        {
            get
            {
                return m_description;
            }
        }


        #endregion
        #region Helper methods

        /// <summary>
        /// Factory method for loading instance of ModelPreset
        /// </summary>
        /// <param name="library">Resource container</param>
        /// <param name="resourceUrl">Resource identifier</param>
        /// <returns>ModelPreset instance</returns>
        public static ModelPresetResource LoadResource( IResourceLibrary library, string resourceUrl )
        {
            // Load has no error handling, so a failure to open, validate or read the resource
            // propagates out of the factory and no instance is returned.
            ModelPresetResource resource = new ModelPresetResource( library, resourceUrl );
            resource.Load();
            return resource;
        }


        /// <summary>
        /// Loads model preset information
        /// </summary>
        private void Load()
        {
            // The using block disposes the stream once parsing ends, including when parsing
            // throws.
            using ( Stream inputStream = this.Library.ResourceAccessor.OpenResourceForReading( this.ResourceUrl ) )
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // Schemas for preset versions 1.1 and 3.0 are registered, plus three common-type
                // schemas; their XSD file paths come from XsdPathResolver.Current.
                settings.Schemas.Add( XmlConstants.kXmlModelPreset11Uri, XsdPathResolver.Current.GetXsdPath( XmlConstants.kXsdModelPreset11FileName ) );
                settings.Schemas.Add( XmlConstants.kXmlModelPreset30Uri, XsdPathResolver.Current.GetXsdPath( XmlConstants.kXsdModelPreset30FileName ) );
                settings.Schemas.Add( XmlConstants.kXmlCommonTypes11Uri, XsdPathResolver.Current.GetXsdPath( XmlConstants.kXsdCommonTypes11FileName ) );
                settings.Schemas.Add( XmlConstants.kXmlCommonTypes2022Uri, XsdPathResolver.Current.GetXsdPath( XmlConstants.kXsdCommonTypes2022FileName ) );
                settings.Schemas.Add( XmlConstants.kXmlCommonTypes2023Uri, XsdPathResolver.Current.GetXsdPath( XmlConstants.kXsdCommonTypes2023FileName ) );
                // Without this setting, the schemas added above would not be applied while the
                // document is read.
                settings.ValidationType = ValidationType.Schema;

                XmlDocument document = XmlFactory.Read( inputStream, settings );

                XmlNamespaceManager xmlnsManager = new XmlNamespaceManager( document.NameTable );
                // Every query below uses the "preset" prefix, bound to the namespace that
                // ReadXmlns returns for the 3.0 preset URI, so they match only elements in that
                // namespace.
                xmlnsManager.AddNamespace( "preset", document.ReadXmlns( XmlConstants.kXmlModelPreset30Uri ) );

                // The identifier, name and version go into base-class fields; unlike version,
                // description and hidden, the ID, name and date reads pass no fallback argument.
                m_resourceUid = document.DocumentElement.SelectSingleNode( "preset:PresetID", xmlnsManager ).ReadGuid();
                m_resourceName = document.DocumentElement.SelectNodes( "preset:PresetName", xmlnsManager ).ReadLocalizedString();
                m_resourceVersion = document.DocumentElement.SelectSingleNode( "preset:PresetVersion", xmlnsManager ).ReadInt( 1 );
                m_creationDate = document.DocumentElement.SelectSingleNode( "preset:CreationDate", xmlnsManager ).ReadDateTime();
                m_description = document.DocumentElement.SelectNodes( "preset:Description", xmlnsManager ).ReadLocalizedString( string.Empty );
                m_hidden = document.DocumentElement.SelectSingleNode( "preset:Hidden", xmlnsManager ).ReadBool( false );

                // The formatted XPath selects every Value child of a Collection whose paramName
                // attribute equals WellKnownPresetParamName.RelatedFiles.
                foreach ( XmlNode nd in document.DocumentElement.SelectNodes( string.Format( "preset:Collection[@paramName='{0}']/preset:Value", WellKnownPresetParamName.RelatedFiles ), xmlnsManager ) )
                {
                    string fileName = nd.ReadString( null );
                    // Null or empty Value entries are skipped, so only non-empty file names reach
                    // RelatedFiles.
                    if ( !string.IsNullOrEmpty( fileName ) )
                        this.RelatedFiles.Add( fileName );
                }

                // The Preview element text and its format attribute are passed to
                // InitializePreview; both reads pass string.Empty to ReadString.
                this.InitializePreview( document.DocumentElement.SelectSingleNode( "preset:Preview", xmlnsManager ).ReadString( string.Empty ), document.DocumentElement.SelectSingleNode( "preset:Preview/@format", xmlnsManager ).ReadString( string.Empty ) );
            }
        }

        #endregion
        #region Privates

        private DateTime m_creationDate;
        private string m_description;
        /// <summary>
        /// Stores the Hidden flag read by Load; IsVisible exposes its inverse.
        /// </summary>
        private bool m_hidden;

        #endregion

        /// <summary>
        /// Gets a value that indicates whether the preset should be visible
        /// </summary>
        public bool IsVisible
        {
            // Returns true whenever m_hidden is false, which is also its value before Load sets
            // it.
            get { return !m_hidden; }
        }
    }
}
