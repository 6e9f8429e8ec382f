/*
 * Saves and loads .xpreset resources for a resource library. To save, it derives a valid, unique
 * file name from the preset, serializes the preset into memory and writes it through the library's
 * resource accessor. If a catalog row is given, it reloads the file and registers it there,
 * deleting the file again if that step fails.
 */
using System;
using System.IO;
using Renletec.Common.Utility;
using Renletec.Common.Xml;
using Rig.Interop.Core.Resources;
using Rig.Interop.Resources.ResourceDS;

namespace Rig.Interop.Resources
{
    public class ModelPresetLibraryBrowser : ResourceBrowser
    {
        protected override void SaveResourceImpl(IResourceDescriptor resource, IResourceLibrary resourceLibrary, ResourceManagerDS.LibrariesRow libRow)
        {
            // A direct cast, so any other descriptor type throws InvalidCastException before
            // anything is written.
            var presetResource = (ModelPresetInstance)resource;

            var fileName = ResourceDescriptorExtensions.ComposeResourceFileName(presetResource)
                                                .ValidateFileName();
            // An empty result means the name had nothing usable for a file name, so the method
            // stops before touching the library.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("preset name cannot be converted into filename.");
            }

            // A unique path keeps an existing preset with the same name from being overwritten.
            string resourceUrl = resourceLibrary.ResourceAccessor.GetUniqueFilePath(fileName, ".xpreset");

            using (var stream = new MemoryStream())
            {
                presetResource.Save(stream);
                // Save leaves the position at the end of the stream, so it is rewound before
                // WriteResource reads it.
                stream.Position = 0;
                resourceLibrary.ResourceAccessor.WriteResource(resourceUrl, stream);
            }

            // register the new resource in the library's catalog if necessary
            if (null != libRow)
            {
                // Reloading the written file also checks that it can be read back before it is
                // catalogued.
                try
                {
                    var library = ModelPresetResource.LoadResource(resourceLibrary, resourceUrl);
                    RegisterResource(library, libRow);
                }
                catch (System.Exception)
                {
                    // Removes the file so no uncatalogued preset is left behind, and the plain
                    // rethrow keeps the original exception and stack.
                    resourceLibrary.ResourceAccessor.DeleteResource(resourceUrl);
                    throw;
                }
            }
        }

        protected override Resource LoadResourceImpl(IResourceLibrary library, string resourceUrl)
        {
            return ModelPresetResource.LoadResource(library, resourceUrl);
        }

        protected override string ResourceExtension => ".xpreset";
        protected override string ResourceLibraryXsdUri => XmlConstants.kXmlModelPresetLibraryUri;
        protected override string ResourceLibraryXsdFileName => XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdModelPresetLibraryFileName);
    }
}
