/*
 * Selects the preview, modeller or custom scene kind.
 */
namespace Rig.Interop.Wpf
{
    public enum SceneType
    {
        PreviewScene = 0,
        ModellerScene = 1,
        CustomScene = 2,
    }
}
