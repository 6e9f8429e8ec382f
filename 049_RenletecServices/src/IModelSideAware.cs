using Rig.Interop.Core;

namespace Renletec.Services
{
    /// <summary>
    /// A view or view model that shows one side's model; the region it is added to sets the side.
    /// </summary>
    public interface IModelSideAware
    {
        ShapeDesign Side { get; set; }
    }
}
