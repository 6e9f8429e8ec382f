/*
 * Mutable holder for one resource location, its location type and its optional group. The
 * parameterless constructor defaults the type to file, and the second constructor sets all three
 * fields at once.
 */
using System.Security;

namespace Rig.Interop.Resources
{
    using HANDLE = System.IntPtr;

    public class RenderResourceDescriptor
    {
        #region Constructor        
        public RenderResourceDescriptor()
        {
            LocationType = Core.Resources.ResourceLocationType.kLocationFile;
        }
        public RenderResourceDescriptor(string location, Core.Resources.ResourceLocationType locationType = Core.Resources.ResourceLocationType.kLocationFile, string resourceGroup = null)
        {
            Location = location;
            LocationType = locationType;
            ResourceGroup = resourceGroup;
        }
        #endregion

        #region Properties
        public string Location { get; set;  }
        public Core.Resources.ResourceLocationType LocationType { get; set; }
        public string ResourceGroup { get; set; }
        #endregion
    }
}
