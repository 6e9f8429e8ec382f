/*
 * Tests shortcut commands over a small zone navigation, the unsaved-changes prompt of an entity
 * editor, and a folder settings page. Navigation keeps only a list of zones and the active one, so
 * shortcuts can switch zones without WPF. Editor is resolved from its own DryIoc container and
 * answers each confirmation request by executing one of the dialog's buttons. Folders edits two
 * folders through a test settings manager. Each test makes its own HiveAppService, so settings
 * written in one test never reach another.
 */
using System;
using System.Collections.Generic;
using Prism.Commands;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Renletec.Common.Params;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Services;
using Renletec.Infrastructure.Extensions;
using Renletec.DAL.Models;
using Renletec.Infrastructure.Interactivity.Accessibility;
using Renletec.Infrastructure.Interactivity.ViewModels;
using Xunit;

namespace Renletec.Tests
{
    public class InteractivityTests
    {
        [Fact]
        public void GlobalShortcutsRunTheCommandOfTheActiveZoneAndNavigationShortcutsSwitchZones()
        {
            var navigation = Navigation.Create("ClientZone", "OrderZone");
            var saved = new List<string>();
            // One switch command holds a command per zone and runs only the one registered for the
            // zone active at execution time.
            var save = new ShortcutSwitchCommand(navigation);
            save.RegisterCommand("ClientZone", new DelegateCommand(() => saved.Add("client")));

            new ShortcutNavigationCommand("ClientZone", navigation).Execute(null);
            // Run while ClientZone is active, so the registered command adds "client".
            save.Execute(null);
            new ShortcutNavigationCommand("OrderZone", navigation).Execute(null);
            // Run again with OrderZone active, which has no command registered, so nothing is
            // added.
            save.Execute(null);

            Assert.Equal("OrderZone", navigation.ActiveZone.ZoneID);
            Assert.Equal(new[] { "client" }, saved);
            // A second command for a zone that already has one is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => save.RegisterCommand("ClientZone", save));
        }

        [Fact]
        public void AZoneAwareShortcutReachesItsTargetOnlyInItsZonesWithItsOwnParameter()
        {
            var navigation = Navigation.Create("ClientZone", "OrderZone");
            navigation.RequestNavigate("OrderZone");
            var received = new List<object>();
            var target = new DelegateCommand<string>(p => received.Add(p), p => p == "order");
            // Made for ClientZone with no target yet, so CanExecute is false whatever parameter it
            // gets.
            var shortcut = new ShortcutZoneAwareCommand(navigation, "ClientZone");
            Assert.False(shortcut.CanExecute("order"));

            shortcut.SetTargetCommand(target, "order");
            // Once a target is set, CanExecute ignores its argument and asks the target with the
            // stored "order". It is still false here because OrderZone is active.
            Assert.False(shortcut.CanExecute(null));
            navigation.RequestNavigate("ClientZone");
            Assert.True(shortcut.CanExecute(null));
            // Execute ignores its argument too, so the target receives the stored "order" and not
            // "ignored".
            shortcut.Execute("ignored");

            Assert.Equal(new object[] { "order" }, received);
            // Built from a target and the navigation without naming a zone, this shortcut cannot
            // run while ClientZone is active.
            Assert.False(new ShortcutZoneAwareCommand(target, navigation).CanExecute("order"));
        }

        /// <summary>
        /// Each row gives the auto-save setting, the button the prompt answers with, whether
        /// leaving is allowed, and what the editor did. With auto-save on, navigating saves without
        /// asking, so the Cancel answer in the last row is never seen on navigation.
        /// </summary>
        [Theory]
        [InlineData(false, "Save", true, "save")]
        [InlineData(false, "Continue", true, "discard")]
        [InlineData(false, "Cancel", false, "")]
        [InlineData(true, "Cancel", true, "save")]
        public void AnEditorAsksBeforeLeavingUnsavedEditsUnlessTheUserSettingsSaveThem(bool autoSave, string answer, bool leaves, string done)
        {
            var app = new HiveAppService();
            app.UserSettings.Write("Common", "AutoSaveEntity", autoSave);
            var editor = Editor.Create(app, answer);

            Assert.Equal(leaves, editor.ConfirmNavigationRequest("OrderZone"));
            Assert.Equal(done, string.Join(",", editor.Done));
            // The prompt is skipped when auto-save is on, so the count is 0 with it and 1 without.
            Assert.Equal(autoSave ? 0 : 1, editor.Asked);

            // At shutdown the user is asked even with auto-save; Cancel keeps the program running.
            Assert.Equal(answer != "Cancel", app.RequestShutdown());
            // The shutdown prompt comes even with auto-save, so every row asks once more, going
            // from 0 to 1 or from 1 to 2. Only the Cancel rows keep the program running.
            Assert.Equal(autoSave ? 1 : 2, editor.Asked);
            // With the entity clean, navigating needs no prompt, so the count below stays where it
            // was.
            editor.Dirty = false;
            Assert.True(editor.ConfirmNavigationRequest("OrderZone"));
            Assert.Equal(autoSave ? 1 : 2, editor.Asked);
        }

        [Fact]
        public void FolderSettingsSaveOnlyTheFoldersTheUserChanged()
        {
            var app = new HiveAppService();
            var manager = new CommonPrismTests.TestSettingsManager(app, null);
            manager.SetFolder(@"D:\mill", AppFolder.MillImports);
            var folders = new Folders(manager);
            // Load copies the manager's current values into the page's folder entries.
            folders.Load(manager);
            Assert.Equal(@"D:\mill", folders.Folders[AppFolder.MillImports].Value);
            Assert.False(folders.RestoreDefaultCommand.CanExecute(AppFolder.ClientPhoto));

            // Restoring the default changes the MillImports entry. After it, the manager reports
            // unsaved changes.
            folders.RestoreDefaultCommand.Execute(AppFolder.MillImports);
            Assert.True(manager.IsDirty);
            // Another page changes a folder this one shows but did not change.
            manager.SetFolder(@"D:\elsewhere", AppFolder.ModelExport);
            // Save writes back only the entries the page changed. ModelExport therefore keeps the
            // value the other page set, not the one loaded here.
            folders.Save(manager);

            Assert.Equal(AppFolder.MillImports.ToDefaultFolder(), manager.GetFolder(AppFolder.MillImports));
            Assert.Equal(@"D:\elsewhere", manager.GetFolder(AppFolder.ModelExport));
            // Saving clears the entry's dirty flag.
            Assert.False(folders.Folders[AppFolder.MillImports].IsDirty);
        }

        /// <summary>
        /// What the shortcuts see of the program's zone navigation: the zones and the active one
        /// (the navigation service itself switches zones through WPF).
        /// </summary>
        private sealed class Navigation : IZoneNavigationService
        {
            private readonly List<INavigationZone> m_zones = new List<INavigationZone>();

            /// <summary>
            /// Each zone gets this navigation as its service. No zone is active until
            /// RequestNavigate is called.
            /// </summary>
            public static Navigation Create(params string[] zones)
            {
                var navigation = new Navigation();
                foreach (var zone in zones)
                {
                    navigation.m_zones.Add(new Zone(zone, navigation));
                }

                return navigation;
            }

            public IEnumerable<INavigationZone> Zones => m_zones;

            /// <summary>
            /// Find returns null for an unknown id. ContainsZone relies on that, and navigating to
            /// an unknown id clears the active zone.
            /// </summary>
            public INavigationZone this[string zoneID] => m_zones.Find(z => z.ZoneID == zoneID);

            public INavigationZone ActiveZone { get; private set; }

            public IRegionManager RegionManager => null;

            public IEnumerable<string> ScopedRegionManagerNames => new string[0];

            public IZoneNavigationContext CurrentContext => null;

            /// <summary>
            /// Scoped region managers and zone registration throw, so any call to them fails the
            /// test.
            /// </summary>
            public IRegionManager GetScopedRegionManager(string name) => throw new NotSupportedException();

            public INavigationZone RegisterZone(string zoneID, string displayName) => throw new NotSupportedException();

            public INavigationZone RegisterZone(string zoneID, string displayName, int displayOrder) => throw new NotSupportedException();

            public void RequestNavigate(string zoneID) => ActiveZone = this[zoneID];

            public bool ContainsZone(string zoneID) => this[zoneID] != null;

            private sealed class Zone : NavigationZone
            {
                public Zone(string zoneID, IZoneNavigationService navigationService) : base(zoneID, 0, navigationService)
                {
                }
            }
        }

        /// <summary>
        /// An editor of the kind the modules derive, made by the container as they are; its
        /// confirmation view answers with one of the dialog's buttons.
        /// </summary>
        private sealed class Editor : EntityEditorViewModel
        {
            /// <summary>
            /// Records each save or discard the editor performed, in order.
            /// </summary>
            public readonly List<string> Done = new List<string>();
            /// <summary>
            /// Starts dirty so that navigation prompts. The test clears it to check the path
            /// without a prompt.
            /// </summary>
            public bool Dirty = true;
            /// <summary>
            /// Counts the confirmation prompts raised, whether from navigation or from shutdown.
            /// </summary>
            public int Asked;

            public Editor(ContextManager context, IEventAggregator aggregator, IApplicationService app, ISettingsManager manager)
                : base(context, aggregator, null, app, manager)
            {
            }

            public static Editor Create(HiveAppService app, string answer)
            {
                // A new container per editor, made global before anything is resolved from it.
                var container = new DryIocContainerExtension();
                ContainerLocator.SetContainerExtension(container);
                container.Instance.RegisterDelegate(typeof(IApplicationService), _ => app);
                Renletec.DAL.Ioc.IocExtensions.RegisterTypes(container);
                var aggregator = new EventAggregator();
                var context = new ContextManager(null, null, null, null, null, app, null, aggregator);
                // The editor is built with a test settings manager over the same app. The
                // AutoSaveEntity value the test wrote to app.UserSettings is therefore the one the
                // editor sees.
                container.Instance.RegisterDelegate(typeof(Editor), _ => new Editor(context, aggregator, app, new CommonPrismTests.TestSettingsManager(app, null)));

                var editor = container.Resolve<Editor>();
                editor.ConfirmNavigateRequest.Raised += (s, e) =>
                {
                    editor.Asked++;
                    var dialog = (ConfirmNavigationViewModel)e.Data;
                    // The interaction's result comes from the closing dialog's result. Cancel is
                    // used when the close carries none.
                    dialog.RequestClose += r => e.Result = r.Parameters.GetDialogResult(DialogResult.Cancel);
                    // Any answer other than Save or Continue presses Cancel.
                    var button = answer == "Save" ? dialog.SaveCommand : answer == "Continue" ? dialog.ContinueCommand : dialog.CancelCommand;
                    button.Execute(null);
                };
                return editor;
            }

            protected override bool IsEntityDirty() => Dirty;

            /// <summary>
            /// Returning true reports a successful save, which lets the Save rows leave and shut
            /// down.
            /// </summary>
            protected override bool OnNavigateSave(bool isShutdown)
            {
                Done.Add("save");
                return true;
            }

            protected override void OnNavigateDiscard(bool isShutdown) => Done.Add("discard");
        }

        /// <summary>
        /// A folder page as the modules make one: it lists the folders it edits.
        /// </summary>
        private sealed class Folders : FolderSettingsViewModel
        {
            public Folders(ISettingsManager manager) : base(manager, null)
            {
                // Only these two folders belong to the page. ClientPhoto is not one of them, so
                // its restore command cannot execute.
                Folders.Add(AppFolder.MillImports, new FolderValue(this));
                Folders.Add(AppFolder.ModelExport, new FolderValue(this));
            }
        }
    }
}
