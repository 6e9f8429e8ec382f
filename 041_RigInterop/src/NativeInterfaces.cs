/*
 * Declares public enums for render groups, image formats and tool modifiers, an internal
 * post-processing flag set, and the P/Invoke entry points that create and destroy the native
 * engine. Create3DEngine marshals EngineInitParams by reference and returns the engine interface
 * through an out parameter.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

using Rig.Interop.Core;

using HRESULT = System.Int32;
using DWORD = System.UInt32;

using HANDLE = System.IntPtr;
using ResourceLocationType = Rig.Interop.Core.Resources.ResourceLocationType;


namespace Rig.Interop
{
    /// <summary>
    /// Specifies the available render groups.
    /// </summary>
    /// <remarks>
    /// Each group has a 'value' assigned where the numeric value reflects the group ordering.
    /// </remarks>
    public enum RenderGroup
    {
        /// <summary>
        /// Values step by 10, so a comparison of two members follows the group ordering.
        /// </summary>
        kGroupModel = 10,
        kGroupOverlay = 20,
        kGroupGuides = 30,
        kGroupController = 40,
        kGroupGripper = 50,
        /// <summary>
        /// Markups, ErgonomicOverlay, Layers and RG_ANNOTATION all equal 20, so at runtime they
        /// cannot be told apart from kGroupOverlay.
        /// </summary>
        Model = kGroupModel,
        Markups = kGroupOverlay,
        ErgonomicOverlay = kGroupOverlay,
        Layers = kGroupOverlay,
        RG_ANNOTATION = kGroupOverlay,
    }

    public enum ImageFormat
    {
        kFormatBMP = 1,
        kFormatJPG = 2,
        kFormatPNG = 3,
        Bmp = kFormatBMP,
        Jpeg = kFormatJPG,
    }

    [Flags]
    internal enum PostPorcessingOption
    {
        kPProcessingNone = 0x00,
        kPProcessingDimStencilFx = 0x01,
        kPProcessingMaskStencilFx = 0x02,
    }

    internal static class SafeNativeMethods
    {

        #region Native
        /// <summary>
        /// The int status is returned rather than thrown, so the caller must check it before using
        /// pm.
        /// </summary>
        [DllImport("Rig.3DEngine.dll", EntryPoint = "rigCreate3DEngine", CallingConvention = CallingConvention.StdCall)]
        public static extern int Create3DEngine([In] ref Com.EngineInitParams initParams, out Com.I3DEngine pm);

        [DllImport("Rig.3DEngine.dll", EntryPoint = "rigDestroy3DEngine", CallingConvention = CallingConvention.StdCall)]
        public static extern void Destroy3DEngine();
        #endregion
    }


    #region ---
    /// <summary>
    /// Each modifier occupies its own bit from 0x01 to 0x200, so values OR together.
    /// </summary>
    [Flags]
	public enum XToolModifier
	{
		kXToolMove		= 0x01,
		kXToolCapture	= 0x02,
		kXToolRelease	= 0x04,
		kXToolDepthChange= 0x08,
		kXToolMod4		= 0x10,
		kXToolMod5		= 0x20,
		kXToolMod6		= 0x40,
		kXToolMod7		= 0x80,
		kXToolMod8		= 0x100,
		kXToolMod9		= 0x200,
		/// <summary>
		/// Zero carries no bit, so HasFlag(kToolModifierNone) is true for any value.
		/// </summary>
		kToolModifierNone	= 0,
		kToolModifierDrag	= kXToolMove,
		kToolModifierSelection	= kXToolCapture,
		kToolModifierDeselection= kXToolRelease,
		kToolModifierWheel	= kXToolDepthChange,
		XTM_NONE		= kToolModifierNone,
		XTM_MOVE		= kXToolMove,
		XTM_LBUTTON		= kXToolCapture,
		XTM_COMPLETE	= kXToolRelease,
	}
    #endregion

}
