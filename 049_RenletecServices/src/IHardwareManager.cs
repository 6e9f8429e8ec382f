using System.Collections.Generic;
using System.Collections.ObjectModel;
using Rig.Interop;

namespace Renletec.Services
{
    /// <summary>
    /// The attached devices, as view models in pools by scope name (e.g. "RT_Camera2D").
    /// </summary>
    public interface IHardwareManager
    {
        Dictionary<string, ReadOnlyObservableCollection<IDeviceViewModel>> Pool { get; }

        /// <summary>Adds an empty pool for the scope; false when it is already there.</summary>
        bool RegisterScope(string scopeName);
    }
}
