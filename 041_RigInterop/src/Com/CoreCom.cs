/*
 * Declares the COM interop contract for a native 3D engine: enums and sequential structs marshaled
 * to native code, COM interfaces for the engine, its event hooks, node interactivity and color
 * tables, and string keys for properties and classes. An EngineInitParams value is marshaled by
 * reference into engine creation, which yields an I3DEngine. createView takes a ViewCreateParams
 * whose RTCreateParams is embedded inline and carries the size and window handle. Callbacks are
 * passed as native function pointers through matching attach and detach pairs on I3DEngineEvents.
 */
using System;
using System.Runtime.InteropServices;

using ResourceLocationType = Rig.Interop.Core.Resources.ResourceLocationType;

namespace Rig.Interop.Com
{
    /// <summary>
    /// Bit flags that can be OR-combined; they reach native code as a 4-byte unsigned value through
    /// EngineInitParams.flags.
    /// </summary>
    [Flags]
    public enum EngineInitFlags
    {
        kEngineWpfMode = 0x01,
    }

    /// <summary>
    /// Values are explicit because they cross the native boundary as the state argument of
    /// EngineResourceDelegate.
    /// </summary>
    public enum ResourceState
    {
        kResourceGroupScriptingStarted = 0,
        kResourceGroupScriptingEnded = 1,
        kResourceParseStarted = 2,
        kResourceParseEnded = 3,
        kResourceGroupLoadStarted = 4,
        kResourceLoad = 5,
        kResourceGroupLoadEnded = 6,
    }

    public enum CameraMode
    {
        kCameraArcball = 0,
        kCameraFixedAxis = 1,
    }

    public enum ViewDirection
    {
        kViewTop = 0,
        kViewBottom = 1,
        kViewLeft = 2,
        kViewRight = 3,
        kViewFront = 4,
        kViewRear = 5,
        kViewPerspective = 6,
        /// <summary>
        /// These aliases share numbers with the k-prefixed members, so VIEWDIR_ISO,
        /// kIsometricTrimetric and kViewPerspective all equal 6, and Enum.ToString on 6 may return
        /// any of those names.
        /// </summary>
        Top = kViewTop,
        kFront = kViewFront,
        VIEWDIR_LEFT = kViewLeft,
        kIsometricTrimetric = kViewPerspective,
        VIEWDIR_ISO = kViewPerspective,
    }

    [Flags]
    public enum RenderSystemCaps
    {
        kRscVShader20 = 0x01,
        kRscPShader20 = 0x02,
        kRscRenderToTexture = 0x04,
        /// <summary>
        /// kRscShaderModel2 is 0x01 | 0x02 = 0x03, so test it with (caps &amp; kRscShaderModel2) ==
        /// kRscShaderModel2 to require both shader bits; a nonzero test passes with only one.
        /// </summary>
        kRscShaderModel2 = kRscVShader20 | kRscPShader20,
    }

    internal enum HwndKind
    {
        kHwndIsExternal = 0,
        kHwndIsParent = 1,
    }

    /// <summary>
    /// Sequential layout keeps the field order the native struct expects, and the U4 attributes fix
    /// each field at 4 unsigned bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct RTCreateParams
    {
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 width;

        [MarshalAs(UnmanagedType.U4)]
        public UInt32 height;

        /// <summary>
        /// Pointer-sized, so the struct size differs between 32-bit and 64-bit processes.
        /// </summary>
        public IntPtr hwndBase;

        [MarshalAs(UnmanagedType.U4)]
        public HwndKind hwndKind;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct FrameStatistics
    {
        public float lastFPS;
        public float avgFPS;
        public float bestFPS;
        public float worstFPS;
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 triangleCount;
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 batchCount;
    }


    /// <summary>
    /// The strings are marshaled as null-terminated UTF-16 pointers, and rtParams is laid out
    /// inline rather than as a pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ViewCreateParams
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string rtType;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string presenterType;

        public RTCreateParams rtParams;
    };

    [StructLayout(LayoutKind.Sequential)]
    internal struct EngineInitParams
	{
        [MarshalAs(UnmanagedType.LPWStr)]
        public string logLocation;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string preloadResourceLocation;

        /// <summary>
        /// nint is the same type as IntPtr and holds the primary window handle.
        /// </summary>
        public nint hwndPrimary;

        [MarshalAs(UnmanagedType.U4)]
        public EngineInitFlags flags;

        [MarshalAs(UnmanagedType.U4)]
        public HwndKind hwndKind;
        [MarshalAs(UnmanagedType.U4)]
        public ResourceLocationType preloadLocationType;
    };

    /// <summary>
    /// Both delegates cross to native code as raw function pointers, so the managed delegate
    /// instance must stay referenced while it is attached, or the garbage collector may reclaim it.
    /// </summary>
    internal delegate void EngineEventDelegate(I3DEngine engine);
    /// <summary>
    /// resourceName arrives as a raw native pointer rather than a marshaled string, so the handler
    /// must convert it itself.
    /// </summary>
    internal delegate void EngineResourceDelegate(nint resourceName, ResourceState state);

    [ComImport, Guid("12f39e09-2910-40a8-a2c5-a4f4a40a6363"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface I3DEngine
    {
        /// <summary>
        /// Without PreserveSig, a failing HRESULT from these methods is thrown as an exception;
        /// [Optional] lets resourceGroup be omitted.
        /// </summary>
        void addResourceLocation([In]string location, [In]ResourceLocationType locationType, [In,Optional]string resourceGroup);
        void loadResources([In, Optional] string resourceGroup);

        /// <summary>
        /// PreserveSig with a void return keeps the native signature as declared, so no HRESULT is
        /// checked and nothing is thrown.
        /// </summary>
        [PreserveSig]
        void unloadResources([In, Optional] string resourceGroup);

        /// <summary>
        /// Returned as a plain IUnknown object; casting it to a COM interface performs a
        /// QueryInterface.
        /// </summary>
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object createView(ref ViewCreateParams viewParams);

        IColorTable createColorTable(
         [In,MarshalAs(UnmanagedType.Interface)] INativeResourceCollection resourceCollection,
         [In,MarshalAs(UnmanagedType.LPWStr)] string entryPoint,
         [In] ref Guid libraryId);

        [PreserveSig]
        void selectColorTable([In,MarshalAs(UnmanagedType.Interface)]object table);

        /// <summary>
        /// The bool is marshaled as a single byte, not the default 4-byte Win32 BOOL.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I1)]
        bool hasColorTable();

        IColorTable? getColorTable();

        /// <summary>
        /// Returns raw capability bits; casting them to RenderSystemCaps lets them be tested as
        /// flags.
        /// </summary>
        [PreserveSig]
        UInt32 getRenderCaps();
    }
    
    [ComImport, Guid("0b4aad11-1c95-4bda-8e3d-68f258771f6c"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface I3DEngineEvents
    {
        [PreserveSig]
        void attachResourceParsing([MarshalAs(UnmanagedType.FunctionPtr)]EngineResourceDelegate d);
        [PreserveSig]
        void detachResourceParsing([MarshalAs(UnmanagedType.FunctionPtr)] EngineResourceDelegate d);
        [PreserveSig]
        void attachResourceLoad([MarshalAs(UnmanagedType.FunctionPtr)] EngineResourceDelegate d);
        [PreserveSig]
        void detachResourceLoad([MarshalAs(UnmanagedType.FunctionPtr)] EngineResourceDelegate d);
        [PreserveSig]
        void attachColorTableChanged([MarshalAs(UnmanagedType.FunctionPtr)] EngineEventDelegate d);
        [PreserveSig]
        void detachColorTableChanged([MarshalAs(UnmanagedType.FunctionPtr)] EngineEventDelegate d);
    }

    /// <summary>
    /// The nested classes below hold slash-separated path keys used to name engine, view, presenter
    /// and node properties.
    /// </summary>
    public static class EnginePropertyConstants
    {
        public const string ENGINE_PROPERTY_CAMERA_MODE = @"engine/camera/mode";
        public const string ENGINE_PROPERTY_CAMERA_FOV = @"engine/camera/fov ";
    }

    public static class ViewPropertyConstants
    {
        public const string VIEW_PROPERTY_SHOWBLOCK = @"view/show_block";
        public const string VIEW_PROPERTY_SHOW_FOOTPOSITION = @"view/show_footpos";
        public const string VIEW_PROPERTY_SHOW_FOOTMARKUP = @"view/show_markup";
        public const string VIEW_PROPERTY_SHOW_SHAPE_GRIPPERS = @"view/show_shape_grippers";
    }

    public static class PresenterPropertyConstants
    {
        public const string PRESENTER_PROP_CAMERA_POSITION = @"camera/position";
        public const string PRESENTER_PROP_CAMERA_ZOOM = @"camera/zoom";
        // Visibility of reference axis
        public const string PRESENTER_PROP_SHOW_REFAXIS = @"presenter/show_refaxis";
        public const string PRESENTER_PROP_BACKCOLOR = @"presenter/back_color";
        public const string PRESENTER_PROP_SHOW_GRID = @"presenter/show_grid";
        public const string PRESENTER_PROP_GRID_COLOR = @"presenter/grid/color";
        public const string PRESENTER_PROP_GRID_STEP = @"presenter/grid/step";
        public const string PRESENTER_PROP_GRID_MAJOR_LINES = @"presenter/grid/major_lines";
        public const string PRESENTER_PROP_VIGNETTING = @"presenter/vignetting";
    }


    public static class VNodeInteractiveConstants
    {
        public const string VNODE_PROPERTY_TOOLTIP = @"vnode://interaction/tooltip";
    }

    internal static class EngineClasses
    {
        public const string RT_CLASS_WPF = @"rigrt://class/wpf";
        public const string PRESENTER_CLASS_MODELLER = @"rigpr://class/modeler";
        public const string PRESENTER_CLASS_PREVIEW = @"rigpr://class/preview";
    }

    /// <summary>
    /// getSchema returns an unmarshaled pointer, while getPropertyManager and executeAction throw
    /// on a failing HRESULT.
    /// </summary>
    [ComImport, Guid("b8012b18-e89b-4e23-b130-314bd6272ba1"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVisualNodeInteractivity
    {
        [PreserveSig]
        IntPtr getSchema();

        IPropertyManager getPropertyManager();

        void executeAction([In, MarshalAs(UnmanagedType.LPWStr)] string action);
    }

    /// <summary>
    /// getObjectID returns its result as is with no HRESULT check, while clone throws on failure.
    /// </summary>
    [ComImport, Guid("38cabe34-f2bc-47f1-867d-beabab75352c"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IColorTable : Rig.Interop.Core.IObject
    {
        [PreserveSig]
        nint getObjectID();

        IColorTable clone();
    }
}
