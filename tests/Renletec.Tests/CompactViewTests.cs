/*
 * Drives the compact panels' view models against a store from DalSingleFileTests. Each test starts
 * a store, creates clients and orders in it, has the container make the view model, then loads
 * entities through ContextManager and checks how the panel follows. A recording Editor stands in
 * for the entity editor so tests can see which of its commands ran, and Dispose hands cleanup to
 * the DalSingleFileTests instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Prism.Commands;
using Prism.Events;
using Renletec.Common.Params;
using Renletec.Common.Xml;
using Renletec.DAL;
using Renletec.DAL.Models;
using Renletec.DAL.Services;
using Renletec.Infrastructure;
using Renletec.Module.CompactView.ViewModels;
using Xunit;

namespace Renletec.Tests
{
    /// <summary>
    /// The compact panels' view models over a single-file store, made by the container as the
    /// module makes them. The client panels (a WPF data provider) and the orders browsers (the
    /// shortcut service's key bindings) need PresentationCore and are not made here.
    /// </summary>
    public class CompactViewTests : IDisposable
    {
        /// <summary>
        /// xunit builds a new class instance for each test, so each test gets its own store helper,
        /// disposed through Dispose.
        /// </summary>
        private readonly DalSingleFileTests m_stores = new DalSingleFileTests();
        /// <summary>
        /// The editor records every command run during one test; Done accumulates in order.
        /// </summary>
        private readonly Editor m_editor = new Editor();

        public void Dispose() => m_stores.Dispose();

        [Fact]
        public void TheProductionsBrowserFollowsTheContextsOrderLoadsItsSelectionAndRaisesItsPriority()
        {
            var store = Start();
            var client = store.NewClient("Jana", "Novak", null);
            var insole = store.NewOrder(client, "Insole");
            var shoe = store.NewOrder(client, "Shoe");
            // insole gets two productions and shoe gets one.
            StartProductions(store, insole, insole, shoe);
            var context = store.Resolve<ContextManager>();
            var browser = Make(store, () => new ProductionsBrowserViewModel(m_editor, context, store.Resolve<IEventAggregator>(), null));

            // Loading the client with insole fills the browser with insole's two productions.
            Assert.True(context.Load(client.Uid, insole.Uid));
            var rows = browser.Productions.Cast<ProductionItem>().ToList();
            Assert.Equal(2, rows.Count);
            // Moving the view's current item to the second row sets the context's production to
            // that row.
            Assert.True(browser.Productions.MoveCurrentToPosition(1));
            Assert.Equal(rows[1].Uid, context.UidProduction);

            // The command refuses null and false. Executing it with true is expected to store
            // Priority 1 on the selected production, read back from the store below.
            Assert.False(browser.ChangePriorityCommand.CanExecute(null));
            Assert.False(browser.ChangePriorityCommand.CanExecute(false));
            browser.ChangePriorityCommand.Execute(true);
            var stored = store.Resolve<IProductionDAService>().LoadOrderProductions(insole.Uid, null).FetchRange(0, 10);
            Assert.Equal(1, stored.Single(p => p.Uid == rows[1].Uid).Priority);

            // Another order loaded into the context brings its productions, the first one loaded.
            Assert.True(context.LoadOrder(shoe.Uid));
            var row = browser.Productions.Cast<ProductionItem>().Single();
            Assert.Equal(shoe.Uid, row.UidOrder);
            Assert.Equal(row.Uid, context.UidProduction);

            // Starting a new client empties the browser.
            context.NewClient();
            Assert.Empty(browser.Productions.Cast<ProductionItem>());
        }

        [Fact]
        public void TheIdBarShowsTheLoadedClientAndOrderAndCatchesUpOnWhatChangedWhileHidden()
        {
            var store = Start();
            var client = store.NewClient("Jana", "Novak", null, 1);
            var order = store.NewOrder(client, "Insole");
            var context = store.Resolve<ContextManager>();
            var bar = Make(store, () => new LightIDViewModel(context, store.Resolve<IEventAggregator>(), null));
            var raised = new List<string>();
            bar.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            // Activation raises its own notification; clearing afterwards leaves only what loading
            // causes.
            bar.IsActive = true;
            raised.Clear();

            Assert.True(context.LoadClient(client.Uid));
            Assert.NotNull(context.LoadClientPhoto());
            // Loading a client while active raises only Client; the photo load adds nothing.
            Assert.Equal(new[] { "Client" }, raised);
            Assert.Equal("Novak", bar.Client.LastName);

            bar.IsActive = false;
            raised.Clear();
            // While the bar is inactive, loading an order raises nothing.
            Assert.True(context.LoadOrder(order.Uid));
            Assert.Empty(raised);
            bar.IsActive = true;
            // On reactivation the bar raises IsActive and then Order, catching up on the order
            // loaded while hidden.
            Assert.Equal(new[] { "IsActive", "Order" }, raised);
            Assert.Equal(order.Uid, bar.Order.Uid);
        }

        [Fact]
        public void TheOrderPanelOpensOnlyALoadedOrderOfALoadedClientAndNeedsAnEditor()
        {
            var store = Start();
            var order = store.NewOrder(store.NewClient("Jana", "Novak", null), "Insole");
            var context = store.Resolve<ContextManager>();
            var lists = store.Resolve<ListManager>();
            var panel = Make(store, () => new OrderCompactViewModel(context, store.Resolve<IEventAggregator>(), null, m_editor, lists));
            // With nothing loaded, OpenOrderCommand cannot execute.
            Assert.False(panel.OpenOrderCommand.CanExecute(null));

            Assert.True(context.Load(order.UidClient, order.Uid));
            Assert.True(panel.IsEditable);
            panel.OpenOrderCommand.Execute(null);
            panel.NewOrderCommand.Execute(null);
            // Both commands went through to the editor, in the order they were executed.
            Assert.Equal(new[] { "open", "new" }, m_editor.Done);
            // The same context, but with no editor and no aggregator, leaves NewOrderCommand
            // unable to execute.
            Assert.False(new OrderCompactViewModel(context, null, null, null, lists).NewOrderCommand.CanExecute(null));
        }

        [Fact]
        public void TheOrderPanelTellsItBecameEditableWhenAnOrderOfTheLoadedClientLoads()
        {
            var store = Start();
            var order = store.NewOrder(store.NewClient("Jana", "Novak", null), "Insole");
            var context = store.Resolve<ContextManager>();
            var panel = Make(store, () => new OrderCompactViewModel(context, store.Resolve<IEventAggregator>(), null, m_editor, store.Resolve<ListManager>()));
            Assert.True(context.LoadClient(order.UidClient));
            var raised = new List<string>();
            // The handler is attached after the client load, so it records only what loading the
            // order raises.
            panel.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            Assert.True(context.LoadOrder(order.Uid));
            Assert.Contains("IsEditable", raised);
        }

        /// <summary>
        /// A store whose event aggregator has no UI thread's context (xunit runs a test under its
        /// own), so the panels get the context's events as they are published.
        /// </summary>
        private DalSingleFileTests.Store Start()
        {
            SynchronizationContext.SetSynchronizationContext(null);
            return m_stores.Start();
        }

        /// <summary>
        /// The view model as the container makes it, subscribed to the context's events.
        /// </summary>
        private static T Make<T>(DalSingleFileTests.Store store, Func<T> create)
        {
            // The view model is registered under typeof(T) through a delegate, so Resolve makes it
            // by running create inside the container.
            store.Container.Instance.RegisterDelegate(typeof(T), _ => create());
            return store.Resolve<T>();
        }

        private static void StartProductions(DalSingleFileTests.Store store, params OrderEntity[] orders)
        {
            var workflows = store.Resolve<IWorkflowDAService2>();
            // Every production starts in the MillCenterClientWF workflow with an empty
            // ProductionParams document and a one-byte stream.
            var millCenter = workflows.LoadWorkflows()[DatabaseParams.MillCenterClientWF];
            foreach (var order in orders)
            {
                workflows.StartProduction(millCenter, order.Uid, XmlFactory.CreateDocument("ProductionParams"), new MemoryStream(new byte[] { 5 }), false);
            }
        }

        /// <summary>
        /// An entity editor of the kind the module is handed under a key: it records what it is
        /// asked to do.
        /// </summary>
        private sealed class Editor : IEntityEditor
        {
            public readonly List<string> Done = new List<string>();

            /// <summary>
            /// Each getter returns a new DelegateCommand that appends its verb to Done, so Done
            /// lists the commands in the order they ran.
            /// </summary>
            public ICommand OpenCommand => new DelegateCommand(() => Done.Add("open"));

            public ICommand NewCommand => new DelegateCommand(() => Done.Add("new"));

            public ICommand DeleteCommand => new DelegateCommand(() => Done.Add("delete"));

            public ICommand CopyCommand => new DelegateCommand(() => Done.Add("copy"));

            /// <summary>
            /// Commit always reports success.
            /// </summary>
            public bool CommitChanges() => true;
        }
    }
}
