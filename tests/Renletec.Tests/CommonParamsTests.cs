/*
 * Checks the AppFolder extension methods. Each folder maps to a settings key name and a subfolder
 * path, and ReportsWorkgroup has no subfolder (null) but counts as a workgroup folder. A value
 * outside the enum makes both lookups throw ArgumentException.
 */
using System;
using Renletec.Common.Params;
using Xunit;

namespace Renletec.Tests
{
    public class CommonParamsTests
    {
        [Fact]
        public void FoldersHaveTheirSettingsKeyAndSubfolder()
        {
            Assert.Equal("Shapes", AppFolder.ShapesPersonal.ToKeyName());
            Assert.Equal(@"Library\User Shapes", AppFolder.ShapesPersonal.ToFolderName());
            Assert.Null(AppFolder.ReportsWorkgroup.ToFolderName());
            Assert.True(AppFolder.ReportsWorkgroup.IsWorkgroupFolder());
            Assert.False(AppFolder.DefaultExport.IsWorkgroupFolder());
        }

        [Fact]
        public void AnUnknownFolderIsRejected()
        {
            // 999 is cast to AppFolder without being a named member, so both lookups reach their
            // unknown-value case.
            var unknown = (AppFolder)999;
            Assert.Throws<ArgumentException>(() => unknown.ToKeyName());
            Assert.Throws<ArgumentException>(() => unknown.ToFolderName());
        }
    }
}
