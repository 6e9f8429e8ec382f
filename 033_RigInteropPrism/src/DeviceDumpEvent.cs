using System;
using Prism.Events;

namespace Rig.Interop.Prism
{
    /// <summary>
    /// Event args for passing a ui device dump event
    /// </summary>
    public class DeviceDumpEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device">the hardware device to dump</param>
        /// <param name="isReadDump">true when reading data from the device</param>
        public DeviceDumpEventArgs(Device device, bool isReadDump)
        {
            // The device is stored as given with no null check, so subscribers must handle a null
            // HardwareDevice.
            HardwareDevice = device;
            // Set only here; the private setters keep both values fixed after construction, so
            // every subscriber to one publish sees the same direction.
            IsReadDump = isReadDump;
        }

        /// <summary>
        /// Gets the hardware device
        /// </summary>
        public Device HardwareDevice { get; private set; }

        /// <summary>
        /// Gets if this dump event read data from the device, instead of sending data to it
        /// </summary>
        public bool IsReadDump { get; private set; }
    }

    /// <summary>
    /// Event published when a user interface should dump data for a device
    /// </summary>
    public class UxDeviceDumpEvent : PubSubEvent<DeviceDumpEventArgs>
    {
    }
}
