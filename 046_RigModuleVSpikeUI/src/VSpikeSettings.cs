/*
 * Holds the VSpike folder path and model parameters, and moves them to and from the user settings
 * store. Load and Save each handle the folder group, the model group or both, chosen by Options
 * flags. Both end with AcceptChanges, so freshly loaded or saved values become the unmodified
 * baseline. Instances come only from CreateInstance, because the class and all its properties are
 * abstract.
 */
namespace Rig.Module.VSpike.UI {
    using BLToolkit.DataAccess;
    using BLToolkit.EditableObjects;
    using BLToolkit.Reflection;
    using Renletec.Common.Params;
    using Renletec.Common.Prism.Services;
    using Renletec.Common.Utility;
    using Rig.GeoExchange;
    using Rig.Module.VSpike.UI.Resources;
    using System;

    public abstract class VSpikeSettings : EditableObject {
        /// <summary>
        /// kAll equals kFolder | kModel, so HasFlag makes one call cover both groups. For example,
        /// Load(manager, kAll) reads Folder and every model value, while kFolder alone leaves the
        /// model values untouched.
        /// </summary>
        [Flags]
        public enum Options {
            kFolder = 0x01, kModel = 0x02, kAll = 0x03,
        }

        public abstract string Folder { get; set; }

        public abstract GeoUnits Units { get; set; }
        public abstract float AlignDepth { get; set; }
        public abstract float CutterTolerance { get; set; }
        public abstract bool IsFoam { get; set; }
        public abstract float ScanBoxLength { get; set; }
        public abstract float ScanBoxWidth { get; set; }
        public abstract float ScanBoxDepth { get; set; }
        public abstract float PoseX { get; set; }
        public abstract float PoseY { get; set; }
        public abstract float PoseZ { get; set; }
        public abstract float PoseOffsetX { get; set; }
        public abstract float PoseOffsetY { get; set; }
        public abstract float PoseOffsetZ { get; set; }

        /// <summary>
        /// When nothing is stored, each value takes the default given here. CutterTolerance becomes
        /// 1, IsFoam becomes true, the scan box becomes 312 by 132 by 45, and every other value
        /// becomes 0. Folder becomes an empty string.
        /// </summary>
        public void Load(ISettingsManager manager, Options options) {
            if (options.HasFlag(Options.kFolder)) {
                Folder = manager.UserSettings.Read("Folders", AppFolder.V_Spike.ToKeyName(), string.Empty);
            }

            if (options.HasFlag(Options.kModel)) {
                // Units is stored as an int and cast back. A missing value gives (GeoUnits)0.
                Units = (GeoUnits)manager.UserSettings.Read(kRegistryKey, kUnitsValue, 0);

                AlignDepth = manager.UserSettings.Read(kRegistryKey, kAlignDepthValue, 0f);
                CutterTolerance = manager.UserSettings.Read(kRegistryKey, kCutterToleranceValue, 1f);
                IsFoam = manager.UserSettings.Read(kRegistryKey, kIsFoamValue, true);

                ScanBoxLength = manager.UserSettings.Read(kRegistryKey, kScanBoxLenValue, 312f);
                ScanBoxWidth = manager.UserSettings.Read(kRegistryKey, kScanBoxWidthValue, 132f);
                ScanBoxDepth = manager.UserSettings.Read(kRegistryKey, kScanBoxDepthValue, 45f);

                PoseX = manager.UserSettings.Read(kRegistryKey, kPoseXValue, 0f);
                PoseY = manager.UserSettings.Read(kRegistryKey, kPoseYValue, 0f);
                PoseZ = manager.UserSettings.Read(kRegistryKey, kPoseZValue, 0f);

                PoseOffsetX = manager.UserSettings.Read(kRegistryKey, kPoseOffsetXValue, 0f);
                PoseOffsetY = manager.UserSettings.Read(kRegistryKey, kPoseOffsetYValue, 0f);
                PoseOffsetZ = manager.UserSettings.Read(kRegistryKey, kPoseOffsetZValue, 0f);
            }

            // This runs even when options select neither group. It makes the assigned values the
            // baseline, so the object is not reported as edited after loading.
            AcceptChanges();
        }

        public void Save(ISettingsManager manager, Options options) {
            if (options.HasFlag(Options.kFolder)) {
                // A null or empty folder deletes the stored value instead of writing an empty
                // string. The next Load then reads string.Empty, and callers replace that with
                // GetDefaultFolder.
                if (!string.IsNullOrEmpty(Folder)) {
                    manager.UserSettings.Write("Folders", AppFolder.V_Spike.ToKeyName(), Folder);
                }
                else {
                    manager.UserSettings.DeleteValue("Folders", AppFolder.V_Spike.ToKeyName());
                }
            }

            if (options.HasFlag(Options.kModel)) {
                // Units is written as an int to match the int read in Load.
                manager.UserSettings.Write(kRegistryKey, kUnitsValue, (int)Units);

                manager.UserSettings.Write(kRegistryKey, kAlignDepthValue, AlignDepth);
                manager.UserSettings.Write(kRegistryKey, kCutterToleranceValue, CutterTolerance);
                manager.UserSettings.Write(kRegistryKey, kIsFoamValue, IsFoam);

                manager.UserSettings.Write(kRegistryKey, kScanBoxLenValue, ScanBoxLength);
                manager.UserSettings.Write(kRegistryKey, kScanBoxWidthValue, ScanBoxWidth);
                manager.UserSettings.Write(kRegistryKey, kScanBoxDepthValue, ScanBoxDepth);

                manager.UserSettings.Write(kRegistryKey, kPoseXValue, PoseX);
                manager.UserSettings.Write(kRegistryKey, kPoseYValue, PoseY);
                manager.UserSettings.Write(kRegistryKey, kPoseZValue, PoseZ);

                manager.UserSettings.Write(kRegistryKey, kPoseOffsetXValue, PoseOffsetX);
                manager.UserSettings.Write(kRegistryKey, kPoseOffsetYValue, PoseOffsetY);
                manager.UserSettings.Write(kRegistryKey, kPoseOffsetZValue, PoseOffsetZ);
            }

            AcceptChanges();
        }

        /// <summary>
        /// The class is abstract, so BLToolkit's TypeAccessor builds the instance and supplies the
        /// property implementations; `new` cannot be used.
        /// </summary>
        public static VSpikeSettings CreateInstance() {
            return TypeAccessor<VSpikeSettings>.CreateInstanceEx();
        }

        /// <summary>
        /// The default folder is the V_Spike folder name under the application's user data folder.
        /// It is used whenever Folder is empty.
        /// </summary>
        public static string GetDefaultFolder(IApplicationService appService) {
            return PathExtensions.Combine(appService.UserDataFolder, AppFolder.V_Spike.ToFolderName());
        }

        /// <summary>
        /// These names are the storage keys, and several differ from their property names, such as
        /// "Foam" and "BoxLength". Renaming a key stops earlier stored values from being read.
        /// </summary>
        private const string kRegistryKey = "VSpike";
        private const string kUnitsValue = "Units";

        private const string kAlignDepthValue = "AlignDepth";
        private const string kCutterToleranceValue = "CutterTolerance";
        private const string kIsFoamValue = "Foam";

        private const string kScanBoxLenValue = "BoxLength";
        private const string kScanBoxWidthValue = "BoxWidth";
        private const string kScanBoxDepthValue = "BoxDepth";

        private const string kPoseXValue = "PoseX";
        private const string kPoseYValue = "PoseY";
        private const string kPoseZValue = "PoseZ";

        private const string kPoseOffsetXValue = "PoseOffsetX";
        private const string kPoseOffsetYValue = "PoseOffsetY";
        private const string kPoseOffsetZValue = "PoseOffsetZ";
    }
}
