/*
 * Tests the mill center client. Its proxies answer client, order and production loads from
 * exported data rather than from the live store. It also keeps its settings in the user hive, and
 * the tests check which workflows count as center client workflows. Tests that need a store start
 * one through DalSingleFileTests. xUnit makes a new class instance per test and disposes it, so
 * each store is cleaned up after its test.
 */
using System;
using System.IO;
using Renletec.Common.Params;
using Renletec.Common.Xml;
using Renletec.DAL;
using Renletec.DAL.Orchestration;
using Renletec.DAL.Services;
using Renletec.MC.Common;
using Renletec.Module.MC.Client;
using Renletec.Module.MC.Client.Services;
using Renletec.Module.MC.Client.Utility;
using Xunit;

namespace Renletec.Tests
{
    /// <summary>
    /// The export's plain parts: ExportHelper and WorkflowListener hold WPF converters, and the
    /// view models are WPF's.
    /// </summary>
    public class MCClientTests : IDisposable
    {
        private readonly DalSingleFileTests m_stores = new DalSingleFileTests();

        public void Dispose() => m_stores.Dispose();

        [Fact]
        public void TheExportedSubscriberAndOrderLoadWholeUnderTheirOwnUidsOnly()
        {
            // The subscriber is read from a registration stream. Its city is changed after
            // reading, and the load below shows the proxy returns this object's current data.
            var subscriber = MillCenterRegistration.Create(McCommonTests.Registration()).Subscriber;
            subscriber.Address.City = "Augsburg";
            var clients = new ClientDAServiceProxy(subscriber);

            var client = InstanceOf<ClientEntity>.Create();
            // Load copies the subscriber into the given entity, address and creation info
            // included.
            clients.Load(subscriber.Uid, client);
            Assert.Equal("Muster", client.LastName);
            Assert.Equal("Augsburg", client.Address.City);
            Assert.Equal("anna", client.CreationInfo.CreationUser);
            // No photo is exported, so LoadPhoto returns false.
            Assert.False(clients.LoadPhoto(subscriber.Uid, new MemoryStream()));
            // Any uid but the subscriber's throws EntityException, and Exists is false for it.
            Assert.Throws<EntityException<ClientEntity>>(() => clients.Load(Guid.NewGuid(), client));
            Assert.False(clients.Exists(Guid.NewGuid()));

            var order = InstanceOf<OrderEntity>.Create();
            order.InitNew(subscriber.Uid);
            order.Kind = "Mill center order";
            order.DeliveryAddress.CompanyName = "Muster";
            // The subscriber's Id, "C1", is the creation user that the loaded order reads back
            // below.
            order.CreationInfo.SetCreation(subscriber.Id, "NA");
            var orders = new OrderDAServiceProxy(order);

            var loaded = InstanceOf<OrderEntity>.Create();
            orders.Load(order.Uid, loaded);
            Assert.Equal("Mill center order", loaded.Kind);
            Assert.Equal("Muster", loaded.DeliveryAddress.CompanyName);
            Assert.Equal("C1", loaded.CreationInfo.CreationUser);
            // A missing order throws EntityNotFoundException, unlike the client proxy's
            // EntityException.
            Assert.Throws<EntityNotFoundException<OrderEntity>>(() => orders.Load(Guid.NewGuid(), loaded));
        }

        [Fact]
        public void AnExportedProductionLoadsFromTheStoreUnderItsNewUidAsOneOfTheExportedOrder()
        {
            var store = m_stores.Start();
            var order = store.NewOrder(store.NewClient("Jana", "Novak", null), "Insole");
            var workflows = store.Resolve<IWorkflowDAService2>();
            var millCenter = workflows.LoadWorkflows()[DatabaseParams.MillCenterClientWF];
            // Starts a real production in the store with a one-byte mill mesh. uid is its id in
            // the store.
            var uid = workflows.StartProduction(millCenter, order.Uid, XmlFactory.CreateDocument("ProductionParams"), new MemoryStream(new byte[] { 5 }), false);
            var exported = InstanceOf<OrderEntity>.Create();
            exported.InitNew(Guid.NewGuid());
            exported.SourceId = "SUB";

            var productions = new ProductionDAServiceProxy(store.Resolve<IProductionDAService>(), exported);
            var newUid = Guid.NewGuid();
            // UidMap maps the id the export uses to the store's id, and loads look up through its
            // keys.
            productions.UidMap.Add(newUid, uid);

            var production = InstanceOf<ProductionEntity>.Create();
            productions.Load(newUid, production);
            // The loaded production carries the export's uid, the exported order's uid and its
            // SourceId. Its workflow still comes from the store.
            Assert.Equal(newUid, production.Uid);
            Assert.Equal(exported.Uid, production.UidOrder);
            Assert.Equal("SUB", production.SourceId);
            Assert.Equal(millCenter.Uid, production.UidWorkflow);
            var mesh = new MemoryStream();
            Assert.True(productions.LoadMillMesh(newUid, mesh));
            Assert.Equal(new byte[] { 5 }, mesh.ToArray());

            // The store's own uid is not one of the export's.
            Assert.False(productions.Exists(uid));
            Assert.False(productions.LoadMillMesh(uid, new MemoryStream()));
            Assert.Throws<EntityNotFoundException<ProductionEntity>>(() => productions.Load(uid, production));
        }

        [Fact]
        public void TheRegistrationAndTheExportOptionsAreKeptInTheUserSettings()
        {
            var app = new HiveAppService();
            var manager = new CommonPrismTests.TestSettingsManager(app, null);
            var settings = InstanceOf<MCClientSettings>.Create();
            // Empty settings load as no registration, the mill center client workflow and the Ask
            // action.
            settings.Load(manager);
            Assert.Null(settings.RegistrationInfo);
            Assert.Equal(DatabaseParams.MillCenterClientWF, settings.UidWorkflow);
            Assert.Equal(FillEmptySideAction.Ask, settings.FillSideAction);

            settings.RegistrationInfo = MillCenterRegistration.Create(McCommonTests.Registration());
            settings.ClientNameMode = ClientNameMode.Full;
            settings.SendEmail = true;
            // Save writes to the user hive, and a fresh settings object then reads the values back
            // from it.
            settings.Save(manager);
            var read = InstanceOf<MCClientSettings>.Create();
            read.Load(manager);
            Assert.Equal("Mill GmbH", read.RegistrationInfo.MillCenter.CompanyName);
            Assert.Equal("Muster", read.RegistrationInfo.Subscriber.LastName);
            Assert.Equal(ClientNameMode.Full, read.ClientNameMode);
            Assert.True(read.SendEmail);
            // A freshly loaded object has no unsaved changes.
            Assert.False(read.IsDirty);

            // A stored registration that no longer reads is none; no registration deletes it.
            app.UserSettings.Write(MillCenterConstants.kRegistrationKey, MillCenterConstants.kRegistrationValue, new byte[] { 1, 2, 3 });
            read.Load(manager);
            Assert.Null(read.RegistrationInfo);
            // Saving with no registration removes the stored value instead of writing an empty
            // one.
            read.Save(manager);
            Assert.False(app.UserSettings.ValueExists(MillCenterConstants.kRegistrationKey, MillCenterConstants.kRegistrationValue));
        }

        [Fact]
        public void OnlyTheCentersClientWorkflowsExportAndEachFromItsOwnInitialState()
        {
            var store = m_stores.Start();
            var workflows = store.Resolve<IWorkflowDAService2>().LoadWorkflows();
            var mill = workflows[DatabaseParams.MillCenterClientWF];
            var print = workflows[DatabaseParams.PrintCenterClientWF];

            // Both center client workflows are recognized, and each reports its own initial state.
            // The empty workflow counts as a PCS workflow and still has an initial PCC state.
            Assert.True(mill.IsPCCWorkflow());
            Assert.True(print.IsPCCWorkflow());
            Assert.Equal(50, mill.GetInitialPCCState());
            Assert.Equal(51, print.GetInitialPCCState());
            Assert.True(Workflow.Empty.IsPCSWorkflow());
            Assert.Equal(102, Workflow.Empty.GetInitialPCCState());
        }
    }
}
