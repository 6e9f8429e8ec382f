/*
 * Maps each composite model part to where it is stored in a version 1.1 package: a left or right
 * folder and, for raw geometry and mill mesh data, a fixed file name. Readers and writers take
 * their part folders and meta file names from this information.
 */
using System;
using Rig.Interop.Resources;

namespace Renletec.DAL.IO
{
    internal static class CompositeModelFormatV11
    {
        public static readonly System.Version Version = new System.Version(1, 1);

        public static CompositeModelPartInfo GetPartInfo(CompositeModelPart part)
        {
            var partInfo = new CompositeModelPartInfo();

            switch (part)
            {
                // Model parts get only a folder, so their meta file is named ".meta" and the model
                // is saved into the folder itself.
                case CompositeModelPart.LeftModel:
                    partInfo.PartLocation = @"Left\Model\";
                    break;
                case CompositeModelPart.LeftGeometry:
                    partInfo.PartLocation = @"Left\Raw\";
                    partInfo.PartName = "geometry.bin";
                    break;
                case CompositeModelPart.LeftMillMesh:
                    partInfo.PartLocation = @"Left\Mill\";
                    partInfo.PartName = "mill.bin";
                    break;
                case CompositeModelPart.RightModel:
                    partInfo.PartLocation = $@"Right\Model";
                    break;
                case CompositeModelPart.RightGeometry:
                    partInfo.PartLocation = @"Right\Raw\";
                    partInfo.PartName = "geometry.bin";
                    break;
                case CompositeModelPart.RightMillMesh:
                    partInfo.PartLocation = @"Right\Mill\";
                    partInfo.PartName = "mill.bin";
                    break;
                // Any other value returns the info exactly as it was constructed, with nothing
                // assigned.
                default:
                    break;
            }

            return partInfo;
        }
    }
}
