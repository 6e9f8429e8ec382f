using System;
using Renletec.Common.Utility;
using Renletec.Common.Xml;
using Rig.Interop.Core.Resources;
using Rig.Interop.Resources.ResourceDS;

namespace Rig.Interop.Resources
{
    public class MillBlockLibraryBrowser : ResourceBrowser
    {
        protected override void SaveResourceImpl(IResourceDescriptor resource, IResourceLibrary resourceLibrary, ResourceManagerDS.LibrariesRow libRow)
        {
            // Block instances create a temporary serializer that is released right after writing.
            if (resource is MillBlockInstance blockInstance)
            {
                using (var serializer = blockInstance.CreateLibrarySerializer())
                {
                    SaveSerializableResource(serializer, resourceLibrary, libRow);
                }
            }
            else
            {
                // The MillBlockInstances no longer work with a
                // library serializer. They provide functionality to access the block's data
                // in such a way, that the serializer is released after the block has been
                // created. So we shouldn't get here unless another type of resource descriptor
                // is used. 
                SaveSerializableResource((MillBlockLibSerializer)resource, resourceLibrary, libRow);
            }
        }

        protected override Resource LoadResourceImpl(IResourceLibrary library, string resourceUrl)
        {
            return MillBlockResource.LoadResource(library, resourceUrl);
        }

        private const string kCatalogName10 = "block_library.xml";
        private const string kCatalogName11 = "library.xml";
        private const string kCatalogName = kCatalogName11;
        /// <summary>
        /// Per instance, so the catalog name found by the last ReadLibraryInfo call applies only
        /// to this browser instance.
        /// </summary>
        private string m_catalogName = kCatalogName;
      
        protected override IResourceLibrary ReadLibraryInfo(IResourceLibrary resourceLibrary)
        {
            // The newer catalog name wins when both files exist.
            if(resourceLibrary.ResourceAccessor.ContainsResource(kCatalogName11))
            {
                m_catalogName = kCatalogName11;
            }
            else if (resourceLibrary.ResourceAccessor.ContainsResource(kCatalogName10))
            {
                m_catalogName = kCatalogName10;
            }
            else
            {
                // Without either catalog the library is returned unchanged and base reading is
                // skipped.
                return resourceLibrary;             // in case we don't have a catalog
            }
            return base.ReadLibraryInfo(resourceLibrary);
        }

        protected override string ResourceExtension => ".xblock";
        protected override string ResourceLibraryFileName => m_catalogName;
        protected override string ResourceLibraryXsdUri => XmlConstants.kXmlBlockLibUri;
        protected override string ResourceLibraryXsdFileName => XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdBlockLibraryFileName);

        protected void SaveSerializableResource(MillBlockLibSerializer serializer, IResourceLibrary resourceLibrary, ResourceManagerDS.LibrariesRow libRow)
        {
            // A name that reduces to an empty file name is rejected before anything is written.
            string fileName = ResourceDescriptorExtensions.ComposeResourceFileName(serializer).ValidateFileName();
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("block name cannot be converted into filename.");
            }

            // A unique path keeps an existing block with the same name from being overwritten.
            string resourceUrl = resourceLibrary.ResourceAccessor.GetUniqueFilePath(fileName, ".xblock");
            serializer.Write(resourceUrl, resourceLibrary.ResourceAccessor);

            if (null != libRow)
            {
                try
                {
                    // Reloading the written file checks that it parses before it is registered.
                    var block = MillBlockResource.LoadResource(resourceLibrary, resourceUrl);
                    RegisterResource(block, libRow);
                }
                catch (System.Exception)
                {
                    // If reload or registration fails, the written file is deleted so no
                    // unregistered block is left in the library.
                    resourceLibrary.ResourceAccessor.DeleteResource(resourceUrl);
                    throw;
                }
            }
        }
    }
}
