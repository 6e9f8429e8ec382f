using System;
using Renletec.Common.Params;
using Renletec.Common.Prism.Services;
using Renletec.Common.Services.Implementation;
using Renletec.Common.Utility;

namespace Renletec
{
    /// <summary>
    /// The program's application service: the edition whose data layer (012) is in the tree, its
    /// folders from the entry assembly, and its settings in XML files: the user's in the user data
    /// folder, the workgroup's (admin) in the application data folder. Installer settings are not
    /// kept by this program.
    /// </summary>
    public class ProgramService : ApplicationService
    {
        public const string kSettingsFileName = "Settings.xml";

        public override Guid ProductID => Products.Guids.TaltefenSE;

        protected override void InitializeSettings()
        {
            UserSettings = SettingsFile.Open(UserDataFolder.Combine(kSettingsFileName));
            AdminSettings = SettingsFile.Open(AppDataFolder.Combine(kSettingsFileName));
            InstallSettings = new StubSettingsHive();
        }
    }
}
