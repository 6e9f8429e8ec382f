using System;
using System.IO;
using System.Linq;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Renletec.Common.Params;
using Renletec.Common.Prism.Services;
using Renletec.Infrastructure.Extensions;
using Renletec.Module.Digitizer;
using Renletec.Module.Digitizer.ViewModels;
using Xunit;

namespace Renletec.Tests
{
    /// <summary>
    /// The parts of 001's start that run without WPF: the program's application service and
    /// settings manager as the App registers them, and the module folders the build fills.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// The program's application service with its folders in a temporary folder (the test
        /// runner has no entry assembly to take them from).
        /// </summary>
        private sealed class Program : ProgramService
        {
            private readonly string m_root;

            public Program(string root)
            {
                m_root = root;
            }

            protected override void InitializeCommonProperties()
            {
                UserDataFolder = Path.Combine(m_root, "user");
                AppDataFolder = Path.Combine(m_root, "app");
                TempFolder = Path.Combine(m_root, "temp");
            }
        }

        /// <summary>One run: the services as the App registers them and a settings page as its module does.</summary>
        private static IContainerExtension Start(string root)
        {
            var container = new DryIocContainerExtension();
            ContainerLocator.SetContainerExtension(container);
            var app = new Program(root);
            app.Initialiaze();
            container.GetContainer().RegisterDelegate<IApplicationService>(_ => app);
            container.GetContainer().RegisterDelegate<IEventAggregator>(_ => new EventAggregator());
            container.RegisterSingleton<ISettingsManager, ProgramSettingsManager>();
            container.GetContainer().RegisterDelegate<IInteractivityService>(_ => null);
            container.RegisterManySingleton<DigitizerSettingsViewModel>(typeof(ISettingsProvider), typeof(DigitizerSettingsViewModel));
            container.Resolve<ISettingsManager>();
            app.StartupCommand.Execute(null);
            return container;
        }

        [Fact]
        public void WhatARunSavesIsReadAtTheNextStartFromTheUsersAndTheWorkgroupsSettingsFiles()
        {
            var root = Path.Combine(Path.GetTempPath(), "RenletecStart", Guid.NewGuid().ToString("N"));
            var first = Start(root);
            var page = first.Resolve<DigitizerSettingsViewModel>();
            Assert.Equal(MeasurementOrder.Auto, page.Settings.Order);
            var manager = first.Resolve<ISettingsManager>();
            page.Settings.Order = MeasurementOrder.RightLeft;
            manager.SetFolder(@"\\server\reports", AppFolder.ReportsWorkgroup);
            manager.Save();

            Assert.True(File.Exists(Path.Combine(root, "user", ProgramService.kSettingsFileName)));
            Assert.True(File.Exists(Path.Combine(root, "app", ProgramService.kSettingsFileName)));
            var next = Start(root);
            Assert.Equal(MeasurementOrder.RightLeft, next.Resolve<DigitizerSettingsViewModel>().Settings.Order);
            Assert.Equal(@"\\server\reports", next.Resolve<ISettingsManager>().GetFolder(AppFolder.ReportsWorkgroup));
            Assert.Equal(Products.Guids.TaltefenSE, next.Resolve<IApplicationService>().ProductID);
            Directory.Delete(root, true);
        }

        /// <summary>
        /// The program's folder as the build leaves it: the module catalog the App builds over its
        /// module folders finds every module part there.
        /// </summary>
        [Fact]
        public void TheModuleCatalogFindsEveryModulePartInTheProgramsModuleFolders()
        {
            var tests = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var program = Path.Combine(tests.Parent.Parent.Parent.Parent.Parent.FullName, "001_Renletec", "bin", tests.Parent.Name, tests.Name);
            Assert.Equal(
                new[]
                {
                    "Data flow", "Standalone DAL", "Hardware manager", "Library browser", "Compact view module", "Digitizer",
                    "Engine settings", "MillCenter client", "Print", "Remote control", "Viewer", "Kobra", "PedCAD", "RSscan",
                    "VSpike",
                },
                Modules(Path.Combine(program, "Modules2")));
            Assert.Equal(
                new[] { "Brarivan DX format", "COSINOS ORTHOCalc DX format", "mmOrthosoft DX format", "Renrotor DX format" },
                Modules(Path.Combine(program, "Exchange")));
        }

        private static string[] Modules(string folder)
        {
            var catalog = new DirectoryModuleCatalog { ModulePath = folder };
            catalog.Initialize();
            return catalog.Modules.Select(m => m.ModuleName).ToArray();
        }
    }
}
