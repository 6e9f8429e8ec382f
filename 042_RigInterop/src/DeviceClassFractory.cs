/*
 * Turns a native device object into a managed Device wrapper by asking factory functions in turn.
 * User-registered factories are tried before the four built-in ones, and each built-in accepts
 * only the single DeviceType that getType reports for it. The first non-null result is initialized
 * and returned. An object that no factory accepts is rejected with an exception. Both factory
 * lists are static and created in the static constructor, which also fills the built-in list.
 */
using System;
using System.Collections.Generic;
using Rig.Interop.Com;

namespace Rig.Interop
{
	/// <summary>
	/// Factory for hardware device. Instanciate .NET device represantaion by device type on interface level.
	/// </summary>
	public static class DeviceClassFractory
	{
		static DeviceClassFractory()
		{
			s_userRegistry = new List<Func<IDevice, Device>>();
			s_systemRegistry = new List<Func<IDevice, Device>>();

			// Each built-in matches a distinct DeviceType, so at most one of them returns a
			// device.
			s_systemRegistry.Add(CreateDigiDevice);
			s_systemRegistry.Add(CreateCncDevice);
			s_systemRegistry.Add(CreateCameraDevice);
			s_systemRegistry.Add(CreateScannerDevice);
		}

		//===========================================================================
		/// <summary>
		/// Register new factory function for user specific device type.
		/// </summary>
		public static void RegisterFactory(Func<IDevice, Device> factory)
		{
			if (factory == null)
			{
				throw new ArgumentNullException("factory");
			}

			// Factories run in registration order, and all user factories run before the
			// built-ins, so a user factory can take over a built-in type.
			s_userRegistry.Add(factory);
		}


		//===========================================================================
		internal static Device CreateDeviceInstance(this IDevice comObject)
		{
			if (comObject == null)
			{
				throw new ArgumentNullException("comObject");
			}

			// A null from every user factory falls through to the built-ins; for example, a camera
			// with no user match reaches CreateCameraDevice.
			var device = CreateDeviceInstance(comObject, s_userRegistry) ?? CreateDeviceInstance(comObject, s_systemRegistry);
			if (device == null)
			{
				// Reached when neither list matches, for example an object reporting
				// kDeviceUnknown.
				throw new ArgumentException("unsupperted device type");
			}

			return device;
		}

		#region Private Members
		//===========================================================================
		private static Device CreateDeviceInstance(IDevice comObject, IEnumerable<Func<IDevice, Device>> registry)
		{
			foreach (var creator in registry)
			{
				// A creator signals no match by returning null; an exception from a creator
				// propagates and ends the search.
				var device = creator(comObject);
				if (device != null)
				{
					// Initialize runs here, before the wrapper is returned, so callers receive an
					// initialized device.
					device.Initialize();
					return device;
				}
			}

			return null;
		}

		//===========================================================================
		private static Device CreateDigiDevice(IDevice comObject)
		{
			if (DeviceType.kDeviceDigi != comObject.getType())
			{
				return null;
			}

			return new DigiDevice(comObject);
		}

		//===========================================================================
		private static Device CreateCncDevice(IDevice comObject)
		{
			if (DeviceType.kDeviceCnc != comObject.getType())
			{
				return null;
			}

			return new CncDevice(comObject);
		}

		//===========================================================================
		private static Device CreateCameraDevice(IDevice comObject)
		{
			if (DeviceType.kDeviceCamera2D != comObject.getType())
			{
				return null;
			}

			return new CameraDevice(comObject);
		}

		//===========================================================================
		private static Device CreateScannerDevice(IDevice comObject)
		{
			if (DeviceType.kDeviceScanner != comObject.getType())
			{
				return null;
			}

			return new ScanerDevice(comObject);
		}
		#endregion

		#region Private Members
		private static readonly List<Func<IDevice, Device>> s_userRegistry; //< user registry (user is factory user)
		private static readonly List<Func<IDevice, Device>> s_systemRegistry; //< system registry (system is default system services)
		#endregion
	}
}
