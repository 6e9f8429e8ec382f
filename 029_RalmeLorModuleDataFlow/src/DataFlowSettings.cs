using System;
using Renletec.Common.Params;
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility;
using Renletec.Infrastructure.Extensions;
using RalmeLor.Services;

namespace RalmeLor.Module.DataFlow {
    /// <summary>
    /// The data flow's user settings: the folder its files are opened from and saved to (the data
    /// export folder of the folder settings) and the station ID, written into each file as its
    /// source and taken as the target database ID when a file is loaded.
    /// </summary>
    public class DataFlowSettings {
        /// <summary>
        /// Gives the default folder, below the user's data folder.
        /// </summary>
        public IApplicationService AppService { get; set; }
        public string Folder { get; set; }
        public string StationID { get; set; }

        public void Load(ISettingsManager manager) {
            Folder = manager.GetFolder(kFolder);
            StationID = manager.UserSettings.Read(kKey, kStationIDValue, SEDataConstants.kSourceID);
        }

        public void Save(ISettingsManager manager) => manager.UserSettings.Write(kKey, kStationIDValue, StationID);

        /// <summary>
        /// A blank folder becomes the data export folder below the user's data folder, and a blank
        /// station ID the SE edition's own source ID.
        /// </summary>
        public void SetDefaultIfInvalid() {
            if (String.IsNullOrWhiteSpace(Folder)) {
                Folder = AppService.UserDataFolder.Combine(kFolder.ToFolderName());
            }
            if (String.IsNullOrWhiteSpace(StationID)) {
                StationID = SEDataConstants.kSourceID;
            }
        }

        internal const AppFolder kFolder = AppFolder.DataExport;
        private const string kKey = "DataFlow";
        private const string kStationIDValue = "StationID";
    }
}
