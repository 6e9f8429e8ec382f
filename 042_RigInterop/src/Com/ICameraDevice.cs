using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Interop;


namespace Rig.Interop.Com
{
	/// <summary>
	/// Camera device interface definition.
	/// </summary>
	[ComImport]
	[Guid("201fc388-d94d-43f2-8dae-317339e32e37")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface ICameraDevice
	{
		/// <summary>
		/// Check for any iage is available for extracting.
		/// </summary>
		[PreserveSig]
		[return: MarshalAs(UnmanagedType.I1)]
		Boolean hasData();

		/// <summary>
		/// Starts image capturing.
		/// </summary>
		void startImageCapture();

		/// <summary>
		/// Starts preview capturing.
		/// </summary>
		void startPreviewCapture();

		/// <summary>
		/// Retrieves current image format identifying string.
		/// </summary>
		[PreserveSig]
		IntPtr getImageFormat();

		/// <summary>
		/// Retrieves current image MIME-type description.
		/// </summary>
		[PreserveSig]
		IntPtr getMimeType();

		/// <summary>
		/// Write raw image data to stream.
		/// </summary>
		void readData([In, MarshalAs(UnmanagedType.Interface)] IStream pStream);
	}


	/// <summary>
	/// Camera interop events definition.
	/// </summary>
	[ComImport]
	[Guid("b8e7b5fb-b4fe-4e40-a77a-8b50e8ff136c")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface ICameraInteropEvents
	{
		/// <summary>
		/// PreserveSig on void methods means the native methods return nothing, so failures are not
		/// turned into exceptions.
		/// </summary>
		[PreserveSig]
		void attachImageCaptureFinished([In, MarshalAs(UnmanagedType.FunctionPtr)] CameraEventDelegate d);

		[PreserveSig]
		void detachImageCaptureFinished([In, MarshalAs(UnmanagedType.FunctionPtr)] CameraEventDelegate d);

		[PreserveSig]
		void attachPreviewFrameReady([In, MarshalAs(UnmanagedType.FunctionPtr)] CameraFrameEventDelegate d);

		[PreserveSig]
		void detachPreviewFrameReady([In, MarshalAs(UnmanagedType.FunctionPtr)] CameraFrameEventDelegate d);
	}


}
