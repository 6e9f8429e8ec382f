/*
 * Exercises the Prism-based shell pieces: module startup and shutdown hooks driven through the
 * application service, shutdown requests that handlers can veto, settings saving across every
 * registered provider, command groups refreshed by name prefix, sort-hinted region views and
 * dialog result codes. CreateContainer builds a DryIoc container, makes it Prism's container
 * locator and registers one HiveAppService backed by a flush-counting hive, so modules and
 * settings managers resolve the same application service. Small fakes record calls and counts so
 * each test can assert the order things happened in.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using DryIoc;
using Prism.Commands;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Prism.Services.Dialogs;
using Renletec.Common.Prism;
using Renletec.Common.Prism.Commands;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Modularity;
using Renletec.Common.Prism.Regions;
using Renletec.Common.Prism.Services;
using Renletec.Common.Services;
using Xunit;
using DialogResult = Renletec.Common.Prism.Interactivity.DialogResult;

namespace Renletec.Tests
{
    public class CommonPrismTests
    {
        [Fact]
        public void ModulesOfEveryCatalogRunTheirStartupAndShutdownHooksInLoadOrder()
        {
            var container = CreateContainer();
            // HookLog is a singleton so both modules append to the one list the assertion reads.
            container.RegisterSingleton<HookLog>();
            // Each module sits in its own catalog, and the expected log has Scanner before Mill in
            // both phases, following the order the catalogs were added.
            var catalog = new AggregateModuleCatalog();
            catalog.Catalogs.Add(new ModuleCatalog { Items = { new Info(typeof(ScannerModule)) } });
            catalog.Catalogs.Add(new ModuleCatalog { Items = { new Info(typeof(MillModule)) } });

            new ModuleManager(catalog, container).Run();
            var app = container.Resolve<IApplicationService>();
            // The start lines come from executing StartupCommand and the stop lines from Shutdown.
            // The expected list has every module's start before any stop.
            app.StartupCommand.Execute(null);
            app.Shutdown();

            Assert.Equal(new[] { "Scanner start", "Mill start", "Scanner stop", "Mill stop" }, container.Resolve<HookLog>().Lines);
            Assert.True(app.IsShuttingDown);
        }

        [Fact]
        public void AVetoedShutdownRequestLeavesTheApplicationRunning()
        {
            var app = new HiveAppService();
            bool unsavedWork = true;
            // The handler reads unsavedWork each time it is raised, so changing the local between
            // the two requests flips the veto without subscribing again.
            app.ShutdownRequest += (s, e) => e.Cancel = unsavedWork;
            // A cancelled request returns false and leaves IsShuttingDown false, and an
            // uncancelled one returns true and sets it.
            Assert.False(app.RequestShutdown());
            Assert.False(app.IsShuttingDown);

            unsavedWork = false;
            Assert.True(app.RequestShutdown());
            Assert.True(app.IsShuttingDown);
        }

        [Fact]
        public void SavingSettingsSavesEveryProviderFlushesTheHivesAndTellsListeners()
        {
            var container = CreateContainer();
            var first = new Provider();
            // Only the second provider returns true from Save, and the manager is expected to call
            // OnRestart once.
            var second = new Provider { Restart = true };
            container.GetContainer().RegisterDelegate<ISettingsProvider>(_ => first);
            // Both delegates are registered for ISettingsProvider, and the manager is expected to
            // save each of them once.
            container.GetContainer().RegisterDelegate<ISettingsProvider>(_ => second);
            var aggregator = new EventAggregator();
            // The manager's UserSettings is cast to CountingHive below; it is the hive
            // CreateContainer gave the application service.
            var manager = new TestSettingsManager(container.Resolve<IApplicationService>(), aggregator);
            var published = new List<ISettingsManager>();
            // PublisherThread delivers the event inside Save, and the final true keeps a strong
            // reference to the method-group delegate.
            aggregator.GetEvent<SettingsChangedEvent>().Subscribe(published.Add, ThreadOption.PublisherThread, true);
            // The manager is marked dirty first so the test can see Save clear IsDirty.
            manager.SetDirty();

            Assert.True(manager.Save());

            Assert.Equal(1, first.Saved);
            Assert.Equal(1, second.Saved);
            Assert.Equal(1, ((CountingHive)manager.UserSettings).Flushes);
            Assert.False(manager.IsDirty);
            Assert.Equal(new ISettingsManager[] { manager }, published);
            Assert.Equal(1, manager.Restarts);
        }

        [Fact]
        public void AFailingProviderDoesNotStopTheOthersButTheSaveReportsItAndTellsNoListener()
        {
            var container = CreateContainer();
            // Save on this provider throws Fail before counting. The test expects the manager to
            // carry on with the other provider and flush the hive, then throw an
            // AggregateException holding exactly that exception, and publish no
            // SettingsChangedEvent.
            var failing = new Provider { Fail = new InvalidOperationException("disk full") };
            var other = new Provider();
            container.GetContainer().RegisterDelegate<ISettingsProvider>(_ => failing);
            container.GetContainer().RegisterDelegate<ISettingsProvider>(_ => other);
            var aggregator = new EventAggregator();
            var manager = new TestSettingsManager(container.Resolve<IApplicationService>(), aggregator);
            int published = 0;
            aggregator.GetEvent<SettingsChangedEvent>().Subscribe(m => published++, ThreadOption.PublisherThread, true);

            var error = Assert.Throws<AggregateException>(() => manager.Save());

            Assert.Same(failing.Fail, error.InnerExceptions.Single());
            Assert.Equal(1, other.Saved);
            Assert.Equal(1, ((CountingHive)manager.UserSettings).Flushes);
            Assert.Equal(0, published);
        }

        [Fact]
        public void CommandGroupsAreRefreshedByNamePrefixOnTheCapturedContext()
        {
            // QueueContext holds posted callbacks until RunAll, so notifications raised through it
            // stay invisible until the queue is drained.
            var context = new QueueContext();
            var commands = new DelegateCommandManager { SyncContext = context };
            var raised = new List<string>();
            foreach (var name in new[] { "FileOpen", "FileSave", "EditCopy" })
            {
                var command = commands.RegisterCommand(name, new DelegateCommand(() => { }));
                // name is the foreach variable, which C# gives each iteration its own copy of, so
                // each handler logs its own command's name.
                command.CanExecuteChanged += (s, e) => raised.Add(name);
            }

            // The prefix "File" matches FileOpen and FileSave but not EditCopy, and nothing runs
            // until the context is drained.
            commands.RaiseCanExecuteChanged("File");
            Assert.Empty(raised);
            context.RunAll();
            Assert.Equal(new[] { "FileOpen", "FileSave" }, raised);

            // With no SyncContext the notifications are raised inline, and a null prefix covers
            // every command, in registration order.
            commands.SyncContext = null;
            commands.RaiseCanExecuteChanged(null);
            Assert.Equal(new[] { "FileOpen", "FileSave", "FileOpen", "FileSave", "EditCopy" }, raised);
            // A name that is already registered is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => commands.RegisterCommand("EditCopy", new DelegateCommand(() => { })));
        }

        [Fact]
        public void ZoneRegionKeepsViewsInSortHintOrderAndReportsABatchAsOneReset()
        {
            var region = new ZoneRegion { Name = "renletec://shell/tools/main" };
            var events = new List<NotifyCollectionChangedAction>();
            region.Views.CollectionChanged += (s, e) => events.Add(e.Action);
            var late = new UnsortedView();
            var second = new SecondView();
            var first = new FirstView();
            var alsoFirst = new FirstView();

            // late has no ViewSortHint and is added outside the batch, which produces the single
            // Add event.
            region.Add(late);
            // Adds between BeginEdit and EndEdit raise no events of their own; EndEdit reports the
            // batch as one Reset.
            region.BeginEdit();
            region.Add(second, "second");
            region.Add(first);
            region.Add(alsoFirst);
            region.EndEdit();

            // Hint "01" sorts before "02" and the view without a hint comes last even though it
            // was added first. The two views with the same hint keep their insertion order.
            Assert.Equal(new object[] { first, alsoFirst, second, late }, region.Views);
            Assert.Equal("Add Reset", string.Join(" ", events));
            // Adding under the name "second", which is already taken, throws
            // InvalidOperationException, and the count below shows the failed add left four views.
            Assert.Throws<InvalidOperationException>(() => region.Add(new FirstView(), "second"));
            Assert.Equal(4, region.Views.Count());
            // Activating a view that is not in the region throws ArgumentException.
            Assert.Throws<ArgumentException>(() => region.Activate(new FirstView()));
        }

        [Fact]
        public void ViewsThatTieUnderTheSortAreAllKeptInInsertionOrder()
        {
            // Both RankedViews keep the default Rank 0, so they compare equal. The expected order
            // requires the collection to keep them in insertion order, with "Tools" last as added.
            var views = new FastViewsCollection();
            var first = new RankedView();
            var second = new RankedView();
            views.Add(first);
            views.Add(second);
            views.Add("Tools");

            Assert.Equal(new object[] { first, second, "Tools" }, views);
        }

        [Fact]
        public void DialogViewModelsEndWithTheCodesTheirCallersCompare()
        {
            var results = new List<IDialogResult>();
            var dialog = new ParamsDialog();
            dialog.RequestClose += results.Add;
            var parameters = new DialogParameters();
            // The title travels in the dialog parameters, and the Title assertion shows the view
            // model takes it from them when opened.
            parameters.SetTitle("Import");
            dialog.OnDialogOpened(parameters);

            // In the results, ButtonResult.OK is expected to carry ResultFlags.kYes, Cancel to
            // carry DialogResult.Cancel and the raw code 6 to carry DialogResult.Save, while the
            // first result also keeps ButtonResult.OK as its Result.
            dialog.Close(ButtonResult.OK);
            dialog.Close(ButtonResult.Cancel);
            dialog.Close(6);

            Assert.Equal("Import", dialog.Title);
            Assert.Equal(new[] { ResultFlags.kYes, DialogResult.Cancel, DialogResult.Save }, results.Select(r => r.Parameters.GetDialogResult(-1)));
            Assert.Equal(ButtonResult.OK, results[0].Result);
            // Showing the dialog through a new DialogRequest in this test process is expected to
            // return DialogResult.Cancel.
            Assert.Equal(DialogResult.Cancel, new DialogRequest().ShowDialog(dialog));
        }

        /// <summary>
        /// Makes a fresh container, sets it as ContainerLocator's extension, and registers one
        /// HiveAppService with a CountingHive for user settings as IApplicationService through a
        /// delegate that returns that same instance on every resolve.
        /// </summary>
        private static DryIocContainerExtension CreateContainer()
        {
            var container = new DryIocContainerExtension();
            ContainerLocator.SetContainerExtension(container);
            var app = new HiveAppService(userSettings: new CountingHive());
            container.GetContainer().RegisterDelegate<IApplicationService>(_ => app);
            return container;
        }

        /// <summary>
        /// Minimal module description: the name is the type's short name, ModuleType its
        /// assembly-qualified name, Ref null and OnDemand false.
        /// </summary>
        internal sealed class Info : IModuleInfo
        {
            public Info(Type type)
            {
                ModuleName = type.Name;
                ModuleType = type.AssemblyQualifiedName;
            }

            public string ModuleName { get; }

            public string ModuleType { get; }

            public string Ref => null;

            public bool OnDemand => false;
        }

        public sealed class HookLog
        {
            public List<string> Lines { get; } = new List<string>();
        }

        /// <summary>
        /// Each hook appends its line to the HookLog resolved from the module's Container.
        /// </summary>
        public sealed class ScannerModule : RenletecModule
        {
            protected override void OnApplicationStartup() => Container.Resolve<HookLog>().Lines.Add("Scanner start");

            protected override void OnApplicationShutdown() => Container.Resolve<HookLog>().Lines.Add("Scanner stop");
        }

        public sealed class MillModule : RenletecModule
        {
            protected override void OnApplicationStartup() => Container.Resolve<HookLog>().Lines.Add("Mill start");

            protected override void OnApplicationShutdown() => Container.Resolve<HookLog>().Lines.Add("Mill stop");
        }

        /// <summary>
        /// Counts OnRestart calls so a test can see whether a provider's restart answer reached the
        /// manager.
        /// </summary>
        internal sealed class TestSettingsManager : SettingsManager
        {
            public TestSettingsManager(IApplicationService appService, IEventAggregator eventAggregator) : base(appService, eventAggregator)
            {
            }

            public int Restarts { get; private set; }

            protected override void OnRestart() => Restarts++;
        }

        /// <summary>
        /// Save throws Fail when it is set; otherwise it counts the call and returns Restart. Load
        /// does nothing.
        /// </summary>
        private sealed class Provider : ISettingsProvider
        {
            public bool Restart;
            public Exception Fail;
            public int Saved;

            public void Load(ISettingsManager manager)
            {
            }

            public bool Save(ISettingsManager manager)
            {
                if (Fail != null)
                {
                    throw Fail;
                }

                Saved++;
                return Restart;
            }
        }

        /// <summary>
        /// Stores nothing. Reads return the given default, existence checks and deletes report
        /// false, and only Flush calls are counted.
        /// </summary>
        private sealed class CountingHive : ISettingsHive
        {
            public int Flushes;

            public void Write<T>(string valueKey, string valueName, T value)
            {
            }

            public T Read<T>(string valueKey, string valueName, T defaultValue) => defaultValue;

            public bool ValueExists(string valueKey, string valueName) => false;

            public void Flush() => Flushes++;

            public bool DeleteKey(string valueKey) => false;

            public bool DeleteValue(string valueKey, string valueName) => false;
        }

        /// <summary>
        /// Post queues the callback instead of running it. RunAll drains the queue on the calling
        /// thread, including anything posted while it drains.
        /// </summary>
        private sealed class QueueContext : SynchronizationContext
        {
            private readonly Queue<Action> m_queue = new Queue<Action>();

            public override void Post(SendOrPostCallback d, object state) => m_queue.Enqueue(() => d(state));

            public void RunAll()
            {
                while (m_queue.Count > 0)
                {
                    m_queue.Dequeue()();
                }
            }
        }

        /// <summary>
        /// Exposes both EndDialog overloads, one taking a ButtonResult and one taking a raw int
        /// code.
        /// </summary>
        private sealed class ParamsDialog : DialogViewModel
        {
            public void Close(ButtonResult result) => EndDialog(result);

            public void Close(int result) => EndDialog(result);
        }

        private sealed class RankedView : IComparable
        {
            public int Rank { get; set; }

            /// <summary>
            /// Compares by Rank only and casts its argument to RankedView.
            /// </summary>
            public int CompareTo(object obj) => Rank.CompareTo(((RankedView)obj).Rank);
        }

        /// <summary>
        /// Sort hints "01" and "02" put FirstView ahead of SecondView.
        /// </summary>
        [ViewSortHint("01")]
        private sealed class FirstView
        {
        }

        [ViewSortHint("02")]
        private sealed class SecondView
        {
        }

        /// <summary>
        /// Carries no sort hint.
        /// </summary>
        private sealed class UnsortedView
        {
        }
    }
}
