using System;
using System.Windows.Media.Imaging;
using Rig.Interop.Com;
using Rotation = Rig.Interop.Com.Rotation;

namespace Rig.Interop
{
	/// <summary>
	/// Scaner device instance.
	/// </summary>
	public class ScanerDevice : Device
	{
		/// <summary>
		/// Image capturing has done notification.
		/// </summary>
		public event EventHandler<EventArgs> ImageCaptureFinished;

		/// <summary>
		/// Ctor.
		/// </summary>
		public ScanerDevice(IDevice device) :
			base(device)
		{
			// event deleget
			m_imageCaptureFinished = new ScanerEventDelegate(InternalImageCaptured);

			//properties
			this.Mirror = new Property<MirrorMode>("scaner/mirror");
			// The property keys are path-like strings that are bound to the device in
			// RegisterProperties.
			this.Rotation = new Property<Rotation>("scaner/rotation");
			this.Resolution = new Property<ScanResolution>("scaner/resolution");
			this.LRSplit = new Property<float>("scaner/lrsplit");
		}

		/// <summary>
		/// Check for any image is available for exctracing.
		/// </summary>
		public bool HasData
		{
			get { return this.ScannerInterface.hasData(); }
		}

		/// <summary>
		/// Current image format identifing string.
		/// </summary>
		public string ImageFormat
		{
			get { return System.Runtime.InteropServices.Marshal.PtrToStringUni(ScannerInterface.getImageFormat()); }
		}

		/// <summary>
		/// Current image MIME-type description.
		/// </summary>
		public string MimeType
		{
			get { return System.Runtime.InteropServices.Marshal.PtrToStringUni(ScannerInterface.getMimeType()); }
		}

		//-----------------------------------------------------------
		/// <summary>
		/// Mirror setting.
		/// </summary>
		public Property<MirrorMode> Mirror
		{
			get; private set;
		}

		/// <summary>
		/// Image rotation setting.
		/// </summary>
		public Property<Rotation> Rotation
		{
			get; private set;
		}

		/// <summary>
		/// Image capturing resolution setting.
		/// </summary>
		public Property<ScanResolution> Resolution
		{
			get; private set;
		}

		/// <summary>
		/// Left/Right split setting.
		/// </summary>
		public Property<float> LRSplit
		{
			get; private set;
		}

		//---------------------------------------------------------------------------
		/// <summary>
		/// Undercover com-level device interface.
		/// </summary>
		internal IScanerDevice ScannerInterface
		{
			get; private set;
		}

		//---------------------------------------------------------------------------
		/// <summary>
		/// Starts capurenting.
		/// </summary>
		public void StartImageCapture()
		{
			// ScannerInterface is null before Initialize and after Dispose, so this gives a
			// COM-style error instead of a NullReferenceException.
			if (ScannerInterface == null)
			{
				throw new System.Runtime.InteropServices.InvalidComObjectException();
			}

			ScannerInterface.startImageCapture();
		}

		/// <summary>
		/// Write raw image data to stream. Undercover call.
		/// </summary>
		public void ReadData(System.IO.Stream stream, ScanSide side)
		{
			if (ScannerInterface == null)
			{
				throw new System.Runtime.InteropServices.InvalidComObjectException();
			}
			
			ScannerInterface.readData(new StreamAdaptor(stream), side);
		}

		/// <summary>
		/// Retrieve scaner captured pixels information.
		/// </summary>
		/// <returns>DirectX source object.</returns>
		public BitmapSource UpdatePreviewFrame()
		{
			if (ScannerInterface == null)
			{
				throw new System.Runtime.InteropServices.InvalidComObjectException();
			}

			var frame = new FrameData();
			// The native side fills width, height, stride, dpi and the data pointer; the default
			// struct starts with every field at zero.
			ScannerInterface.updatePreviewFrame(ref frame);

			// data transfer
			var bitmap = new WriteableBitmap((int)frame.width, (int)frame.height,
				frame.dpiX, frame.dpiY, System.Windows.Media.PixelFormats.Bgra32, null);

			// The buffer size is stride times height; for example, 640x480 at stride 2560 gives
			// 1,228,800 bytes. The native buffer is copied, not kept.
			bitmap.WritePixels(new System.Windows.Int32Rect(0, 0, (int)frame.width, (int)frame.height),
				frame.data, (int)(frame.stride * frame.height), (int)frame.stride);

			return bitmap;
		}

		//---------------------------------------------------------------------------
		#region Device Members
		/// <summary>
		/// Scaner specific properties binding and events attaching.
		/// </summary>
		/// <remarks>
		/// The method is called immediatly after device instanciating.
		/// </remarks>
		protected internal override void Initialize()
		{
			base.Initialize();

			// Unlike the digitizer, the delegate is created in the constructor, so it exists even
			// when the events interface is absent.
			ScannerInterface = (IScanerDevice)ComPointer;

			var interopEvents = ComPointer as IScanerInteropEvents;
			if (interopEvents != null)
			{
				interopEvents.attachImageCaptureFinished(m_imageCaptureFinished);
			}
		}

		/// <summary>
		/// Device specific resources realasing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Detach runs before base.Dispose, while ComPointer still refers to the live object.
			var interopEvents = ComPointer as IScanerInteropEvents;
			if (interopEvents != null)
			{
				interopEvents.detachImageCaptureFinished(m_imageCaptureFinished);
			}

			ScannerInterface = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Binds scaner specific properties.
		/// </summary>
		protected override void RegisterProperties()
		{
			base.RegisterProperties();

			// The base registers its properties first, then the scanner-specific ones.
			Properties.BindProperty(Mirror);
			Properties.BindProperty(Rotation);
			Properties.BindProperty(Resolution);
			Properties.BindProperty(LRSplit);
		}
		#endregion

		#region Event handlers
		//...........................................................................
		private void InternalImageCaptured(IScanerDevice device)
		{
			if (ImageCaptureFinished != null)
			{
				ImageCaptureFinished(this, EventArgs.Empty);
			}
		}
		#endregion

		#region Private Members
		private readonly ScanerEventDelegate m_imageCaptureFinished;
		#endregion
	}
}
