using System;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
	/// <summary>
	/// Cnc device slot usage.
	/// </summary>
	[Flags]
	public enum CncSlotFlags : uint
	{
		/// <summary>
		/// Left and right are separate bits, so one slot value can name both sides.
		/// </summary>
		kCncSlotLeft = 0x1,
		kCncSlotRight = 0x2,

		/// <summary>
		/// Rotation uses the two bits under kCncSlotRotateMask; 180 is 0xC, both bits set, so test
		/// it with (flags &amp; mask) == value, not HasFlag.
		/// </summary>
		kCncSlotRotateNone = 0x0,
		kCncSlotRotate90CCW = 0x4,
		kCncSlotRotate90CW = 0x8,
		kCncSlotRotate180 = 0xC,
		kCncSlotRotateMask = 0xC,

		/// <summary>
		/// Mirror bits sit above the rotation bits and can combine with any rotation.
		/// </summary>
		kCncSlotMirrorX = 0x10,
		kCncSlotMirrorY = 0x20,
	}

	/// <summary>
	/// Cnc device drive specific options.
	/// </summary>
	[Flags]
	public enum CncDriveOptions
	{
		/// <summary>
		/// Plain drive, no option set.
		/// </summary>
		kCncDriveNormal = 0x0,

		/// <summary>
		/// Z-axis drive skiping.
		/// </summary>
		kCncIgnoreZ = 0x1,
	}

	/// <summary>
	/// These methods carry delegates as raw function pointers, so callers must keep each delegate
	/// alive until it is detached.
	/// </summary>
	[ComImport]
	[Guid("282c8548-76d1-4e32-8b5b-62c38e977d60")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface ICncInteropEvents
	{
		[PreserveSig]
		void attachOperationProgress([In, MarshalAs(UnmanagedType.FunctionPtr)]CncProgressEventDelegate d);
		[PreserveSig]
		void detachOperationProgress([In, MarshalAs(UnmanagedType.FunctionPtr)]CncProgressEventDelegate d);

		[PreserveSig]
		void attachOperationStarted([In, MarshalAs(UnmanagedType.FunctionPtr)] CncOperationEventDelegate d);
		[PreserveSig]
		void detachOperationStarted([In, MarshalAs(UnmanagedType.FunctionPtr)] CncOperationEventDelegate d);

		[PreserveSig]
		void attachOperationComplete([In, MarshalAs(UnmanagedType.FunctionPtr)] CncOperationEventDelegate d);
		[PreserveSig]
		void detachOperationComplete([In, MarshalAs(UnmanagedType.FunctionPtr)] CncOperationEventDelegate d);
	}

	/// <summary>
	/// CNC device interface declaration.
	/// </summary>
	[ComImport]
	[Guid("136b91af-bfc2-4b11-8b92-5518ecac3c27")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ICncDevice
	{
		/// <summary>
		/// Load toolpath to a slot.
		/// </summary>
		void loadSlotData([In]uint slot, [In, MarshalAs(UnmanagedType.Interface)]I3DFormatReader reader);

		/// <summary>
		/// Unload previously loaded toolpath from a slot.
		/// </summary>
		void unloadSlotData([In]uint slot);


		/// <summary>
		/// Special machine's referecnce drive. Async operation.
		/// </summary>
		void driveReference();

		/// <summary>
		/// Drive to park position. Async operation.
		/// </summary>
		void driveParkPosition();

		/// <summary>
		/// Drive to any slot XY-zero position. Async operation.
		/// </summary>
		void driveSlotZeroPosition([In]uint slot, [In]float mmSecuritidistance, [In, MarshalAs(UnmanagedType.U4)]CncDriveOptions options);


		/// <summary>
		/// Starts toolpath milling. Asyn operation.
		/// </summary>
		/// <remarks>
		/// Results watch by events: CncOperationProgress, CncOperationStarted and CncOperationComplete.
		/// </remarks>
		void startMill();


		/// <summary>
		/// Undercover API for ISO..toolpath generator library.
		/// </summary>
		[return: MarshalAs(UnmanagedType.IUnknown)]
		Object getLicenseInformation();
	};

}
