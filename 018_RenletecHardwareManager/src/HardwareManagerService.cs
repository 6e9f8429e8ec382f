/*
 * Keeps named pools of device view models in step with the device list of DeviceManager.Current.
 * Scopes get their own pools, and Pool exposes each one as a read-only wrapper over an internal
 * collection. Device list changes are marshalled to the SynchronizationContext captured at
 * construction, then reconciled under m_syncRoot. Disabled devices are dropped, and a view model
 * is created for each device a scope does not yet hold. Shutdown unsubscribes from the device
 * manager and disposes every view model.
 */
using Renletec.Common.Prism.Modularity;
using Rig.Interop;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

namespace Renletec.HardwareManager
{
	public class HardwareManagerService : Services.IHardwareManager
    {
		private readonly object					m_syncRoot = new object();
		private readonly Dictionary<string, ObservableCollection<IDeviceViewModel>>	m_poolScopes =	new Dictionary<string, ObservableCollection<IDeviceViewModel>>();
		private SynchronizationContext			m_syncContext;

		public Dictionary<string,ReadOnlyObservableCollection<IDeviceViewModel>>	Pool { get; }	= new Dictionary<string, ReadOnlyObservableCollection<IDeviceViewModel>>();

		public HardwareManagerService()
		{
			// This captures the constructing thread's context; when it is null, pool updates run
			// inline on whichever thread raised the event.
			m_syncContext	=	SynchronizationContext.Current;
		}


		internal Prism.Ioc.IContainerProvider	Container { get; set; }

		public bool RegisterScope(string scopeName)
		{
			// An empty name also throws ArgumentNullException; a duplicate name returns false and
			// leaves the existing pool untouched.
			if (string.IsNullOrEmpty(scopeName))
				throw new ArgumentNullException(nameof(scopeName));

			lock (m_syncRoot)
			{
				//	Check for already registerd
				if (Pool.ContainsKey(scopeName))
					return false;

				//	Create internal pool
				ObservableCollection<IDeviceViewModel>	poolSource		= new ObservableCollection<IDeviceViewModel>();
				m_poolScopes[scopeName]	= poolSource;

				//	Create public pool
				Pool[scopeName]			= new ReadOnlyObservableCollection<IDeviceViewModel>(poolSource);
			}
			return true;
		}


		internal void Initialize()
		{
			if (DeviceManager.Current != null)
				ConnectDeviceManager();
		}
		internal void Shutdown()
		{
			DisconnectDeviceManager(false);
		}
		private void DeviceManager_DeviceListChanged(object sender, EventArgs e)
		{
			if (m_syncContext != null)
				m_syncContext.Post((_) => SynchronizeDevicePool(), null);
			else
				SynchronizeDevicePool();
		}


		private void ConnectDeviceManager()
		{
			DeviceManager.Current.DeviceListChanged += DeviceManager_DeviceListChanged;
			// This forces an initial synchronization so devices already attached are loaded
			// without waiting for a change event.
			DeviceManager_DeviceListChanged(this, EventArgs.Empty);
		}
		private void DisconnectDeviceManager(bool useAsync)
		{
			if (DeviceManager.Current != null)
				DeviceManager.Current.DeviceListChanged -= DeviceManager_DeviceListChanged;
			// Shutdown passes false, so view models are disposed synchronously before the call
			// returns.
			if (m_syncContext != null && useAsync)
				m_syncContext.Post((_) => DisconnectAllDevices(), null);
			else
				DisconnectAllDevices();
		}

		private void SynchronizeDevicePool()
		{
			lock (m_syncRoot)
			{
				if (DeviceManager.Current == null)
				{
					DisconnectAllDevices();
					return;
				}
				if (m_poolScopes.Count == 0)
				{
					//	If no any registered scopes
					return;
				}
				Device[] devices	= GetDevices();
				// When no enabled devices remain, every scope is emptied and all its view models
				// are disposed.
				if (devices.Length == 0)
				{
					DisconnectAllDevices();
					return;
				}
				foreach (ObservableCollection<IDeviceViewModel> poolScope in m_poolScopes.Values)
				{
					//	Remove disabled items from devices pool
					foreach (IDeviceViewModel item in poolScope.Where(d => d.HardwareDevice.State == Rig.Interop.Com.DeviceState.Disabled).ToArray())
					{
						poolScope.Remove(item);
						(item as IDisposable)?.Dispose();
					}
				}
				//	Load all view model types
				var viewModelsFactories	= Container.ResolveAllInstances<IDeviceViewModelFactory>();
				//	Search in attached devices if exist new devices
				foreach (Device device in devices)
				{
					bool		notFound	= true;
					//	Search contained in opened pools 
					foreach (var pair in m_poolScopes)
					{
						// For each scope lacking this device, the first factory returning a
						// non-null view model for that scope name wins; the remaining factories
						// are skipped.
						if (!pair.Value.Any(item => item.HardwareDevice.Equals(device)))
						{
							foreach (IDeviceViewModelFactory factory in viewModelsFactories)
							{
								IDeviceViewModel viewModel = factory.CreateViewModel(device, pair.Key);
								if (viewModel != null)
								{
									pair.Value.Add(viewModel);
									notFound = false;
									break;
								}
							}
						}
					}
					// notFound only becomes false when a view model was created in this pass, so a
					// device every scope already holds, or one no factory accepts, is disposed
					// here.
					if (notFound)
						device.Dispose();
				}
			}
		}
		private void DisconnectAllDevices()
		{
			lock (m_syncRoot)
			{
				//	Dispose ViewModels
				foreach (ObservableCollection<IDeviceViewModel> poolScope in m_poolScopes.Values)
				{
					foreach (IDeviceViewModel vm in poolScope)
						(vm as IDisposable)?.Dispose();
					poolScope.Clear();
				}
			}
		}
		private static Device[] GetDevices()
		{
			return DeviceManager.Current.Devices
				.Where(dev => dev.State != Rig.Interop.Com.DeviceState.Disabled)
				.ToArray();
		}
	}
}
