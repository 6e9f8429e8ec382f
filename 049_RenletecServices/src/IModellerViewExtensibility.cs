using Rig.Interop.Wpf;

namespace Renletec.Services
{
    /// <summary>
    /// The modeller's two 3D views, for extended UI.
    /// </summary>
    public interface IModellerViewExtensibility
    {
        void SetView(D3DView leftView, D3DView rightView);
    }
}
