using System;
using Rig.Interop.Com;

namespace Rig.Interop
{
	/// <summary>
	/// Device instance. Represent undercover com-object.
	/// </summary>
	public class DigiDevice : Device
	{
		/// <summary>
		/// Measurement started notification.
		/// </summary>
		public event EventHandler<DigitizerOperationEventArgs> MeasurementStarted;

		/// <summary>
		/// Measurement finished notification.
		/// </summary>
		public event EventHandler<DigitizerOperationEventArgs> MeasurementFinished;

		/// <summary>
		/// Ctor.
		/// </summary>
		public DigiDevice(IDevice device) :
			base(device)
		{
		}

		/// <summary>
		/// Check does digid have any measurements and to extract measurements to stream.
		/// </summary>
		public bool HasData
		{
			// DigiInterface is null before Initialize and after Dispose, and reading it then
			// throws.
			get { return this.DigiInterface.hasData(); }
		}

		/// <summary>
		/// Give digitized measurement format description.
		/// </summary>
		public string DataFormat
		{
			// The native string pointer is not checked for zero here, unlike the dump helpers.
			get { return System.Runtime.InteropServices.Marshal.PtrToStringUni(DigiInterface.getDataFormat()); }
		}

		//---------------------------------------------------------------------------
		#region Undercover com-interface
		/// <summary>
		/// Com-level device interface. Instanceof com-object.
		/// </summary>
		protected internal IDigiDevice DigiInterface
		{
			get;
			private set;
		}
		#endregion

		/// <summary>
		/// Starts the new measurement round. Asynchronous.
		/// </summary>
		/// <remarks>Waits <see cref="MeasurementFinished"/> event notification itself.</remarks>
		public void StartMeasurement()
		{
			this.DigiInterface.startMeasurement();
		}

		/// <summary>
		/// Places measurement data to output stream.
		/// </summary>
		/// <param name="stream">Destination stream.</param>
		public void ReadData(System.IO.Stream stream)
		{
			this.DigiInterface.readData(new StreamAdaptor(stream));
		}

		//---------------------------------------------------------------------------
		#region Device Members
		/// <summary>
		/// Digitizer specific properties binding and events attaching.
		/// </summary>
		/// <remarks>
		/// The method is called immediatly after device instanciating.
		/// </remarks>
		protected internal override void Initialize()
		{
			base.Initialize();

			// The cast throws InvalidCastException if a non-digitizer COM object got past the
			// factory type check.
			DigiInterface = (IDigiDevice)ComPointer;

			var interopEvents = ComPointer as IDigiInteropEvents;
			if (interopEvents != null)
			{
				// Both delegates are kept in fields so they stay alive while native code holds
				// their pointers.
				m_measurementStartedDelegate = new DigiOperationDelegate(InternalMeasurementStarted);
				m_measurementFinishedDelegate = new DigiOperationDelegate(InternalMeasurementFinished);

				interopEvents.attachMeasurementStarted(m_measurementStartedDelegate);
				interopEvents.attachMeasurementFinished(m_measurementFinishedDelegate);
			}
		}

		/// <summary>
		/// Device specific resources realasing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only the started delegate is tested, because both are created and attached together.
			if (m_measurementStartedDelegate != null)
			{
				var interopEvents = (IDigiInteropEvents)DigiInterface;
				interopEvents.detachMeasurementStarted(m_measurementStartedDelegate);
				interopEvents.detachMeasurementFinished(m_measurementFinishedDelegate);

				m_measurementStartedDelegate = null;
				m_measurementFinishedDelegate = null;
			}

			// Cleared before base.Dispose so the typed interface is not used after the base
			// releases the COM object.
			DigiInterface = null;

			base.Dispose(disposing);
		}
		#endregion

		#region Event Handlers
		private void InternalMeasurementStarted(IDigiDevice device, bool status)
		{
			if (MeasurementStarted != null)
			{
				// The native status flag is passed through unchanged.
				MeasurementStarted(this, new DigitizerOperationEventArgs(status));
			}
		}

		private void InternalMeasurementFinished(IDigiDevice device, bool status)
		{
			if (MeasurementFinished != null)
			{
				MeasurementFinished(this, new DigitizerOperationEventArgs(status));
			}
		}
		#endregion 

		#region Private Members
		private DigiOperationDelegate m_measurementStartedDelegate;
		private DigiOperationDelegate m_measurementFinishedDelegate;
		#endregion
	}

	/// <summary>
	/// Digitizer supported events arguments
	/// </summary>
	public class DigitizerOperationEventArgs : EventArgs
	{
		/// <summary>
		/// Ctor.
		/// </summary>
		public DigitizerOperationEventArgs(bool status)
		{
			this.Status = status;
		}

		/// <summary>
		/// Measurement complete status.
		/// </summary>
		public bool Status
		{
			get; private set;
		}
	}
}
