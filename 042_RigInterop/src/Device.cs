/*
 * Wraps a native COM device as a .NET object. The constructor stores the COM pointer, builds a
 * property manager from it and creates the vendor, model, serial number and version properties;
 * Initialize later attaches a native state callback and binds those properties. Native state
 * callbacks are forwarded as StateChanged and PropertyChanged events. When the device manager
 * reports it is unavailable, the device disposes itself and releases its COM object. Two devices
 * are equal when their type and URI match, ignoring case.
 */
using System;
using System.Runtime.InteropServices;

namespace Rig.Interop
{
	using System.ComponentModel;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// Device Object Base class. 
	/// </summary>
	public abstract class Device: InteropObject, INotifyPropertyChanged, IEquatable<Device>
	{
		/// <summary>
		/// Held so the same delegate instance can be passed to detach in Dispose and stays
		/// referenced while native code holds it.
		/// </summary>
		Com.DeviceStateDelegate m_stateDelegate;

		protected static readonly System.ComponentModel.PropertyChangedEventArgs kDisplayNameArgs = new System.ComponentModel.PropertyChangedEventArgs(nameof(DisplayName));

		/// <summary>
		/// New State notification
		/// </summary>
		public event EventHandler<DeviceStateEventArgs> StateChanged;

        /// <summary>
        /// Property changed notification
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private protected Device(Com.IDevice device)
		{
			ComPointer = device;
			Properties = new PropertyManager(device as Com.IPropertyManager);

			// Common Properties.
			Vendor = new Property<string>("device/vendor");
			Model = new Property<string>("device/model");
			SerialNumber = new Property<string>("device/serial_number");
			Version = new Property<string>("device/version");

			// Static subscription, removed again in Dispose(bool).
			DeviceManager.ManagerStateChanged += ManagerStateChanged;
		}


		public PropertyManager Properties { get; private set; }


		public Com.DeviceType DeviceType => ComPointer.getType();

		public Com.DeviceState State => ComPointer.getState();

		public uint LastError => ComPointer.getLastError();

		/// <summary>
		/// The device URI.
		/// </summary>
		public string DeviceUri => Marshal.PtrToStringUni(ComPointer.getUri());

		/// <summary>
		/// Gets the connection URI.
		/// </summary>
		public string PortUri => Marshal.PtrToStringUni(ComPointer.getPortUri());

		/// <summary>
		/// The display name.
		/// </summary>
		public string DisplayName => ToString();


		/// <summary>
		/// The Vendor
		/// </summary>
		public Property<string> Vendor { get; protected set; }

		/// <summary>
		/// The Model
		/// </summary>
		public Property<string> Model { get; protected set; }

		/// <summary>
		/// The Serial Number
		/// </summary>
		public Property<string> SerialNumber { get; protected set; }

		/// <summary>
		/// The Firmware Version
		/// </summary>
		public Property<string> Version { get; protected set; }


		protected internal Com.IDevice ComPointer { get; private set; }


		/// <summary>
		/// Override to stop any device-specific work; the base version only forwards to the COM
		/// object.
		/// </summary>
		public virtual void StopRunningOperation()
		{
			ComPointer.stopRunningOperation();
		}

		public void ExecuteAction(Action<Com.IDevice> action)
		{
			action(ComPointer);
		}

		/// <summary>
		/// Runs from Initialize only when the property manager is valid; overrides should call this
		/// base version so the common properties stay bound.
		/// </summary>
		protected virtual void RegisterProperties()
		{
			Properties.BindProperty<Property<string>>(Vendor);
			Properties.BindProperty<Property<string>>(Model);
			Properties.BindProperty<Property<string>>(SerialNumber);
			Properties.BindProperty<Property<string>>(Version);
		}


		protected internal virtual void Initialize()
		{
			// The state callback is attached only if the COM object supports the events interface;
			// otherwise StateChanged is never raised.
			if (ComPointer is Com.IDeviceInteropEvents source)
			{
				m_stateDelegate = InternalStateChanged;
				source.attachDeviceStateChanged(m_stateDelegate);
			}

			if(Properties.IsValid) { RegisterProperties(); }
		}


		public override string ToString()
		{
			// An invalid model falls back to the URI; e.g. model "X200" with serial "17" gives
			// "X200 #17", and an empty or invalid serial gives "X200".
			if(!Model.IsValid) { return DeviceUri; }

			if(!String.IsNullOrEmpty(SerialNumber.IsValid ? SerialNumber.Value : String.Empty))
			{
				return $"{Model.Value} #{SerialNumber.Value}";
			}

			return Model.Value;
		}


		protected override void Dispose(bool disposing)
		{
			// A null pointer means disposal already ran, so repeat calls return at once.
			if(ComPointer == null) { return; }

			DeviceManager.ManagerStateChanged -= ManagerStateChanged;

			if(m_stateDelegate != null)
			{
				(ComPointer as Com.IDeviceInteropEvents)?.detachDeviceStateChanged(m_stateDelegate);
				m_stateDelegate = null;
			}

			if(Properties != null)
			{
				Properties.Dispose();
				Properties = null;
			}

			ComPointer = null;
		}


		void ManagerStateChanged(object sender, ManagerStateEventArgs args)
		{
			if(!args.ManagerAvalibale)
			{
				// The pointer is taken first so the COM object can still be released even if
				// disposal clears ComPointer.
				var ptr = ComPointer;
				base.Dispose();
				if(ptr != null)
				{
					Marshal.FinalReleaseComObject(ptr);
					ptr = null;
				}
			}
		}


		internal virtual void InternalStateChanged(Com.IDevice device, Com.DeviceState state)
		{
			StateChanged?.Invoke(this, new DeviceStateEventArgs(state));
            // State is read live from the COM object, so this event only tells listeners to read
            // it again.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(State)));
        }


		protected void NotifyPropertyChanged(PropertyChangedEventArgs e)
		{
			PropertyChanged?.Invoke(this, e);
		}

		public bool Equals(Device other)
		{
			if(other == null) { return false; }
			if(ReferenceEquals(this, other)) { return true; }

			// URIs compare ignoring case, so "COM3" and "com3" of the same type are equal.
			return (DeviceType == other.DeviceType) && 
				(String.Compare(DeviceUri, other.DeviceUri, StringComparison.OrdinalIgnoreCase) == 0);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as Device);
		}

		public override int GetHashCode()
		{
			// Uses the same case-insensitive comparer as Equals, so equal devices hash alike; a
			// null URI hashes as an empty string.
			return (DeviceType.GetHashCode() * 397) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(DeviceUri ?? String.Empty);
		}
	}
}
