namespace Rig.Interop.Com;

using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

/// <summary>
/// Sets the preview image of a native resource from image data of the given format (".png",
/// ".jpg"). The tree holds no IID for it: this one is chosen here and must match the engine that
/// is loaded.
/// </summary>
[ComImport,
    Guid("707aa9a9-cb6b-486f-a87f-5f4d9d7bbf83"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

public interface INativeResourcePreviewEditor
{
    void setPreview([In, MarshalAs(UnmanagedType.LPWStr)] string format, [In, MarshalAs(UnmanagedType.Interface)] IStream data);
}
