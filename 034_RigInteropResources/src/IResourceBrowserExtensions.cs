namespace Rig.Interop.Resources;

/// <summary>
/// Lets a library or resource say whether a ResourceBrowser lists it.
/// </summary>
public interface IResourceBrowserExtensions
{
    bool IsVisible { get; }
}
