/*
 * Declares the managed side of a native foot-modelling engine: integer enums and string keys that
 * cross the interop boundary, two stdcall entry points that hand out an engine, and IUnknown-based
 * COM interfaces through which that engine creates models, shapes and milling blocks. A caller
 * gets an IModelEngine from CreateModelEngine, creates models, shapes and blocks with it, and
 * passes those objects back into IFootDesignModel and IFootModel methods. Notifications flow the
 * other way: managed delegates are handed to native code as function pointers through the
 * attach/detach pairs. Enum values and interface member order are part of the binary contract with
 * Rig.Model.dll, so neither can be renumbered or reordered on the managed side alone.
 */
namespace Rig.Interop
{
    /// <summary>
    /// kArchModeRelative is 0, so a field of this type that was never assigned reads as relative.
    /// </summary>
    public enum ArchMode
    {
        kArchModeRelative = 0,
        kArchModeAbsoluteMax = 1,
        kArchModeAbsoluteAdd = 2,
    }

    /// <summary>
    /// Absent and Present are aliases, not new values: Absent equals kFlipsideNone (0) and Present
    /// equals kFlipsideSimple (1). Formatting such a value may print either name, and a switch
    /// cannot list an alias beside its original because the case labels would be duplicates.
    /// kFlipsidePapersheet (2) has no alias, so a test for Present alone treats papersheet as not
    /// present.
    /// </summary>
    public enum FlipsideKind
    {
        kFlipsideNone = 0,
        kFlipsideSimple = 1,
        kFlipsidePapersheet = 2,
        Absent = kFlipsideNone,
        Present = kFlipsideSimple,
    }

    /// <summary>
    /// kFootDataUseAll is 0, so a default value means use all data rather than none.
    /// </summary>
    public enum FootDataUsage
    {
        kFootDataUseAll = 0,
        kFootDataUseNone = 1,
        kFootDataUseArch = 2,
    }

    /// <summary>
    /// Numbering starts at 1, so default(FootMillMode) is 0, which names no member; such a field
    /// holds no named mode until it is set.
    /// </summary>
    public enum FootMillMode
    {
        kFMMNormal = 1,
        kFMMPositive = 2,
    }

    /// <summary>
    /// These are const, so each string is copied into every calling assembly at compile time;
    /// changing one means rebuilding those callers as well.
    /// </summary>
    public static class FootProperties
    {
        public const double DefaultFootSize = 42D;
        public const string FOOT_PROPERTY_ORTHO_F1 = "foot/ortho/f1";
        public const string FOOT_PROPERTY_ORTHO_F2 = "foot/ortho/f2";
        public const string FOOT_PROPERTY_ORTHO_HC = "foot/ortho/hc";
        public const string FOOT_PROPERTY_ORTHO_HCUP_L1 = "foot/ortho/hcup_l1";
        public const string FOOT_PROPERTY_ORTHO_HCUP_L2 = "foot/ortho/hcup_l2";
        public const string FOOT_PROPERTY_ORTHO_MARKUP_LEN = "foot/ortho/markup_len";
        public const string FOOT_PROPERTY_ORTHO_T1 = "foot/ortho/t1";
        public const string FOOT_PROPERTY_ORTHO_T2 = "foot/ortho/t2";
        public const string FOOT_PROPERTY_ORTHO_TLSANGLE = "foot/ortho/tls_angle";
    }

    public enum GeoEditMode
    {
        kGeoEditFFD = 0,
        kGeoEditPosition = 1,
    }

    /// <summary>
    /// Same numbering as ArchMode: kHeelModeRelative is 0 and is what an unassigned field holds.
    /// </summary>
    public enum HeelMode
    {
        kHeelModeRelative = 0,
        kHeelModeAbsoluteMax = 1,
        kHeelModeAbsoluteAdd = 2,
    }

    /// <summary>
    /// kHeelPlaneManual is 0 and is therefore the default alignment.
    /// </summary>
    public enum HeelPlaneAlignment
    {
        kHeelPlaneManual = 0,
        kHeelPlaneToeParallel = 1,
        kHeelPlaneMidOrthogonal = 2,
    }

    /// <summary>
    /// Values are fixed positions 0 to 7 in declared order rather than grouped by name (F2 is 0 but
    /// F1 is 4; T2 is 3 but T1 is 5). Reordering or renumbering members changes the integer each
    /// name sends.
    /// </summary>
    public enum MarkupIndex
    {
        kMarkupF2 = 0,
        kMarkupH2 = 1,
        kMarkupAC = 2,
        kMarkupT2 = 3,
        kMarkupF1 = 4,
        kMarkupT1 = 5,
        kMarkupLC = 6,
        kMarkupH1 = 7,
    }

    public static class ModelNodeInteraction
    {
        public const string VNODE_ACTION_CTX_CLOSE = "vnode://action/ctx_close";
        public const string VNODE_ACTION_CTX_OPEN = "vnode://action/ctx_open";
        public const string VNODE_ACTION_RAW_RESTORE = "vnode://action/raw_restore";
        public const string VNODE_ACTION_RAW_RETOUCH = "vnode://action/raw_retouch";
        public const string VNODE_PROPERTY_ATTRIBUTES = "vnode://interaction/attribs";
        public const string VNODE_PROPERTY_FFD_ENABLED = "vnode://interaction/ffd_enabled";
        public const string VNODE_PROPERTY_FFD_Z = "vnode://interaction/ffd_z";
        public const string VNODE_PROPERTY_RAW_Z = "vnode://interaction/raw_z";
        public const string VNODE_PROPERTY_SHAPE_UID = "vnode://interaction/shape/uid";
        public const string VNODE_PROPERTY_SUBDIV_Z = "vnode://interaction/subdiv_z";
        public const string VNODE_SCHEMA_BLOCK_FFDZ = "vnode://schema/block_ffd_z";
        public const string VNODE_SCHEMA_FFD_POINT = "vnode://schema/ffd_pt";
        public const string VNODE_SCHEMA_GRIPPER = "vnode://schema/gripper";
        public const string VNODE_SCHEMA_RAW_POINT = "vnode://schema/raw_pt";
        public const string VNODE_SCHEMA_SHAPE = "vnode://schema/shape";
        public const string VNODE_SCHEMA_SUBDIV_POINT = "vnode://schema/subdiv_pt";
    }

    public enum ModelViewMode
    {
        kModelViewNormal = 0,
        kModelViewRAW = 1,
        kModelViewMeasurement = 2,
    }

    /// <summary>
    /// Identifiers do not match the constant names; the raw retouch module, for example, is
    /// raw_mascara_module. Use the constant rather than retyping the string.
    /// </summary>
    public static class ProcessingModules
    {
        public const string PROCESSING_MODULE_FOOT_FFD = "foot_ffd_module";
        public const string PROCESSING_MODULE_PRINTING_BLOCK = "print_block_processor";
        public const string PROCESSING_MODULE_RAW_RETOUCH = "raw_mascara_module";
    }

    /// <summary>
    /// Numbering starts at 1, so 0, the default for the type, is not a brush operation.
    /// </summary>
    public enum RetouchBrushOperation
    {
        kRetouchBrushAdd = 1,
        kRetouchBrushRemove = 2,
        kRetouchBrushFlatten = 3,
        kRetouchBrushSmooth = 4,
        kRetouchBrushErase = 5,
    }

    /// <summary>
    /// Numbering starts at 2; values 0 and 1 are not declared, yet default(RetouchMode) is 0.
    /// </summary>
    public enum RetouchMode
    {
        kRetouchRAWAutoCorrect = 2,
        kRetouchRAWBoundary = 3,
        kRetouchRAWMascara = 4,
        kRetouchRAWCplane = 5,
    }

    /// <summary>
    /// Both imports bind by their explicit EntryPoint with stdcall. Renaming the C# methods does
    /// not affect binding, but the EntryPoint strings and calling convention must match the DLL
    /// exports.
    /// </summary>
    internal static class SafeNativeMethods
    {
        /// <summary>
        /// DllImport keeps the native return value by default, so the int status is passed back
        /// as-is and a failure does not throw; inspect it before using pm. pm is marshalled as a
        /// COM interface and arrives wrapped as a runtime callable wrapper.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Rig.Model.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "rigCreateModelEngine")]
        public static extern int CreateModelEngine(out Rig.Interop.Com.IModelEngine pm);

        /// <summary>
        /// Takes no argument, so which engine it tears down is decided inside the DLL, not by any
        /// managed reference.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Rig.Model.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "rigDestroyModelEngine")]
        public static extern void DestroyModelEngine();
    }

    /// <summary>
    /// Levels start at 1; 0 names no level.
    /// </summary>
    public enum ShapeCompatLevel
    {
        kShapeCompatLevel1 = 1,
        kShapeCompatLevel2 = 2,
        kShapeCompatLevel3 = 3,
    }

    /// <summary>
    /// Bit flags: kShapeDropUseFC | kShapeDropMirror is 3. Because kShapeDropNone is 0,
    /// HasFlag(kShapeDropNone) is true for every value, so test for "no options" with equality
    /// instead.
    /// </summary>
    [System.FlagsAttribute()]
    public enum ShapeDropOptions
    {
        kShapeDropNone = 0,
        // Allow inverse transformation when dropping.
        kShapeDropUseFC = 1,
        kShapeDropMirror = 2,
    }

    public enum ShapeGeometryMode
    {
        kShapeGeoFrozen = 1,
        kShapeGeoFFD = 2,
        kShapeGeoSubdiv = 3,
    }

    /// <summary>
    /// Unlike ArchMode and HeelMode, numbering starts at 1 and there is no relative mode.
    /// kShapeModeAbsoluteAdd is 1 here but 2 in those enums, so casting a value from one of these
    /// enums to another changes its meaning.
    /// </summary>
    public enum ShapeMode
    {
        kShapeModeAbsoluteAdd = 1,
        kShapeModeAbsoluteMax = 2,
        kShapeModeAbsoluteMin = 3,
    }

    /// <summary>
    /// One uint holds two fields. The low 16 bits (VersionMask, 0xFFFF) carry the structure
    /// version, and the high 16 bits (OptionsMask, 0xFFFF0000) carry option bits such as HasFFD
    /// (0x10000). For example, SubdivShape | HasFFD is 65538; masking with VersionMask gives 2, and
    /// masking with OptionsMask gives 65536. Compare versions only after masking, because an
    /// equality test against SubdivShape fails once HasFFD is set.
    /// </summary>
    [System.FlagsAttribute()]
    internal enum ShapePresetStructVersion : uint
    {
        // Has no FFD.
        StandardShape = 1u,
        SubdivShape = 2u,
        HasFFD = 65536u,
        VersionMask = 65535u,
        OptionsMask = 4294901760u,
    }

    /// <summary>
    /// Position and rotation are separate bits; both together are 3.
    /// </summary>
    [System.FlagsAttribute()]
    public enum ShapeSnapping : uint
    {
        kShapeSnapPosition = 1u,
        kShapeSnapRotation = 2u,
    }

    [System.FlagsAttribute()]
    // Combinable hints, may be passed to obtain optimization on certain engine
    // operations, like print request update...
    // Consider the engine can ignore completely these hints. If you update entire
    // model 'nothing' set these flags. Next polygonization request will also update
    // the model, even is invokeInPlace was set without any of the hints below.
    public enum UpdateHint : uint
    {
        /// <summary>
        /// The two hints are separate bits, so both together are 3 and 0 carries no hint.
        /// </summary>
        kUpdateHintUMesh = 1u,
        kUpdateHintLMesh = 2u,
    }

    [System.FlagsAttribute()]
    public enum VNodeAttributes : uint
    {
        // If both raw and digitizer data exists RAW will be used to create
        // the model by default. This attribute allows modification of this behaviour.
        kVNodeAttrPrefferRAW = 1u,
        /// <summary>
        /// A bit separate from kVNodeAttrPrefferRAW, so a node can carry both (value 3).
        /// </summary>
        kVNodeAttrMarkupPoint = 2u,
    }

    public static class WellKnownModelProperties
    {
        public const string MODEL_PROPERTY_ISCOMPAT = "model/is_compatible";
        public const string MODEL_PROPERTY_ISDIRTY = "model/is_dirty";
        public const string MODEL_PROPERTY_TOOL = "model/tool";
    }

    [System.FlagsAttribute()]
    // Defines transformation for model point or vector (coords or deltas)
    public enum XformOptions : uint
    {
        /// <summary>
        /// Input spaces use bits 1, 2, 16, 64 and 256, and output spaces use 4, 8, 32, 128 and 512,
        /// so one In flag and one Out flag combine without overlap; kXformInWorld | kXformOutModel
        /// is 9. kXformAllowCplane sits in the top bit (0x80000000), apart from the space bits, so
        /// it can be added to any pair.
        /// </summary>
        kXformInWorld = 1u,
        kXformInModel = 2u,
        kXformOutWorld = 4u,
        kXformOutModel = 8u,
        kXformInMarkup = 16u,
        kXformOutMarkup = 32u,
        kXformInRelative = 64u,
        kXformOutRelative = 128u,
        kXformInBarycentric = 256u,
        kXformOutBarycentric = 512u,
        kXformAllowCplane = 2147483648u,
    }
}

namespace Rig.Interop.Com
{
    /// <summary>
    /// The attach and detach methods below pass this delegate to native code as a raw function
    /// pointer. The marshaller does not keep the delegate alive, so the caller must hold a
    /// reference to it until it is detached; otherwise the garbage collector may reclaim it while
    /// native code can still call it.
    /// </summary>
    internal delegate void FootDesignModelDelegate(IFootDesignModel model);

    /// <summary>
    /// The same lifetime rule applies when this delegate is passed to IFootModelEvents.
    /// </summary>
    internal delegate void FootModelDelegate(IFootModel model);

    /// <summary>
    /// Declared as IUnknown-only, so calls go through the native vtable in the order members appear
    /// here; inserting, removing or reordering a member shifts every later slot. Members marked
    /// PreserveSig return the native value directly, and the void ones discard any status. The
    /// others have their HRESULT checked by the runtime, which throws on failure and returns the
    /// native out value as the method result.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("aec941b4-b8d6-4fe4-a58a-e0206a8b1eb6")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IFootDesignModel
    {
        /// <summary>
        /// This call and the next three are void with PreserveSig, so none of them reports success
        /// or failure to the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void autoMarkup();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void autoArch();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void autoHeel();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void defineCplane();

        /// <summary>
        /// Marked Optional, so C# callers may omit block, which passes null; otherwise it travels
        /// as a COM interface pointer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void attachMillingBlock([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.OptionalAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IMillingBlock block);

        /// <summary>
        /// options goes as a 32-bit unsigned integer, so a combination such as kShapeDropUseFC |
        /// kShapeDropMirror (3) reaches native code unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void addFootShape([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IFootShape shape, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U4)] Rig.Interop.ShapeDropOptions options);

        /// <summary>
        /// Not PreserveSig: native code returns an HRESULT plus an out pointer, and the runtime
        /// turns a failing HRESULT into an exception. objectID goes by reference only so native
        /// code receives a pointer to the Guid; InAttribute declares it input-only.
        /// </summary>
        IFootShape findShape([System.Runtime.InteropServices.InAttribute()] ref System.Guid objectID);

        /// <summary>
        /// PreserveSig with a void signature, so any status from the native removal is not seen by
        /// the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void removeShape([System.Runtime.InteropServices.InAttribute()] ref System.Guid objectID);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void removeAllShapes();

        /// <summary>
        /// Returns an untyped COM object. Casting it to the expected enumerator interface performs
        /// a QueryInterface and throws InvalidCastException if that interface is not supported.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        object enumShapes();

        /// <summary>
        /// The return value is marshalled as a one-byte I1 boolean rather than the default wider
        /// form; a nonzero byte reads as true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I1)]
        bool hasMillingBlock();

        IMillingBlock getMillingBlock();

        /// <summary>
        /// The module names arrive through an IStringIterator interface, and a failing HRESULT
        /// surfaces as an exception.
        /// </summary>
        void resetProcessingModules([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IStringIterator modules);

        /// <summary>
        /// Two 32-bit floats passed by value: one factor for planar directions and one for depth.
        /// </summary>
        void scale([System.Runtime.InteropServices.InAttribute()] float planarFactor, [System.Runtime.InteropServices.InAttribute()] float depthFactor);

        void mirror();

        /// <summary>
        /// Void with PreserveSig, so the caller learns nothing about whether the snap happened.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void snapCupToBlock();

        /// <summary>
        /// Untyped like enumShapes; cast it to the interface needed, and the cast throws if that
        /// interface is unsupported.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        object createPrintViewModelController();
    }

    /// <summary>
    /// A separate IUnknown interface, reached by casting a COM object that implements it. Each
    /// attach/detach pair takes a delegate marshalled as a function pointer.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("0b24895f-37d3-45ef-b355-7199cc46e01f")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IFootDesignModelEvents
    {
        /// <summary>
        /// Passing the same delegate instance to detach reproduces the same function pointer,
        /// whereas a new delegate built from the same method yields a different one.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void attachShapeListChanged([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.FunctionPtr)] FootDesignModelDelegate d);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void detachShapeListChanged([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.FunctionPtr)] FootDesignModelDelegate d);

        /// <summary>
        /// Same pairing and lifetime rules as the shape-list pair above.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void attachBlockChanged([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.FunctionPtr)] FootDesignModelDelegate d);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void detachBlockChanged([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.FunctionPtr)] FootDesignModelDelegate d);
    }

    /// <summary>
    /// Vtable order and the PreserveSig rules work as in IFootDesignModel; every bool here,
    /// returned or passed, is a one-byte I1.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("ebdbc13f-bd47-4eac-923d-369d6055aa94")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IFootModel
    {
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void reset();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I1)]
        bool hasData();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I1)]
        bool isDirty();

        /// <summary>
        /// dirty is sent as a single byte, 1 for true and 0 for false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void setDirtyState([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I1)] bool dirty);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I1)]
        bool isCompatible();

        /// <summary>
        /// Reads from an I3DFormatReader; without PreserveSig, a failure surfaces as an exception.
        /// </summary>
        void importDigiData([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] I3DFormatReader reader);

        /// <summary>
        /// exportMeshType is sent as an unsigned 32-bit integer.
        /// </summary>
        void exportMesh([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] I3DFormatWriter writer, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U4)] global::Rig.Interop.Core.Model.MeshExportType exportMeshType);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void autoPosition();

        /// <summary>
        /// save and load take the same INativeResourceCollection type, so a collection written by
        /// save can be handed straight to load.
        /// </summary>
        void save([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] INativeResourceCollection resourceCollection);

        void load([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] INativeResourceCollection resourceCollection);

        /// <summary>
        /// ShapeDesign travels as a 4-byte signed integer, both here and in setFootSide.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        global::Rig.Interop.Core.ShapeDesign getFootSide();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void setFootSide([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)] global::Rig.Interop.Core.ShapeDesign side);

        /// <summary>
        /// Takes the same reader type as importDigiData and also throws on a failing HRESULT.
        /// </summary>
        void replaceData([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] I3DFormatReader reader);
    }

    /// <summary>
    /// Works like IFootDesignModelEvents but takes FootModelDelegate, and the same delegate
    /// lifetime rule applies.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("ddf94e0c-15f8-447d-8b3e-3aa6878e96ba")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IFootModelEvents
    {
        /// <summary>
        /// Detach with the same delegate instance that was attached, so that native code receives
        /// the same function pointer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void attachIsDirtyChanged([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.FunctionPtr)] FootModelDelegate d);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void detachIsDirtyChanged([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.FunctionPtr)] FootModelDelegate d);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void attachIsCompatibleChanged([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.FunctionPtr)] FootModelDelegate d);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void detachIsCompatibleChanged([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.FunctionPtr)] FootModelDelegate d);
    }

    /// <summary>
    /// Public, unlike most interfaces here, and derives from IObject. Its own members still occupy
    /// fixed vtable slots in the order shown.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("87548c66-1510-4168-ad72-10a0ce20e641")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFootShape : global::Rig.Interop.Core.IObject
    {
        /// <summary>
        /// Returns a raw IntPtr rather than a Guid; what it points at is defined by native code.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        System.IntPtr getObjectID();

        IFootShape clone();

        INativeSerializableResource createLibrarySerializer();

        /// <summary>
        /// hint is a plain uint, so passing any flag enum here needs an explicit cast.
        /// </summary>
        void resetFFD([System.Runtime.InteropServices.InAttribute()] uint hint);
    }

    /// <summary>
    /// A reset, hasData, load and save cycle over 3D readers and writers; reset and hasData use
    /// PreserveSig, while load and save throw on failure.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("d99d7ae0-0fef-416f-b5f3-a72145d800b7")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IMeshImport
    {
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void reset();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I1)]
        bool hasData();

        void load([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] I3DFormatReader reader);

        void save([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] I3DFormatWriter writer);
    }

    /// <summary>
    /// Starts like IFootShape but has mirror in the third slot, so createLibrarySerializer and
    /// resetFFD sit one slot later. The two interfaces cannot stand in for each other.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("1f4879b5-cebf-4b60-9f35-f0032116a8d2")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMillingBlock : global::Rig.Interop.Core.IObject
    {
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        System.IntPtr getObjectID();

        IMillingBlock clone();

        /// <summary>
        /// Void with PreserveSig, so no status comes back from the mirror.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void mirror();

        INativeSerializableResource createLibrarySerializer();

        void resetFFD([System.Runtime.InteropServices.InAttribute()] uint hint);
    }

    /// <summary>
    /// This is the interface CreateModelEngine hands out, and the factory for models, milling
    /// blocks and foot shapes.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("10f804fe-de2e-4ef7-99ff-7a6467d8310e")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IModelEngine
    {
        /// <summary>
        /// createParams goes by reference as input only. The result is typed as the base IObject;
        /// cast it to the interface needed, and the cast throws InvalidCastException if that
        /// interface is unsupported.
        /// </summary>
        global::Rig.Interop.Core.IObject createModel([System.Runtime.InteropServices.InAttribute()] ref ModelCreateParams createParams);

        /// <summary>
        /// entryPoint travels as a null-terminated UTF-16 string and libraryId by reference.
        /// createFootShape below takes the same three parameters.
        /// </summary>
        IMillingBlock createMillingBlock([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] INativeResourceCollection resourceCollection, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string entryPoint, [System.Runtime.InteropServices.InAttribute()] ref System.Guid libraryId);

        IFootShape createFootShape([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] INativeResourceCollection resourceCollection, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string entryPoint, [System.Runtime.InteropServices.InAttribute()] ref System.Guid libraryId);

        /// <summary>
        /// Reads geometry through reader and writes it through writer; objectName is passed as a
        /// UTF-16 string.
        /// </summary>
        void convertGeometry([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] I3DFormatReader reader, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] I3DFormatWriter writer, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string objectName);
    }
}

namespace Rig.Interop.Com
{
    internal class ModelClasses
    {
        public const string MODEL_CLASS_BASE = "rigmd://class/base";
        public const string MODEL_CLASS_DIGITIZER = "rigmd://class/digitizer";
        public const string MODEL_CLASS_MESH_IMPORT = "rigmd://class/mesh_import";
        public const string MODEL_CLASS_MODELLER = "rigmd://class/modeller";
        public const string MODEL_CLASS_PREVIEW = "rigmd://class/preview";
    }
}
