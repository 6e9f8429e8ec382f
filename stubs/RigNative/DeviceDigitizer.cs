// Stand-in for a digitizer of the native device manager (see DeviceHost.cs): an entry of Rig.Native.Devices.xml,
// <digitizer uri="…" format="…" data="…" />. A measurement is taken at once; its data is that of the data file.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Xml.Linq;

namespace Rig.Native
{
    [ComVisible(true), Guid("92e64fb4-c645-469b-8315-ef9e83ad5fe6"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDevice
    {
        [PreserveSig] int getType();
        [PreserveSig] int getState();
        [PreserveSig] IntPtr getUri();
    }

    [ComVisible(true), Guid("fb331851-898b-4b35-bd1d-1aa34dca2fda"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDeviceInteropEvents
    {
        [PreserveSig] void attachDeviceStateChanged(IntPtr callback);
        [PreserveSig] void detachDeviceStateChanged(IntPtr callback);
    }

    [ComVisible(true), Guid("496d095c-4ab9-42a2-b3de-93032f13aa91"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDigiDevice
    {
        [PreserveSig] [return: MarshalAs(UnmanagedType.I1)] bool hasData();
        void startMeasurement();
        [PreserveSig] IntPtr getDataFormat();
        void readData(IStream stream);
    }

    [ComVisible(true), Guid("4f3d7c4a-f813-4a56-b2f7-98104f310c57"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDigiInteropEvents
    {
        [PreserveSig] void attachMeasurementStarted(IntPtr callback);
        [PreserveSig] void detachMeasurementStarted(IntPtr callback);
        [PreserveSig] void attachMeasurementFinished(IntPtr callback);
        [PreserveSig] void detachMeasurementFinished(IntPtr callback);
    }

    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class Digitizer : IDevice, IDeviceInteropEvents, IDigiDevice, IDigiInteropEvents
    {
        const int kDeviceDigi = 1, kDeviceReady = 1, kDeviceBusy = 2;

        readonly IntPtr m_uri, m_format;
        readonly string m_data;
        int m_state = kDeviceReady;
        bool m_hasData;
        IntPtr m_stateChanged, m_started, m_finished;

        internal Digitizer(XElement entry)
        {
            m_uri = Marshal.StringToHGlobalUni((string)entry.Attribute("uri"));
            m_format = Marshal.StringToHGlobalUni((string)entry.Attribute("format"));
            m_data = Path.Combine(DeviceHost.Folder, (string)entry.Attribute("data"));
        }

        ~Digitizer()
        {
            Marshal.FreeHGlobal(m_uri);
            Marshal.FreeHGlobal(m_format);
        }

        public int getType() { return kDeviceDigi; }
        public int getState() { return m_state; }
        public IntPtr getUri() { return m_uri; }
        public bool hasData() { return m_hasData; }
        public IntPtr getDataFormat() { return m_format; }

        public void startMeasurement()
        {
            SetState(kDeviceBusy);
            DeviceHost.Raise(m_started, this, 1);
            m_hasData = File.Exists(m_data);
            SetState(kDeviceReady);
            DeviceHost.Raise(m_finished, this, m_hasData ? 1 : 0);
        }

        public void readData(IStream stream)
        {
            var data = File.ReadAllBytes(m_data);
            stream.Write(data, data.Length, IntPtr.Zero);
        }

        void SetState(int state)
        {
            m_state = state;
            DeviceHost.Raise(m_stateChanged, this, state);
        }

        public void attachDeviceStateChanged(IntPtr callback) { m_stateChanged = callback; }
        public void detachDeviceStateChanged(IntPtr callback) { m_stateChanged = IntPtr.Zero; }
        public void attachMeasurementStarted(IntPtr callback) { m_started = callback; }
        public void detachMeasurementStarted(IntPtr callback) { m_started = IntPtr.Zero; }
        public void attachMeasurementFinished(IntPtr callback) { m_finished = callback; }
        public void detachMeasurementFinished(IntPtr callback) { m_finished = IntPtr.Zero; }
    }
}
