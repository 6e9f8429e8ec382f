/*
 * Calls UserMessage.ShowMessage with message codes and licence parameter dictionaries, checking it
 * answers OK and what it leaves in the shared BootstrapActivator state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Renletec.Activator;
using Xunit;

namespace Renletec.Tests
{
    /// <summary>
    /// 001's licence callback, through the class the protection runtime calls. Only the decisions
    /// that show no dialog run here: every other error opens the WPF ActivationDialog.
    /// </summary>
    public class RenletecTests
    {
        /// <summary>
        /// Builds one licence entry; only firm, product and error codes vary, boxed as uint, with
        /// FeatureCode fixed at 1.
        /// </summary>
        private static Dictionary<string, object> License(uint firmCode, uint productCode, int errorCode)
        {
            return new Dictionary<string, object>
            {
                ["CopyProtectionSystem"] = "CodeMeter",
                ["FirmCode"] = firmCode,
                ["ProductCode"] = productCode,
                ["FeatureCode"] = 1u,
                ["ErrorCode"] = errorCode,
            };
        }

        [Fact]
        public void WarningsAreQueuedAndStartupGoesOn()
        {
            var expires = new DateTime(2030, 1, 31);
            // Code 100001 with an ExpirationTime is queued on the activator as a warning, and OK
            // lets startup continue.
            var result = new UserMessage().ShowMessage(100001, new Dictionary<string, object> { ["ExpirationTime"] = expires });

            Assert.Equal(DialogResult.OK, result);
            Assert.True(BootstrapActivator.HasWarnings);
            // Reads the warning list under the activator's SyncRoot lock.
            lock (BootstrapActivator.Current.SyncRoot)
            {
                Assert.Contains(new KeyValuePair<BootstrapWarningType, object>(BootstrapWarningType.ExpirationTime, expires),
                    BootstrapActivator.Current.BootstrapWarnings);
            }
        }

        [Fact]
        public void ErrorsWithoutAReportingLicenceGoOnWithoutDialog()
        {
            // With no licence in the parameters, whether the dictionary is empty or null, OK comes
            // back.
            Assert.Equal(DialogResult.OK, new UserMessage().ShowMessage(0, new Dictionary<string, object>()));
            Assert.Equal(DialogResult.OK, new UserMessage().ShowMessage(0, null));

            // The Licenses list wins over License, and only the firm's main or SE product reports:
            // another firm's licence and the print server's are passed over.
            var parameters = new Dictionary<string, object>
            {
                ["Licenses"] = new List<Dictionary<string, object>> { License(4711, 101, 200), License(101852, 103, 200) },
                ["License"] = License(101852, 101, 200),
            };
            Assert.Equal(DialogResult.OK, new UserMessage().ShowMessage(0, parameters));
        }

        [Fact]
        public void ErrorsAfterTheStartGoOnWithoutDialog()
        {
            // The flag lives on the process-wide activator, so it is reset in finally to leave
            // other tests in the pre-start state.
            BootstrapActivator.Current.IsApplicationStarted = true;
            try
            {
                var parameters = new Dictionary<string, object> { ["License"] = License(101852, 101, 35) };
                // Once started, the same licence error returns OK for both message codes 0 and
                // 100000.
                Assert.Equal(DialogResult.OK, new UserMessage().ShowMessage(0, parameters));
                Assert.Equal(DialogResult.OK, new UserMessage().ShowMessage(100000, parameters));
            }
            finally
            {
                BootstrapActivator.Current.IsApplicationStarted = false;
            }
        }
    }
}
