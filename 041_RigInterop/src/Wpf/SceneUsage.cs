/*
 * Scene usage choice: StaticScene is 0, DynamicScene is 1.
 */
namespace Rig.Interop.Wpf
{
    public enum SceneUsage
    {
        StaticScene = 0,
        DynamicScene = 1
    }
}
