using System;
using System.IO;
using System.Runtime.InteropServices;
using Rig.Interop.Com;

namespace Rig.Interop
{
	/// <summary>
	/// Device extensions.
	/// </summary>
	public static class DeviceExtensions
	{
		/// <summary>
		/// Check for support for configuration dump.
		/// For example, printer has not dump ability.
		/// </summary>
		public static bool SupportsConfigurationDump(this Device device)
		{
			if (device == null)
			{
				return false;
			}

			// A device counts as dump-capable only when its COM object also implements
			// IDeviceDump; a null device reports false instead of throwing.
			return device.ComPointer is IDeviceDump;
		}

		/// <summary>
		/// Read device configuration from stream.
		/// Throws not-supported exception if not supported. 
		/// </summary>
		public static void ReadConfigurationDump(this Device device, Stream dump)
		{
			if (dump == null)
			{
				throw new ArgumentNullException();
			}

			// The stream is wrapped so the native side can read from it as a COM stream; the
			// device is checked inside GetDumpInterface, after the stream.
			GetDumpInterface(device).readDump(new StreamAdaptor(dump));
		}

		/// <summary>
		/// Write device configuration to stream.
		/// Throws not-supported exception if not supported. 
		/// </summary>
		public static void WriteConfigurationDump(this Device device, Stream dump)
		{
			if (dump == null)
			{
				throw new ArgumentNullException();
			}

			GetDumpInterface(device).writeDump(new StreamAdaptor(dump));
		}

		/// <summary>
		/// Give file filter description.
		/// Throws not-supported exception if not supported. 
		/// </summary>
		public static string GetDumpFileFilterName(this Device device)
		{
			var dump = GetDumpInterface(device);

			var nameUnicode = dump.getFileFilterName();
			// A null pointer from the native side gives an empty string rather than null.
			if (nameUnicode == IntPtr.Zero)
			{
				return string.Empty;
			}

			return Marshal.PtrToStringUni(nameUnicode);
		}

		/// <summary>
		/// Give dump file extension.
		/// Throws not-supported exception if not supported. 
		/// </summary>
		public static string GetDumpFileExtension(this Device device)
		{
			var dump = GetDumpInterface(device);

			var nameUnicode = dump.getFileExtension();
			if (nameUnicode == IntPtr.Zero)
			{
				return string.Empty;
			}

			return Marshal.PtrToStringUni(nameUnicode);
		}

		/// <summary>
		/// Check for support for device configuration.
		/// </summary>
		public static bool SupportsConfiguration(this Device device)
		{
			if (device == null)
			{
				return false;
			}

			// As with dumps, configuration support is decided by a cast on the COM object, so the
			// answer can change only with the device object.
			return device.ComPointer is IDeviceConfig;
		}

		/// <summary>
		/// Read device configuration.
		/// Throws not-supported exception if not supported. 
		/// </summary>
		public static void ReadConfiguration(this Device device)
		{
			GetConfigInterface(device).readDeviceConfig();
		}

		/// <summary>
		/// Write device configuration.
		/// Throws not-supported exception if not supported. 
		/// </summary>
		public static void WriteConfiguration(this Device device)
		{
			GetConfigInterface(device).writeDeviceConfig();
		}

		#region GetInterface Methods

		/// <summary>
		/// Gets the dump interface.
		/// </summary>
		private static IDeviceDump GetDumpInterface(Device device)
		{
			// Null gives ArgumentNullException and a missing interface gives
			// NotSupportedException, which lets callers tell the two cases apart.
			if (device == null)
			{
				throw new ArgumentNullException();
			}

			var dump = device.ComPointer as IDeviceDump;
			if (dump == null)
			{
				throw new NotSupportedException();
			}

			return dump;
		}

		/// <summary>
		/// Gets the configuration interface.
		/// </summary>
		private static IDeviceConfig GetConfigInterface(Device device)
		{
			if (device == null)
			{
				throw new ArgumentNullException();
			}

			var config = device.ComPointer as IDeviceConfig;
			if (config == null)
			{
				throw new NotSupportedException();
			}

			return config;
		}
		#endregion

	}
}
