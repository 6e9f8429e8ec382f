using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
	/// <summary>
	/// Device manager instance changed event.
	/// </summary>
	internal delegate void DeviceManagerDelegate([In]IDeviceManager devman);

	/// <summary>
	/// Device common state.
	/// </summary>
	public enum DeviceState
	{
		/// <summary>
		/// Device disconected.
		/// </summary>
		kDeviceDisconected = 0,

		/// <summary>
		/// Device idle.
		/// </summary>
		kDeviceReady,

		/// <summary>
		/// Device executing operation.
		/// </summary>
		kDeviceBusy,

		/// <summary>
		/// Device error.
		/// </summary>
		kDeviceError,

		Disconnected = kDeviceDisconected,
		NotAvailable = kDeviceDisconected,
		Ready = kDeviceReady,
		Busy = kDeviceBusy,
		Error = kDeviceError,

		/// <summary>
		/// States the native device never reports: no device has them.
		/// </summary>
		Disabled = -2,
		Undefined = -1,
	}

	/// <summary>
	/// Device state changed delegate.
	/// </summary>
	internal delegate void DeviceStateDelegate([In] IDevice device, [In] DeviceState state);

	/// <summary>
	/// Device type list.
	/// </summary>
	public enum DeviceType
	{
		/// <summary>
		/// Values must match the native enumeration in order; kDeviceUnknown gets no device object
		/// from the built-in factories.
		/// </summary>
		kDeviceUnknown = 0,
		kDeviceDigi,
		kDeviceCnc,
		kDeviceCamera2D,
		kDeviceScanner,
		DeviceType_Camera = kDeviceCamera2D,
		Scanner = kDeviceScanner
	};

	/// <summary>
	/// Digitizer operation delegate.
	/// Event by digitizer operation.
	/// </summary>
	internal delegate void DigiOperationDelegate([In]IDigiDevice device, [In, MarshalAs(UnmanagedType.I1)]bool status);

	/// <summary>
	/// CNC device operation type.
	/// </summary>
	public enum CncOperationType
	{
		/// <summary>
		/// Null-object.
		/// </summary>
		kCncNop = 0,

		/// <summary>
		/// Reference drvie.
		/// </summary>
		kCncReferenceDrive,

		/// <summary>
		/// Position drive.
		/// </summary>
		kCncPositionDrive,

		/// <summary>
		/// ++1 Milling toolpath.
		/// </summary>
		kCncMilling,

		/// <summary>
		/// ++1 Toolpath calculation.
		/// </summary>
		kCncToolpathCalculation,
	}

	/// <summary>
	/// CNC device operation progress delegate.
	/// </summary>
	internal delegate void CncProgressEventDelegate([In]ICncDevice device, [In]CncOperationType operation, [In]int slot, [In]float percentsDone);

	/// <summary>
	/// CNC device operation completetion delegate.
	/// </summary>
	internal delegate void CncOperationEventDelegate([In]ICncDevice device, [In]CncOperationType operation, [In]int slot, [In, MarshalAs(UnmanagedType.I1)]bool status);

	/// <summary>
	/// Camera device notification delegate.
	/// </summary>
	internal delegate void CameraEventDelegate([In]ICameraDevice device);

	/// <summary>
	/// Device frame change notification delegate.
	/// </summary>
	internal delegate void CameraFrameEventDelegate([In] ICameraDevice device, [In]ref FrameData data);
}
