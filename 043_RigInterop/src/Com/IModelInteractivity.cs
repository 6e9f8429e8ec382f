/*
 * Declares a COM interface for picking and mapping coordinates and switching tools. Because it is
 * InterfaceIsIUnknown, its members map to vtable slots in declaration order, so reordering them
 * breaks calls.
 */
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    [ComImport]
    [Guid("d232c218-878b-48fa-85e3-b43447ce391d")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IModelInteractivity
    {
        /// <summary>
        /// PreserveSig returns the native one-byte boolean directly instead of mapping an HRESULT.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I1)]
        bool evaluateCoordinate(
            [In] ref ray pickRay, 
            [In] [MarshalAs(UnmanagedType.U4)] XformOptions options,
            [In] ref vec3 point);


        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I1)]
        bool transformCoordinate(
            [In] ref vec3 inPoint,
            [In] [MarshalAs(UnmanagedType.U4)] XformOptions options,
            [In] ref vec3 outPoint);

        void selectTool([In] int toolId);
        
       [PreserveSig]
        void resetCurrentTool();
    }
}
