/*
 * Wraps a native CNC machine device: it binds machine configuration values to typed properties,
 * drives the machine through its COM interface, and turns native operation callbacks into .NET
 * events split by operation type. Initialize fetches the CNC and event interfaces, attaches three
 * callback delegates, subscribes to slot-count and alias changes and builds one CncSlot per
 * reported slot. Dispose undoes each of these steps before the base class releases the device.
 * Each CncSlot binds its own per-slot properties into the owning device's property set and sends
 * slot commands through the device's CNC interface. Extension classes add manual axis control,
 * toolpath strategy lookup, and tray and side naming.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Media.Media3D;

using Rig.Interop.Com;
using Rig.Interop.Core;

namespace Rig.Interop {
    public class CncDevice : Device {
        public event EventHandler<CncProgressEventArgs> MillProgress;
        public event EventHandler<CncProgressEventArgs> NCCalculationProgress;
        public event EventHandler<CncEventArgs> MillStarted;
        public event EventHandler<CncEventArgs> MillFinished;
        public event EventHandler<CncEventArgs> ReferenceStarted;
        public event EventHandler<CncEventArgs> ReferenceFinished;
        public event EventHandler<CncEventArgs> PositioningStarted;
        public event EventHandler<CncEventArgs> PositioningFinished;
        public event EventHandler<CncEventArgs> NCCalculationStarted;
        public event EventHandler<CncEventArgs> NCCalculationFinished;

        /// <summary>
        /// Rebuilt wholesale by UpdateSlots whenever the slot count changes; entries are never
        /// patched in place.
        /// </summary>
        private readonly List<CncSlot> _slots = new List<CncSlot>();

        /// <summary>
        /// Stay null until Initialize finds the event interface; Dispose treats a non-null progress
        /// delegate as proof that attachment happened.
        /// </summary>
        private CncProgressEventDelegate _millProgressDelegate;
        private CncOperationEventDelegate _operationStartedDelegate;
        private CncOperationEventDelegate _operationCompleteDelegate;

        public CncDevice(IDevice device) :
            base(device) {

            CurrentPosition = new Property<Vector3D>("cnc/position");
            Alias = new Property<string>("cnc/config/alias");
            ProfileID = new Property<Guid>("cnc/config/profile_id");
            AxisCorrection = new Property<Vector3D>("cnc/config/axis_correction");
            MillRoom = new Property<Vector3D>("cnc/config/mill_room");
            ParkPosition = new Property<Vector3D>("cnc/config/park_position");
            // The raw slot count is exposed only through Slots, which is rebuilt from this value.
            InternalSlotCount = new Property<uint>("cnc/config/slot_count");
        }

        public Property<Vector3D> CurrentPosition { get; protected set; }

        /// <summary>
        /// The alias of this machine
        /// </summary>
        public Property<string> Alias { get; protected set; }

        /// <summary>
        /// The ref of the profile currently assigned to this machine.
        /// </summary>
        public Property<Guid> ProfileID { get; protected set; }

        public Property<Vector3D> MillRoom { get; protected set; }

        public Property<Vector3D> AxisCorrection { get; protected set; }

        public Property<Vector3D> ParkPosition { get; protected set; }

        public IEnumerable<CncSlot> Slots { get { return _slots; } }

        /// <summary>
        /// Obtained with as in Initialize, so it is null on devices without the CNC interface, and
        /// it is cleared again on Dispose; the command methods below do not check for null.
        /// </summary>
        protected internal ICncDevice CncInterface { get; private set; }

        protected Property<uint> InternalSlotCount { get; set; }

        public void DriveReferencePosition() {
            CncInterface.driveReference();
        }

        public void DriveParkPosition() {
            CncInterface.driveParkPosition();
        }

        public void StartMill() {
            CncInterface.startMill();
        }

        public void StopMill(bool driveParkPosition) {
            // Does nothing unless the device reports it is busy, so the optional park drive is
            // also skipped when the machine is idle.
            if (State != DeviceState.kDeviceBusy) {
                return;
            }
            // Stops the running operation through the base device interface rather than the CNC
            // interface.
            ComPointer.stopRunningOperation();
            if (driveParkPosition) {
                DriveParkPosition();
            }
        }

        /// <summary>
        /// Obtains the license information from the CNC.
        /// </summary>
        public LicenseInformation GetLicenseInformation() {
            try {
                // A COM E_NOTIMPL surfaces as NotImplementedException and is mapped to null; any
                // other failure propagates to the caller.
                return ComObject.FromRCW<LicenseInformation>(this.CncInterface.getLicenseInformation());
            } catch (NotImplementedException) {
                // Some machines may not implement license information
                return null;
            }
        }

        protected internal override void Initialize() {
            base.Initialize();

            CncInterface = ComPointer as ICncDevice;
            var evInterface = ComPointer as ICncInteropEvents;
            if (null != evInterface) {
                _millProgressDelegate = InternalProgress;
                _operationStartedDelegate = InternalOperationStarted;
                _operationCompleteDelegate = InternalOperationComplete;
                evInterface.attachOperationProgress(_millProgressDelegate);
                evInterface.attachOperationStarted(_operationStartedDelegate);
                evInterface.attachOperationComplete(_operationCompleteDelegate);
            }

            // These handlers are removed again in Dispose; without that, the properties would keep
            // calling back into a disposed device.
            InternalSlotCount.PropertyChanged += InternalSlotCountChanged;
            Alias.PropertyChanged += InternalAliasChanged;

            // If the slot count is not yet valid here, no slots are built now; a later change
            // event rebuilds them.
            UpdateSlots();
        }

        protected override void RegisterProperties() {
            base.RegisterProperties();
            Properties.BindProperty(CurrentPosition);
            Properties.BindProperty(Alias);
            Properties.BindProperty(ProfileID);
            Properties.BindProperty(MillRoom);
            Properties.BindProperty(AxisCorrection);
            Properties.BindProperty(ParkPosition);
            Properties.BindProperty(InternalSlotCount);
        }

        protected override void Dispose(bool disposing) {
            // Detach runs only if attach did, and the delegates are nulled so a second Dispose
            // skips this block.
            if (null != _millProgressDelegate) {
                var evInterface = ComPointer as ICncInteropEvents;
                if (null != evInterface) {
                    evInterface.detachOperationProgress(_millProgressDelegate);
                    evInterface.detachOperationStarted(_operationStartedDelegate);
                    evInterface.detachOperationComplete(_operationCompleteDelegate);
                }
                _millProgressDelegate = null;
                _operationStartedDelegate = null;
                _operationCompleteDelegate = null;
            }

            // Unbinds every slot's properties from the device before the base class tears the
            // device down.
            ClearSlots();

            InternalSlotCount.PropertyChanged -= InternalSlotCountChanged;
            Alias.PropertyChanged -= InternalAliasChanged;

            CncInterface = null;

            base.Dispose(disposing);
        }

        public override string ToString() {
            // Falls back to the base text when the alias is unset, invalid or only whitespace.
            return Alias.IsValid && !string.IsNullOrWhiteSpace(Alias.Value) ? Alias.Value : base.ToString();
        }

        protected void UpdateSlots() {
            // Clearing first keeps repeated calls from duplicating slots.
            ClearSlots();

            if (!InternalSlotCount.IsValid) {
                return;
            }

            // Slot numbers run from 0 to count minus 1; a count of 0 leaves the list empty.
            int slotCount = (int)InternalSlotCount.Value;
            for (int i = 0; i < slotCount; ++i) {
                var slot = CreateSlot(i);
                _slots.Add(slot);
                // Each slot is added to the list before its properties are bound to the device.
                slot.InternalRegisterProperties();
            }
        }

        private void ClearSlots() {
            if (0 != _slots.Count) {
                foreach (var item in _slots) {
                    item.InternalUnregisterProperties();
                }

                _slots.Clear();
            }
        }

        /// <summary>
        /// Overridable so that a derived device can supply its own CncSlot subclass; it is called
        /// once for each slot number.
        /// </summary>
        protected virtual CncSlot CreateSlot(int slotNumber) {
            return new CncSlot(this, slotNumber);
        }

        private void InternalProgress(ICncDevice device, CncOperationType operation, int slot, float percentsDone) {
            // Only milling and toolpath calculation progress is forwarded; progress for any other
            // operation type is dropped.
            if (operation == CncOperationType.kCncMilling) {
                MillProgress?.Invoke(this, new CncProgressEventArgs(percentsDone, slot));
            } else if (operation == CncOperationType.kCncToolpathCalculation) {
                NCCalculationProgress?.Invoke(this, new CncProgressEventArgs(percentsDone, slot));
            }
        }

        private void InternalOperationStarted(ICncDevice device, CncOperationType operation, int slot, bool status) {
            // Reference and position drives get start and finish events but no progress event;
            // operation types not listed here raise nothing.
            if (operation == CncOperationType.kCncMilling) {
                MillStarted?.Invoke(this, new CncEventArgs(status, slot));
            } else if (operation == CncOperationType.kCncReferenceDrive) {
                ReferenceStarted?.Invoke(this, new CncEventArgs(status, slot));
            } else if (operation == CncOperationType.kCncPositionDrive) {
                PositioningStarted?.Invoke(this, new CncEventArgs(status, slot));
            } else if (operation == CncOperationType.kCncToolpathCalculation) {
                NCCalculationStarted?.Invoke(this, new CncEventArgs(status, slot));
            }
        }

        private void InternalOperationComplete(ICncDevice device, CncOperationType operation, int slot, bool status) {
            if (operation == CncOperationType.kCncMilling) {
                MillFinished?.Invoke(this, new CncEventArgs(status, slot));
            } else if (operation == CncOperationType.kCncReferenceDrive) {
                ReferenceFinished?.Invoke(this, new CncEventArgs(status, slot));
            } else if (operation == CncOperationType.kCncPositionDrive) {
                PositioningFinished?.Invoke(this, new CncEventArgs(status, slot));
            } else if (operation == CncOperationType.kCncToolpathCalculation) {
                NCCalculationFinished?.Invoke(this, new CncEventArgs(status, slot));
            }
        }

        private void InternalSlotCountChanged(object sender, PropertyChangedEventArgs e) {
            UpdateSlots();
            // Listeners are told that Slots changed only after the list has been rebuilt.
            NotifyPropertyChanged(kSlotsArg);
        }

        private void InternalAliasChanged(object sender, PropertyChangedEventArgs e) {
            // The display name depends on the alias through ToString, so an alias change is
            // reported as a display-name change.
            NotifyPropertyChanged(Device.kDisplayNameArgs);
        }

        private static readonly PropertyChangedEventArgs kSlotsArg = new PropertyChangedEventArgs("Slots");
    }

    public static class CncDeviceExtensions {
        public static bool SupportsCncManualControl(this CncDevice device) {
            // Returns false for a null device instead of throwing, so callers can check here
            // before using the control methods below.
            return null != device && device.ComPointer as ICncManualControl != null;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null device and NotSupportedException when manual
        /// control is unavailable; the other control methods behave the same way.
        /// </summary>
        public static void EnableManualControl(this CncDevice device, bool enable) {
            var iface = GetControlInterface(device);
            iface.enableManualMode(enable);
        }

        public static void MoveAxis(this CncDevice device, Vector3D mmDistance, bool fastMove) {
            // The managed vector is converted to the native vec3 struct, which the interface takes
            // by ref.
            var axis = new vec3(mmDistance);
            var iface = GetControlInterface(device);
            iface.moveAxis(ref axis, fastMove);
        }

        public static void StartMoveAxis(this CncDevice device, Vector3D direction, bool fastMove) {
            var dir = new vec3(direction);
            var iface = GetControlInterface(device);
            iface.startMoveAxis(ref dir, fastMove);
        }

        public static void StopAxis(this CncDevice device) {
            var iface = GetControlInterface(device);
            iface.stopAxis();
        }

        public static void UpdateAxisPosition(this CncDevice device) {
            var iface = GetControlInterface(device);
            iface.updateAxisPosition();
        }

        public static StrategyDescriptor FindStrategy(this CncDevice device) {
            if (null == device) {
                return null;
            }

            // An unset or empty profile gives StrategyDescriptor.Empty, while null means the
            // device or the toolpath service was missing, or no strategy resolved.
            if (!device.ProfileID.IsValid || Guid.Empty == device.ProfileID.Value) {
                return StrategyDescriptor.Empty;
            }

            var toolpath = GetToolpathInterface();
            if (null == toolpath) {
                return null;
            }

            var model = device.Model.Value;
            // Copied into a local because the native call takes the id by ref, and a property
            // value cannot be passed by ref.
            var profileId = device.ProfileID.Value;
            var descr = toolpath.resolveStrategy(model, ref profileId);
            if (null == descr) {
                return null;
            }
            return new StrategyDescriptor(descr);
        }

        public static StrategyDescriptor[] EnumStrategies(this CncDevice device) {
            if (null == device) {
                return null;
            }

            var toolpath = GetToolpathInterface();
            if (null == toolpath) {
                return null;
            }

            var iterator = toolpath.enumStrategies((string)device.Model);
            if (null == iterator) {
                return null;
            }

            // ToArray enumerates to the end, which lets the iterator extension release the native
            // iterator.
            var list = iterator.ToEnumerable();
            if (null == list) {
                return null;
            }

            return list.ToArray();
        }

        private static ICncManualControl GetControlInterface(CncDevice device) {
            if (null == device) {
                throw new ArgumentNullException();
            }

            var iface = device.ComPointer as ICncManualControl;
            if (null == iface) {
                throw new NotSupportedException();
            }

            return iface;
        }

        private static IToolpathService GetToolpathInterface() {
            // Each call asks the plugin manager for the generic factory registered under the
            // toolpath service name and creates a new service object; the result is null when that
            // object does not implement IToolpathService.
            var factory = PluginManager.Current.GetClassFactory(FactoryClass.kGenericClass, "rig://classname/toolpath_service") as IGenericFactory;
            return factory.createObject() as IToolpathService;
        }
    }

    public class CncEventArgs : EventArgs {
        public CncEventArgs(bool status, int slot) {
            Status = status;
            Slot = slot;
        }

        public bool Status { get; private set; }

        public int Slot { get; private set; }

        /// <summary>
        /// A slot of 0 or more marks a slot-specific event, and a negative slot marks a
        /// machine-wide one; exactly one of the two holds.
        /// </summary>
        public bool IsSlotEvent { get { return 0 <= Slot; } }

        public bool IsMachineEvent { get { return 0 > Slot; } }
    }

    public class CncProgressEventArgs : CncEventArgs {
        public CncProgressEventArgs(float percentsDone, int slot)
            : base(true, slot) {
            PersentsDone = percentsDone;
        }

        public float PersentsDone { get; private set; }
    }

    public class CncSlot {
        protected CncDevice m_device;
        protected int m_slotNumber;

        public CncSlot(CncDevice device, int slotNumber) {
            m_device = device;
            m_slotNumber = slotNumber;

            // Property paths embed the slot number; for slot 3 this gives cnc/config/slot3/flags.
            Flags = new Property<CncSlotFlags>($"cnc/config/slot{m_slotNumber}/flags");
            HasData = new Property<bool>($"cnc/config/slot{m_slotNumber}/has_data");
            ZeroPosition = new Vector3Property($"cnc/config/slot{m_slotNumber}/zero_position");
            AxisCorrection = new Vector3Property($"cnc/config/slot{m_slotNumber}/axis_correction");
            DataId = new Property<string>($"cnc/config/slot{m_slotNumber}/data_id");
        }

        public int SlotNumber { get { return m_slotNumber; } }

        public CncDevice Device { get { return m_device; } }

        public Property<CncSlotFlags> Flags { get; private set; }

        public Property<bool> HasData { get; private set; }

        public Vector3Property ZeroPosition { get; private set; }

        public Vector3Property AxisCorrection { get; private set; }

        public Property<string> DataId { get; private set; }

        public void LoadData(GeoFormatReader reader) {
            if (null == reader) {
                throw new ArgumentNullException("reader");
            }

            // The reader runs the native load through ExecuteRead, handing its own reader object
            // to loadSlotData for this slot.
            reader.ExecuteRead(r => m_device.CncInterface.loadSlotData((uint)m_slotNumber, r));
        }

        public void UnloadData() {
            m_device.CncInterface.unloadSlotData((uint)m_slotNumber);
        }

        public void DriveZeroPosition(float mmSecurityDistance) {
            // Same as the other overload using the normal drive option.
            m_device.CncInterface.driveSlotZeroPosition((uint)m_slotNumber, mmSecurityDistance, CncDriveOptions.kCncDriveNormal);
        }

        public void DriveZeroPosition(float mmSecurityDistance, CncDriveOptions options) {
            m_device.CncInterface.driveSlotZeroPosition((uint)m_slotNumber, mmSecurityDistance, options);
        }

        /// <summary>
        /// Binds into the owning device's property set; the device calls this through
        /// InternalRegisterProperties once the slot is in its list.
        /// </summary>
        protected virtual void RegisterProperties() {
            m_device.Properties.BindProperty(Flags);
            m_device.Properties.BindProperty(HasData);
            m_device.Properties.BindProperty(ZeroPosition);
            m_device.Properties.BindProperty(AxisCorrection);
            m_device.Properties.BindProperty(DataId);
        }

        /// <summary>
        /// Unbinds every property bound in RegisterProperties; a subclass that adds properties must
        /// override both methods together.
        /// </summary>
        protected virtual void UnregisterProperties() {
            Flags.Unbind();
            HasData.Unbind();
            ZeroPosition.Unbind();
            AxisCorrection.Unbind();
            DataId.Unbind();
        }

        internal void InternalRegisterProperties() { RegisterProperties(); }

        internal void InternalUnregisterProperties() { UnregisterProperties(); }
    }

    public static class CncSlotExtensions {
        public static bool UseSimpleTrayName(this CncSlot slot) {
            // Counts the device's current slot list, which is empty until UpdateSlots has run.
            return UseSimpleTrayName(slot.Device.Slots.Count());
        }

        public static string ToTrayName(this CncSlot slot, bool useSimpleName) {
            return ToTrayName(slot.SlotNumber, useSimpleName);
        }

        public static string ToTrayName(this CncSlot slot) {
            return ToTrayName(slot.SlotNumber, slot.Device.Slots.Count());
        }

        public static string ToSideName(this CncSlot slot) {
            return ToSideName(slot.Flags.Value);
        }

        public static bool UseSimpleTrayName(int slotCount) {
            // Kobra 44 has 44 slots => 22 trays; which is still fine for simple names
            int numberOfTrays = slotCount >> 1; // equal to /2;

            // Two slots form one tray, and simple names need one letter per tray, so 52 slots (26
            // trays) still qualify while 54 slots (27 trays) do not.
            return numberOfTrays <= 26;
        }

        public static string ToTrayName(int slotNumber, bool useSimpleName) {
            int trayIdx = slotNumber >> 1; // Same as slotNumber / 2;
            if (useSimpleName) {
                // Simple names are single letters by tray, so slots 4 and 5 are both tray 2,
                // giving C.
                return char.ConvertFromUtf32((int)'A' + trayIdx);
            } else {
                // Letter cycles every 26 trays with the cycle count appended, so slot 60 is tray
                // 30, giving E1, and slot 3 gives B0.
                return string.Format("{0}{1}", char.ConvertFromUtf32((int)'A' + (trayIdx % 26)), trayIdx / 26);
            }
        }

        public static string ToTrayName(int slotNumber, int totalSlots) {
            return ToTrayName(slotNumber, UseSimpleTrayName(totalSlots));
        }

        public static string ToSideName(CncSlotFlags flags) {
            // Only the left and right bits are compared; all other flag bits are masked out, and a
            // slot with neither bit gets an empty name.
            switch (flags & (CncSlotFlags.kCncSlotLeft | CncSlotFlags.kCncSlotRight)) {
                case CncSlotFlags.kCncSlotLeft | CncSlotFlags.kCncSlotRight:
                    return "LR";

                case CncSlotFlags.kCncSlotLeft:
                    return "L";

                case CncSlotFlags.kCncSlotRight:
                    return "R";

                default:
                    return string.Empty;
            }
        }
    }
}
