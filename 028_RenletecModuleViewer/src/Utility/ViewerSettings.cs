using BLToolkit.EditableObjects;

using Renletec.Common.Prism.Services;

namespace Renletec.Module.Viewer.Utility
{
    /// <summary>
    /// The viewer's user settings, kept under the "Viewer" key of the user settings. Abstract so
    /// BLToolkit can generate the property storage and change notification; SettingsHelper holds
    /// the one instance, and as a settings provider it is saved with the other settings.
    /// </summary>
    public abstract class ViewerSettings : EditableObject, ISettingsProvider
    {
        #region Public properties
        /// <summary>
        /// Zoom of the 2D views, kept by the view model between 0.21 and 1.0.
        /// </summary>
        public abstract float ZoomFactor { get; set; }
        #endregion

        #region Implementation of ISettingsProvider
        public void Load(ISettingsManager manager)
        {
            ZoomFactor = manager.UserSettings.Read(kRegistryKey, kZoomFactorValue, 1.0f);
            AcceptChanges();
        }

        /// <summary>
        /// Never asks for a restart.
        /// </summary>
        public bool Save(ISettingsManager manager)
        {
            manager.UserSettings.Write(kRegistryKey, kZoomFactorValue, ZoomFactor);
            AcceptChanges();
            return false;
        }
        #endregion

        #region Private fields
        private const string kRegistryKey = "Viewer";
        private const string kZoomFactorValue = "ZoomFactor";
        #endregion
    }
}
