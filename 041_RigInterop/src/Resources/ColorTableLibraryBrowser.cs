/*
 * Supplies the resource browser with the settings it needs for colour table libraries: the file
 * extension, the library schema namespace and the schema file path found through the current XSD
 * path resolver. Loading goes to ColorTableResource, and saving always throws.
 */
using System;
using Renletec.Common.Xml;
using Rig.Interop.Core.Resources;
using Rig.Interop.Resources.ResourceDS;

namespace Rig.Interop.Resources
{
    public class ColorTableLibraryBrowser : ResourceBrowser
    {
        protected override string ResourceExtension
        {
            get { return ".xcolor"; }
        }

        protected override string ResourceLibraryXsdUri { get { return XmlConstants.kXmlColorLibraryUri; } }

        protected override string ResourceLibraryXsdFileName { get { return XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdColorLibraryFileName); } }

        /// <summary>
        /// The library and URL go straight to ColorTableResource.LoadResource, so that method
        /// decides how the file is parsed and what happens when it is missing.
        /// </summary>
        protected override Resource LoadResourceImpl(IResourceLibrary library, string resourceUrl)
        {
            return ColorTableResource.LoadResource(library, resourceUrl);
        }

        /// <summary>
        /// Colour tables are only read here: nothing in the program writes a colour table file.
        /// </summary>
        protected override void SaveResourceImpl(IResourceDescriptor resource, IResourceLibrary resourceLibrary, ResourceManagerDS.LibrariesRow libRow)
        {
            throw new NotSupportedException("Color tables are read-only.");
        }
    }
}
