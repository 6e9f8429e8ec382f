/*
 * Checks two helpers through their visible results. The first is that log variable names built
 * from package ids are collected, and that CopyLogFiles copies the files behind them once into a
 * folder named for the product and a timestamp. The second is that PackageRepository hands out a
 * plan only for a registered package that has a Plan delegate, looked up by id regardless of case.
 * The log test builds a real Engine from a minimal data file and removes its own folder and the
 * bundle log afterwards. Ids and product names carry a fresh Guid, so runs don't meet in the
 * engine's files or in the repository's static registrations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Renletec.BA.Common.Packaging;
using WixToolset.BootstrapperApplicationApi;
using Xunit;

namespace Renletec.Tests
{
    /// <summary>
    /// 002's jobs that run without WPF: copying the installer's logs, and the package registry that
    /// plans packages. The application, its view models and pages need WPF.
    /// </summary>
    public class BACommonTests
    {
        [Fact]
        public void LogsTheEngineKnowsAreCopiedOnceIntoATimestampedFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var product = "Setup " + Guid.NewGuid().ToString("N");
            var data = Path.Combine(dir, "BootstrapperApplicationData.xml");
            // The data file gives only the name and version. The name also picks the engine's
            // bundle log path in the temp folder and its registration file, and the Guid keeps
            // both unique.
            File.WriteAllText(data, "<BootstrapperApplicationData><WixBundleProperties DisplayName=\"" + product + "\" Version=\"1.0.0.0\" /></BootstrapperApplicationData>");
            var engine = new Engine(new BootstrapperApplicationData(data));
            // Logging once creates the bundle log file, so there is a file to copy.
            engine.Log(LogLevel.Verbose, "Bundle log");
            var appLog = Path.Combine(dir, "App.log");
            File.WriteAllText(appLog, "first");
            engine.SetVariableString("WixBundleLog_App", appLog, false);
            // Gone points at a file that is never written, and no rollback variable is set for
            // either id. The later count of two copied files expects CopyLogFiles to skip both
            // cases.
            engine.SetVariableString("WixBundleLog_Gone", Path.Combine(dir, "Gone.log"), false);

            var logs = new List<string> { "WixBundleLog" };
            logs.AddWixLogVariables("App");
            logs.AddWixLogVariables("Gone");
            logs.AddWixLogVariables(null);
            // Each id adds its log and rollback-log variable names in that order, and null adds
            // nothing.
            Assert.Equal(new[] { "WixBundleLog", "WixBundleLog_App", "WixBundleRollbackLog_App", "WixBundleLog_Gone", "WixBundleRollbackLog_Gone" }, logs);

            // Public documents is no folder under Mono: the logs then go below the current one.
            var cwd = Environment.CurrentDirectory;
            // The stamp becomes the folder suffix in yyyyMMdd_HHmmss form, as in the target path
            // checked below.
            var stamp = new DateTime(2024, 1, 31, 15, 45, 2);
            try
            {
                // The current directory belongs to the whole process, so the finally block puts it
                // back even when a copy throws.
                Environment.CurrentDirectory = dir;
                logs.CopyLogFiles(engine, stamp, product);
                // App.log changes between the two copies. The later check that the copy still
                // reads first shows the second call did not overwrite it.
                File.WriteAllText(appLog, "second");
                logs.CopyLogFiles(engine, stamp, product);
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }

            // Path.Combine drops dir when the common documents path is rooted, as on Windows. When
            // that path is empty, it keeps dir, which matches the fallback below the current
            // directory.
            var target = Path.Combine(dir, Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                "Taltefen", "Install Logs", product + "_20240131_154502");
            var bundleLog = engine.GetVariableString("WixBundleLog");
            Assert.Equal(2, Directory.GetFiles(target).Length);
            Assert.True(File.Exists(Path.Combine(target, Path.GetFileName(bundleLog))));
            Assert.Equal("first", File.ReadAllText(Path.Combine(target, "App.log")));
            // The bundle log lies in the temp folder outside dir, so it needs its own delete.
            File.Delete(bundleLog);
            Directory.Delete(target, true);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void PackagesArePlannedThroughTheFirstRegistrationOfTheirId()
        {
            var id = "App" + Guid.NewGuid().ToString("N");
            // The Plan delegate receives the model and the requested state, and it builds its plan
            // under the upper-cased id.
            var package = new ManagedPackage(id, "MainFeature")
            {
                Plan = (model, state) =>
                {
                    var plan = new ManagedPackagePlan(id.ToUpperInvariant(), state);
                    plan.Variables["INSTALLFOLDER"] = (string)model;
                    return plan;
                },
            };
            PackageRepository.RegisterPackage(package);
            // A second package under the same id and a null are also registered. The test expects
            // neither to replace the first registration or to throw.
            PackageRepository.RegisterPackage(new ManagedPackage(id, "OtherFeature"));
            PackageRepository.RegisterPackage(null);

            // The lookup uses the lower-cased id. The model passed here reaches the delegate as
            // its first argument and ends up as INSTALLFOLDER.
            var built = PackageRepository.BuildPackage(id.ToLowerInvariant(), @"C:\Taltefen", RequestState.Present);

            // The result must be the very object registered first, even though the plan was made
            // with the upper-cased id.
            Assert.Same(package, built.Package);
            Assert.Equal(RequestState.Present, built.RequestState);
            Assert.Equal(@"C:\Taltefen", built.Variables["INSTALLFOLDER"]);
        }

        [Fact]
        public void UnknownPackagesAndPackagesWithoutPlanGiveNoPlan()
        {
            var id = "Docs" + Guid.NewGuid().ToString("N");
            // This package has no Plan delegate.
            PackageRepository.RegisterPackage(new ManagedPackage(id, "DocsFeature"));

            // Both a registered package without a Plan and an id never registered must give null
            // rather than throw.
            Assert.Null(PackageRepository.BuildPackage(id, null, RequestState.Present));
            Assert.Null(PackageRepository.BuildPackage("Missing" + id, null, RequestState.Present));
        }
    }
}
