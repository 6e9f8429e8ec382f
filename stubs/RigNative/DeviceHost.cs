// Stand-in for the native device manager (Rig.DeviceManager.dll): see Rig.Native.csproj. Its devices are the
// digitizers that Rig.Native.Devices.xml beside it names, while that file is there; the file coming, going or
// changing is a change of the device list. A digitizer's measurement is the data of the file the entry names.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Rig.Native
{
    [ComVisible(true), Guid("261979fe-6ade-4933-be1d-617d6ec47b8e"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDeviceManager
    {
        [PreserveSig] void discoverDevices();
        IntPtr enumDevices();
    }

    [ComVisible(true), Guid("0c3c22bc-7a66-4130-97ad-b5e9a910c221"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDeviceManagerInteropEvents
    {
        [PreserveSig] void attachDeviceListChanged(IntPtr callback);
        [PreserveSig] void detachDeviceListChanged(IntPtr callback);
    }

    [ComVisible(true), Guid("fcf2374f-46cf-4576-a6a6-56e5378e75fb"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDeviceIterator
    {
        [PreserveSig] void next();
        [PreserveSig] void reset();
        [PreserveSig] int getSize();
        [PreserveSig] [return: MarshalAs(UnmanagedType.I1)] bool isDone();
        IntPtr get();
    }

    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class DeviceHost : IDeviceManager, IDeviceManagerInteropEvents
    {
        internal static readonly string Folder = Path.GetDirectoryName(typeof(DeviceHost).Assembly.Location);
        static readonly string Settings = Path.Combine(Folder, "Rig.Native.Devices.xml");

        readonly object m_sync = new object();
        IntPtr m_listChanged;
        FileSystemWatcher m_watcher;

        public void discoverDevices() { throw new NotImplementedException(); }

        public IntPtr enumDevices()
        {
            var devices = File.Exists(Settings) ? XDocument.Load(Settings).Root.Elements("digitizer").Select(e => new Digitizer(e)).ToArray() : new Digitizer[0];
            return Host.Wrap(new DeviceIterator(devices));
        }

        public void attachDeviceListChanged(IntPtr callback)
        {
            m_listChanged = callback;
            m_watcher = new FileSystemWatcher(Folder, Path.GetFileName(Settings));
            m_watcher.Created += (s, e) => OnListChanged();
            m_watcher.Changed += (s, e) => OnListChanged();
            m_watcher.Deleted += (s, e) => OnListChanged();
            m_watcher.Renamed += (s, e) => OnListChanged();
            m_watcher.EnableRaisingEvents = true;
        }

        public void detachDeviceListChanged(IntPtr callback)
        {
            lock (m_sync)
            {
                m_watcher.Dispose();
                m_listChanged = IntPtr.Zero;
            }
        }

        void OnListChanged()
        {
            lock (m_sync) { Raise(m_listChanged, this); }
        }

        /// <summary>Calls a callback the program attached, handing it the native object that raises it.</summary>
        internal static void Raise(IntPtr callback, object sender, int value = 0)
        {
            if (callback == IntPtr.Zero) { return; }
            var self = Host.Wrap(sender);
            try { unsafe { ((delegate* unmanaged[Stdcall]<IntPtr, int, void>)callback)(self, value); } }
            finally { Marshal.Release(self); }
        }
    }

    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class DeviceIterator : IDeviceIterator
    {
        readonly object[] m_devices;
        int m_index;

        internal DeviceIterator(object[] devices) { m_devices = devices; }

        public void next() { m_index++; }
        public void reset() { m_index = 0; }
        public int getSize() { return m_devices.Length; }
        public bool isDone() { return m_index >= m_devices.Length; }
        public IntPtr get() { return Host.Wrap(m_devices[m_index]); }
    }
}
