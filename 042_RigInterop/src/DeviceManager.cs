using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Rig.Interop.Com;

namespace Rig.Interop
{
	/// <summary>
	/// Device manager. Singleton object.
	/// </summary>
	public class DeviceManager : InteropObject
	{
		/// <summary>
		/// Event of device list changed.
		/// </summary>
		public event EventHandler DeviceListChanged;
		/// <summary>
		/// This is static so listeners can follow the singleton being created and disposed without
		/// holding an instance.
		/// </summary>
		internal static event EventHandler<ManagerStateEventArgs> ManagerStateChanged;


		//---------------------------------------------------------------------------
		private DeviceManager(IDeviceManager manager)
		{
			m_manager = manager;

			var interopEvents = manager as IDeviceManagerInteropEvents;
			if (interopEvents != null)
			{
				// The delegate is stored in a field so the GC cannot collect it while native code
				// holds the function pointer, and so the same instance can be detached later.
				m_listChangedDelegate = new DeviceManagerDelegate(InternalDeviceListChanged);
				interopEvents.attachDeviceListChanged(m_listChangedDelegate);
			}
		}

		/// <summary>
		/// Enable discovering all device interface periodically with specified interval.
		/// </summary>
		/// <remarks>
		/// Device recognition is not guaranteed.
		/// The manager doesn't block the interface changes.
		/// </remarks>
		public void EnableAutoDiscovery(uint interval)
		{
			m_manager.enableAutoDiscovery(interval);
		}

		/// <summary>
		/// Disable discovering all device interface.
		/// </summary>
		public void DisableAutoDiscovery()
		{
			m_manager.disableAutoDiscovery();
		}

		/// <summary>
		/// Discover all device interfaces.
		/// 
		/// This action can change of device interface list and
		/// asynchonious swith of device manager state to BUSY.
		/// </summary>
		public void DiscoverDevices()
		{
			m_manager.discoverDevices();
		}

		/// <summary>
		/// Enumerate all recognized devices.
		/// </summary>
		/// <remarks>
		/// User can iterate devices until device manager state is READY.
		/// The enumeration blocks the interface changes and state switching.
		/// The enumarion result is not indefinitely.
		/// </remarks>
		public IEnumerable<Device> Devices
		{
			get
			{
				// The iterator is copied into an array right away, so the enumeration is complete
				// before the caller's loop starts. The property returns null, not an empty
				// sequence, when the native side gives no iterator.
				IDeviceIterator iterator = m_manager.enumDevices();
				if (iterator == null)
				{
					return null;
				}

				var enumerable = iterator.ToEnumerable();
				if (enumerable == null)
				{
					return null;
				}

				return enumerable.ToArray();
			}
		}

		/// <summary>
		/// Gets device by full device uri.
		/// UIR name is unique in OS.
		/// </summary>
		public Device this[string deviceUri]
		{
			// A new managed device object, with its own Initialize and event hookups, is built on
			// every access; unsupported types throw.
			get { return m_manager.getDevice(deviceUri).CreateDeviceInstance(); }
		}

		internal IDeviceManager ComPointer
		{
			get { return m_manager; }
		}

		/// <summary>
		/// The interop resource deallocation handler.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// A null m_manager means Dispose already ran, so a second call does nothing.
			if (m_manager == null)
			{
				return;
			}

			// Listeners hear about the shutdown while the COM pointer is still valid.
			if (ManagerStateChanged != null)
			{
				ManagerStateChanged(this, new ManagerStateEventArgs(false));
			}

			lock (s_instanceLock)
			{
				// Clearing the singleton before release makes a later CreateInstance build a new
				// manager instead of returning this disposed one.
				s_pInstance = null;
			}

			// The callback must be detached before the final COM release; otherwise native code
			// could call into a released managed delegate.
			if (m_listChangedDelegate != null)
			{
				((IDeviceManagerInteropEvents)m_manager).detachDeviceListChanged(m_listChangedDelegate);
				m_listChangedDelegate = null;
			}

			// Releases every reference the runtime holds, not just one, so the native manager can
			// be destroyed right after.
			Marshal.FinalReleaseComObject(m_manager);
			m_manager = null;

			// important! break finalier invoke loop contour
			SafeNativeMethods.DestroyDeviceManager();
		}

		//---------------------------------------------------------------------------
		private void InternalDeviceListChanged(IDeviceManager manager)
		{
			if (DeviceListChanged != null)
			{
				DeviceListChanged(this, EventArgs.Empty);
			}
		}

		//===========================================================================
		#region Static Members
		/// <summary>
		/// Gets currrent device manager instance.
		/// </summary>
		public static DeviceManager Current
		{
			get
			{
				lock (s_instanceLock)
				{
					return s_pInstance;
				}
			}
		}

		/// <summary>
		/// Creates device manager instance.
		/// Returns the existing instance if a device manager has already initialized.
		/// </summary>
		public static DeviceManager CreateInstance(PluginManager pluginManager)
		{
			lock (s_instanceLock)
			{
				// Repeated calls return the first instance and ignore the new pluginManager.
				if (s_pInstance != null)
				{
					return s_pInstance;
				}

				IDeviceManager comManager;
				// The native return code is not checked; on failure comManager may be null and no
				// instance is stored.
				SafeNativeMethods.CreateDeviceManager(pluginManager.ExtensionInterface, out comManager);
				if (comManager == null)
				{
					throw new InvalidOperationException("Device manager could not be created.");
				}

				s_pInstance = new DeviceManager(comManager); 

				if (ManagerStateChanged != null) 
				{ 
					// This is raised inside the lock, so a handler that blocks here also blocks
					// Current and Dispose on other threads.
					ManagerStateChanged(s_pInstance, new ManagerStateEventArgs(true)); 
				}

				return s_pInstance;
			}
		}
		#endregion

		#region Private Members
		private static DeviceManager s_pInstance = null;
		private static readonly object s_instanceLock = new object();

		private IDeviceManager m_manager; //<com pointer
		private DeviceManagerDelegate m_listChangedDelegate;

		#endregion
	}
}
