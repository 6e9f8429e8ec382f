using BLToolkit.EditableObjects;
using Renletec.Common.Prism.Services;

namespace Renletec.Module.Digitizer
{
    /// <summary>
    /// The digitizer's user settings. Abstract so BLToolkit generates the property storage and
    /// change tracking; create instances through InstanceOf.
    /// </summary>
    public abstract class DigitizerSettings : EditableObject
    {
        private const string kRegistryKey = "Digitizer";
        private const string kOrderValue = "MeasurementOrder";

        public abstract MeasurementOrder Order { get; set; }

        public void Load(ISettingsManager manager)
        {
            // Stored as an int; a missing value reads back as the automatic order.
            Order = (MeasurementOrder)manager.UserSettings.Read(kRegistryKey, kOrderValue, (int)MeasurementOrder.Auto);
            AcceptChanges();
        }

        public void Save(ISettingsManager manager)
        {
            manager.UserSettings.Write(kRegistryKey, kOrderValue, (int)Order);
            AcceptChanges();
        }

        public void SetDefault()
        {
            Order = MeasurementOrder.Auto;
            AcceptChanges();
        }
    }
}
