/*
 * Declares the presenter interface together with its constants: a visual tree is bound to it,
 * render groups are switched on or off singly or by range, and post-processing options are set as
 * a bit mask. Interface members map to native vtable slots in declaration order.
 */
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    public static class VisualPropertyConstants
    {
        public const string VISUAL_PROPERTY_MODELING_SPACE = "visual/modelingspace";
    }

    public enum RenderGroup
    {
        /// <summary>
        /// Groups are spaced by ten, from 10 for the model to 50 for the gripper.
        /// </summary>
        kGroupModel = 10,
        kGroupOverlay = 20,
        kGroupGuides = 30,
        kGroupController = 40,
        kGroupGripper = 50
    };

    /// <summary>
    /// Values are bit flags; combining both stencil effects gives 3, and 0 means none.
    /// </summary>
    [System.Flags]
    enum PostPorcessingOption
    {
        kPProcessingNone = 0,
        kPProcessingDimStencilFx = 1,
        kPProcessingMaskStencilFx = 2
    }

    [Guid("c885d1eb-d575-4782-8224-abcf9d476452")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    internal interface IPresenter
    {
        [PreserveSig]
        void bindVisualTree([In] IVisualTree tree);

        [PreserveSig]
        void unbindVisualTree();

        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I1)]
        bool hasVisualTree();
        /// <summary>
        /// Without PreserveSig, the tree is the hidden out value and failure throws.
        /// </summary>
        IVisualTree getVisualTree();

        [PreserveSig]
        void enableRenderGroup(
            [In] RenderGroup group,
            [In] [MarshalAs(UnmanagedType.I1)] bool enabled);

        [PreserveSig]
        void enableRenderGroupRange(
            [In] RenderGroup groupFrom,
            RenderGroup groupTo,
            [In] [MarshalAs(UnmanagedType.I1)] bool enabled);

        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I1)]
        bool isRenderGroupEnabled(RenderGroup group);

        [PreserveSig]
        void setPostProcessingOptions(
            [In] [MarshalAs(UnmanagedType.U4)] uint options);

        [PreserveSig]
        [return: MarshalAs(UnmanagedType.U4)]
        uint getPostProcessingOptions();

        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I1)]
        bool needUpdate();
    }

}
