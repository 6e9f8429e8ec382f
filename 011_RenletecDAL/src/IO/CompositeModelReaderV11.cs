using Renletec.Common.Xml;
using Rig.Interop.Core.Resources;
using System;
using System.Xml;

namespace Renletec.DAL.IO
{
    /// <summary>
    /// Represents a base implementation of a reader for version 1.1 composite model data storage formats.
    /// </summary>
    internal class CompositeModelReaderV11 : CompositeModelReader
    {
        #region Construction

        public CompositeModelReaderV11(
            IResourceAccessor accessor, 
            bool releaseAccessor) : 
            base(accessor, releaseAccessor)
        {
        }

        #endregion

        #region Implementation of CompositeModelReader

        public override Version Version
        {
            get { return CompositeModelFormatV11.Version; }
        }

        public override CompositeModelPartInfo GetPartInfo(CompositeModelPart part)
        {
			return CompositeModelFormatV11.GetPartInfo(part);
        }

        /// <summary>
        /// For the catalog and right model the check uses the format's info with the name forced to
        /// model_catalog.xml.
        /// </summary>
        public override bool ContainsModelPart(CompositeModelPart part)
        {
            // The catalog is either the only part in the SRC file, or is the right side of an AKR file.
            // When neither entity has a components section, there are no other parts per se (left/right part).
            switch (part)
            {
                case CompositeModelPart.Catalog:
                case CompositeModelPart.RightModel:
                    // The format's info is altered here before the check, so any other holder of
                    // that instance would see the changed name.
                    var partInfo = GetPartInfo(part);
                    partInfo.PartName = "model_catalog.xml";
                    return ContainsModelPart(partInfo);
                default:
                    return base.ContainsModelPart(part);
            }
        }

        #endregion

        #region Static Members

        /// <summary>
        /// Matches only when composite_model.meta parses and its version element equals the 1.1
        /// version.
        /// </summary>
        public static bool MatchFormat(IResourceAccessor accessor)
        {
            if (!accessor.ContainsResource("composite_model.meta"))
            {
                return false;
            }

            try
            {
                // meta data in v11 is a simple xml version record
                using (var stream = accessor.OpenResourceForReading("composite_model.meta"))
                {
                    var metaXml = new XmlDocument();
                    metaXml.Load(stream);

                    // existing meta data matches our format
                    return metaXml.DocumentElement.SelectSingleNode("version").ReadVersion(new Version()) == CompositeModelFormatV11.Version;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
    }
}
