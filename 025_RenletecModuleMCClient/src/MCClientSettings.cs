/*
 * Keeps the mill-center client's settings in the user settings. Load reads each value under the
 * registration key with a default, Save writes each one back, and both end with AcceptChanges so
 * the object holds no pending changes right after either call. The registration is stored as the
 * byte array that its WriteRegistration produces and is read back through ReadRegistration. Enum
 * settings are stored as ints and cast back on load.
 */
using BLToolkit.EditableObjects;
using Renletec.Common.Params;
using Renletec.Common.Prism.Services;
using Renletec.DAL.Orchestration;
using Renletec.MC.Common;
using System;
using System.IO;

namespace Renletec.Module.MC.Client
{
    /// <summary>
    /// The mill-center client's user settings, kept under the "MillCenter" key: the registration
    /// (the registration file's archive as loaded), the client workflow of the export and its
    /// options. Abstract so BLToolkit implements the properties and raises their changes; create
    /// it through InstanceOf.
    /// </summary>
    public abstract class MCClientSettings : EditableObject
    {
        public abstract MillCenterRegistration RegistrationInfo { get; set; }

        public abstract Guid UidWorkflow { get; set; }

        public abstract bool ShowWorkflowSelector { get; set; }

        public abstract bool SendEmail { get; set; }

        public abstract ClientNameMode ClientNameMode { get; set; }

        public abstract FillEmptySideAction FillSideAction { get; set; }

        /// <summary>
        /// A stored registration that no longer reads loads as none.
        /// </summary>
        public void Load(ISettingsManager manager)
        {
            var settings = manager.UserSettings;
            // A missing value reads as null, which ReadRegistration turns into no registration.
            var data = settings.Read<byte[]>(MillCenterConstants.kRegistrationKey, MillCenterConstants.kRegistrationValue, null);
            RegistrationInfo = ReadRegistration(data);
            // Defaults for missing values: the mill-center client workflow from DatabaseParams,
            // the selector shown, no email, no client name, and asking how to fill an empty side.
            UidWorkflow = settings.Read(MillCenterConstants.kRegistrationKey, kWorkflowValue, DatabaseParams.MillCenterClientWF);
            ShowWorkflowSelector = settings.Read(MillCenterConstants.kRegistrationKey, kShowWorkflowSelectorValue, true);
            SendEmail = settings.Read(MillCenterConstants.kRegistrationKey, kSendEmailValue, false);
            // An int stored for an enum is cast back unchecked, so a number outside the enum loads
            // as that raw value.
            ClientNameMode = (ClientNameMode)settings.Read(MillCenterConstants.kRegistrationKey, kClientNameModeValue, (int)ClientNameMode.NoName);
            FillSideAction = (FillEmptySideAction)settings.Read(MillCenterConstants.kRegistrationKey, kFillSideActionValue, (int)FillEmptySideAction.Ask);
            // Marks the values just loaded as the unchanged state, so the property sets above
            // don't count as pending changes.
            AcceptChanges();
        }

        /// <summary>
        /// No registration deletes the stored one.
        /// </summary>
        public void Save(ISettingsManager manager)
        {
            var settings = manager.UserSettings;
            if (RegistrationInfo == null)
            {
                settings.DeleteValue(MillCenterConstants.kRegistrationKey, MillCenterConstants.kRegistrationValue);
            }
            else
            {
                using (var stream = new MemoryStream())
                {
                    // The registration writes itself into the stream, and its bytes are then
                    // stored as one binary value.
                    RegistrationInfo.WriteRegistration(stream);
                    settings.Write(MillCenterConstants.kRegistrationKey, MillCenterConstants.kRegistrationValue, stream.ToArray());
                }
            }
            settings.Write(MillCenterConstants.kRegistrationKey, kWorkflowValue, UidWorkflow);
            settings.Write(MillCenterConstants.kRegistrationKey, kShowWorkflowSelectorValue, ShowWorkflowSelector);
            settings.Write(MillCenterConstants.kRegistrationKey, kSendEmailValue, SendEmail);
            settings.Write(MillCenterConstants.kRegistrationKey, kClientNameModeValue, (int)ClientNameMode);
            settings.Write(MillCenterConstants.kRegistrationKey, kFillSideActionValue, (int)FillSideAction);
            AcceptChanges();
        }

        private static MillCenterRegistration ReadRegistration(byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            using (var stream = new MemoryStream(data))
            {
                // Any exception from the validity check or from Create becomes null, so the
                // remaining settings in Load still get read.
                try
                {
                    return MillCenterRegistration.IsValidRegistration(stream) ? MillCenterRegistration.Create(stream) : null;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Value names under the registration key; the registration itself uses the value name from
        /// MillCenterConstants.
        /// </summary>
        private const string kWorkflowValue = "Workflow";
        private const string kShowWorkflowSelectorValue = "ShowWorkflowSelector";
        private const string kSendEmailValue = "SendEmail";
        private const string kClientNameModeValue = "ClientNameMode";
        private const string kFillSideActionValue = "FillSideAction";
    }
}
