/*
 * Exercises the single-file data layer through the same service interfaces the program resolves.
 * Each test builds one or more stores with Start, each in its own container and temporary folder.
 * The Store helper creates clients, orders and measurements together with their photo, geometry or
 * data bytes, and saves them through the services. The tests then check loading, searching,
 * copying, merging, branching, deleting, production workflows and exchange between two stores.
 * Start also records each store, so Dispose can shut down its application and remove its folder
 * after the test. ContainerLocator is process-wide, so it holds the container of the most recently
 * started store.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Renletec.Common.Params;
using Renletec.Common.Prism.Services;
using Renletec.Common.Xml;
using Renletec.DAL;
using Renletec.DAL.Models;
using Renletec.DAL.Services;
using Renletec.DAL.SingleFile;
using RalmeLor.Services;
using Xunit;

namespace Renletec.Tests
{
    public class DalSingleFileTests : IDisposable
    {
        private readonly List<Store> m_stores = new List<Store>();

        public DalSingleFileTests()
        {
            // xUnit creates a new instance of the class for each test, so the schema folder under
            // the test output is set before any Start in that test.
            XsdPathResolver.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema"));
        }

        /// <summary>
        /// xUnit calls this after each test; every store the test started is shut down before its
        /// temporary folder is removed.
        /// </summary>
        public void Dispose()
        {
            foreach (var store in m_stores)
            {
                store.App.Shutdown();
                // The Exists check skips a folder that was never created, which Directory.Delete
                // would otherwise reject with an exception.
                if (Directory.Exists(store.App.TempFolder))
                {
                    Directory.Delete(store.App.TempFolder, true);
                }
            }
        }

        [Fact]
        public void AClientWithPhotoIsSavedFoundAndLoadedBack()
        {
            var store = Start();
            // Saved with photo bytes 1, 2, 3 and no birth date.
            var client = store.NewClient("Jana", "Novak", null, 1, 2, 3);

            // A separate instance is loaded, so the assertions check what was stored rather than
            // the object that was saved.
            var loaded = InstanceOf<ClientEntity>.Create();
            store.Clients.Load(client.Uid, loaded);
            var photo = new MemoryStream();
            Assert.True(store.Clients.LoadPhoto(client.Uid, photo));
            Assert.Equal(new byte[] { 1, 2, 3 }, photo.ToArray());
            Assert.Equal("Novak", loaded.LastName);
            Assert.Null(loaded.Birthdate);
            // A freshly loaded entity has no pending changes.
            Assert.False(loaded.IsDirty);
            // Saving the client has nonetheless left the dataset as a whole dirty.
            Assert.True(store.Resolve<IDatasetManager>().IsDirty);
            // The shoe size list already holds 30 entries in a new store, none of which the test
            // added.
            Assert.Equal(30, store.Resolve<IListDAService>().LoadList(ListType.ShoeSize).FetchCount());
        }

        [Fact]
        public void APhotoAndAGeometryAreLoadedIntoAStreamThatCannotSeek()
        {
            var store = Start();
            var client = store.NewClient("Jana", "Novak", null, 1, 2, 3);
            var order = store.NewOrder(client, "Insole", 7, 8);

            // GZipStream in compress mode cannot seek or be read, so both loads must write their
            // bytes strictly in sequence; both go into the same stream.
            using (var packed = new GZipStream(new MemoryStream(), CompressionMode.Compress))
            {
                Assert.True(store.Clients.LoadPhoto(client.Uid, packed));
                Assert.True(store.Orders.LoadGeometry(order.Uid, packed));
            }
        }

        [Fact]
        public void AMeasurementIsIndexedAmongItsClientsOwnAndSizedOnce()
        {
            var store = Start();
            // Another client's measurement is saved first, so an index counted across all
            // measurements would give 1 rather than 0.
            store.NewMeasurement(store.NewClient("Jana", "Novak", null), 1);
            var client = store.NewClient("Petr", "Novak", null);
            store.NewMeasurement(client, 4, 2);

            var items = store.Resolve<IMeasurementDAService>().LoadMeasurements(client.Uid, null);
            // The first item of the second client's list must report index 0 among that client's
            // own measurements.
            Assert.Equal(0, items.IndexOf(items.FetchRange(0, 1).Single()));
            var locators = store.Resolve<IExchangeDAService3>().GetChangesForClient(client.Uid, ExchangeOptions.None).FetchRange(0, 10);
            // Only one locator carries a measurement uid, and its BlobSize is 2, the length of the
            // data 4, 2, counted once rather than doubled.
            Assert.Equal(2UL, locators.Single(l => l.UidMeasurement.HasValue).BlobSize);
        }

        [Fact]
        public void TheSearchFindsAStoredClientByNameAndBirthDate()
        {
            var store = Start();
            var client = store.NewClient("Jana", "Novak", new DateTime(1980, 5, 17));
            // A second client with the same names, differing only in birth year, must not match.
            store.NewClient("Jana", "Novak", new DateTime(1981, 5, 17));
            var search = store.Resolve<ISearchService2>();

            // The names are given in other letter cases and still match, and the 1981 client is
            // excluded by its date.
            var found = search.SearchClientIdentity("jana", "NOVAK", new DateTime(1980, 5, 17), null, false, null).FetchRange(0, 10);
            Assert.Equal(client.Uid, found.Single().Uid);
            // CreationUser is the operating system user who ran the save.
            Assert.Equal(Environment.UserName, found[0].CreationUser);
            // Given the found client's uid as the fifth argument, the same search returns nothing,
            // so that uid is left out of the results.
            Assert.Equal(0, search.SearchClientIdentity("Jana", "Novak", new DateTime(1980, 5, 17), client.Uid, false, null).FetchCount());
        }

        [Fact]
        public void AnOrderIsSavedWithItsGeometryListedCopiedAndDeleted()
        {
            var store = Start();
            var order = store.NewOrder(store.NewClient("Jana", "Novak", null), "Insole", 7, 8);

            // Copying with all flags appends the suffix to the order's kind and carries the
            // geometry 7, 8 over to the copy.
            var copy = store.Orders.Copy(order.Uid, CopyOrderFlags.All, "Copy");
            var list = store.Orders.LoadClientOrders(order.UidClient, null);
            // The kinds are sorted before comparing, since the list's order is not what is being
            // tested.
            Assert.Equal(new[] { "Insole", "Insole Copy" }, list.FetchRange(0, 10).Select(o => o.Kind).OrderBy(k => k));
            var geometry = new MemoryStream();
            Assert.True(store.Orders.LoadGeometry(copy, geometry));
            Assert.Equal(new byte[] { 7, 8 }, geometry.ToArray());

            Assert.True(store.Orders.Delete(copy));
            Assert.False(store.Orders.Exists(copy));
            // The list was fetched before the delete and now counts 1, so it reflects the store's
            // current state, not a snapshot.
            Assert.Equal(1, list.FetchCount());
        }

        [Fact]
        public void AProductionIsStartedListedReprioritisedReproducedAndCancelled()
        {
            var store = Start();
            var order = store.NewOrder(store.NewClient("Jana", "Novak", null), "Insole");
            var workflows = store.Resolve<IWorkflowDAService2>();
            var productions = store.Resolve<IProductionDAService>();
            // The mill center workflow is looked up by its key among all loaded workflows.
            var millCenter = workflows.LoadWorkflows()[DatabaseParams.MillCenterClientWF];

            // Starts a production with a one-byte mill mesh, byte 5.
            var uid = workflows.StartProduction(millCenter, order.Uid, XmlFactory.CreateDocument("ProductionParams"), new MemoryStream(new byte[] { 5 }), false);
            // Raising the priority gives the production a priority of 1.
            productions.ChangePriority(uid, true);
            var item = productions.LoadOrderProductions(order.Uid, null).FetchRange(0, 10).Single();
            Assert.Equal(1, item.Priority);
            Assert.Equal("WaitingToMachining", store.Resolve<WorkflowManager>().StateResources[item.State].DisplayName);
            // The export for that mill center and state has BlobSize 1, the mesh's length.
            var export = store.Resolve<IExchangeDAService3>().GetMillCenterProductions(millCenter.Uid, item.State, 0).FetchRange(0, 10).Single();
            Assert.Equal(order.UidClient, export.UidClient);
            Assert.Equal(1UL, export.BlobSize);

            // Reproducing gives a new production whose mill mesh is a copy of the original's
            // single byte.
            var again = workflows.Reproduce(millCenter, order.Uid, uid, false);
            var mesh = new MemoryStream();
            Assert.True(productions.LoadMillMesh(again, mesh));
            Assert.Equal(new byte[] { 5 }, mesh.ToArray());

            // Cancelling removes the original production's record, while the reproduced one
            // remains.
            workflows.CancelProduction(order.Uid, uid);
            Assert.False(productions.Exists(uid));
            // Finishing leaves the remaining production stored but no longer running; only
            // cancelling all of them afterwards brings the order's count to zero.
            workflows.FinishAllProductions(order.Uid);
            Assert.False(workflows.HasRunningProductions(order.Uid));
            workflows.CancelAllProductions(order.Uid);
            Assert.Equal(0, productions.LoadOrderProductions(order.Uid, null).FetchCount());
        }

        [Fact]
        public void MeasurementsAreSavedListedAndDeleted()
        {
            var store = Start();
            var client = store.NewClient("Jana", "Novak", null);
            var measurement = store.NewMeasurement(client, 4, 2);

            // The measurement service is resolved once and reused for listing, loading and
            // deleting.
            var service = store.Resolve<IMeasurementDAService>();
            Assert.Equal(measurement.Uid, service.LoadMeasurements(client.Uid, null).FetchRange(0, 10).Single().Uid);
            var data = new MemoryStream();
            Assert.True(service.LoadData(measurement.Uid, data));
            Assert.Equal(new byte[] { 4, 2 }, data.ToArray());

            Assert.True(service.Delete(measurement.Uid));
            // After the delete, the client's list is empty.
            Assert.Equal(0, service.LoadMeasurements(client.Uid, null).FetchCount());
        }

        [Fact]
        public void GetChangesForClientAndImportMoveAClientWithOrdersAndMeasurementsToAnotherStore()
        {
            // Source and target are separate stores with separate folders; after the second Start,
            // ContainerLocator holds the target's container.
            var source = Start();
            var client = source.NewClient("Jana", "Novak", null, 9);
            var order = source.NewOrder(client, "Insole", 3);
            var measurement = source.NewMeasurement(client, 6);
            var target = Start();
            var exchange = target.Resolve<IExchangeDAService3>();

            // Each locator is handled by its kind: the measurement uid is checked first, then the
            // order uid, and any other locator is treated as the client itself.
            foreach (var locator in source.Resolve<IExchangeDAService3>().GetChangesForClient(client.Uid, ExchangeOptions.None).FetchRange(0, 10))
            {
                if (locator.UidMeasurement.HasValue)
                {
                    var m = InstanceOf<MeasurementEntity>.Create();
                    m.Load(locator.UidMeasurement.Value, source.Resolve<IMeasurementDAService>());
                    m.LoadData(source.Resolve<IMeasurementDAService>());
                    Assert.True(exchange.Import(m, m.Data, ConflictResolutionAction.Overwrite));
                }
                else if (locator.UidOrder.HasValue)
                {
                    var o = InstanceOf<OrderEntity>.Create();
                    var geometry = new MemoryStream();
                    source.Orders.Load(locator.UidOrder.Value, o);
                    source.Orders.LoadGeometry(o.Uid, geometry);
                    Assert.True(exchange.Import(o, geometry, null, ConflictResolutionAction.Overwrite));
                }
                else
                {
                    var c = InstanceOf<ClientEntity>.Create();
                    var photo = new MemoryStream();
                    source.Clients.Load(locator.UidClient, c);
                    source.Clients.LoadPhoto(c.Uid, photo);
                    // The imported client carries the stub birth date in place of the null one it
                    // was saved with.
                    c.Birthdate = SEDataConstants.kBirthdateStub;
                    Assert.True(exchange.Import(c, photo, ConflictResolutionAction.Overwrite));
                    // Importing the same client a second time throws ConstraintException, even
                    // with Overwrite.
                    Assert.Throws<ConstraintException>(() => exchange.Import(c, photo, ConflictResolutionAction.Overwrite));
                }
            }

            var imported = InstanceOf<ClientEntity>.Create();
            imported.Load(client.Uid, target.Clients);
            Assert.Equal("Novak", imported.LastName);
            Assert.Equal(order.Uid, target.Orders.LoadClientOrders(client.Uid, null).FetchRange(0, 10).Single().Uid);
            Assert.True(target.Resolve<IMeasurementDAService>().Exists(measurement.Uid));
            // Unlike an ordinary save, these imports leave the target dataset clean.
            Assert.False(target.Resolve<IDatasetManager>().IsDirty);
        }

        [Fact]
        public void AClientIsCopiedMergedAndDeletedWithWhatItOwns()
        {
            var store = Start();
            var source = store.NewClient("Jana", "Novak", null, 1);
            var order = store.NewOrder(source, "Insole");
            var measurement = store.NewMeasurement(source, 2);

            var copy = InstanceOf<ClientEntity>.Create();
            // Copy returns the new client's uid; the suffix is appended to the last name and the
            // photo goes with it.
            copy.Load(store.Clients.Copy(source.Uid, "Copy"), store.Clients);
            Assert.Equal("Novak Copy", copy.LastName);
            Assert.True(store.Clients.LoadPhoto(copy.Uid, new MemoryStream()));

            // Merging the original into the copy deletes the original and moves its order and
            // measurement to the copy.
            copy.Merge(source.Uid, store.Clients);
            Assert.False(store.Clients.Exists(source.Uid));
            var moved = InstanceOf<OrderEntity>.Create();
            store.Orders.Load(order.Uid, moved);
            Assert.Equal(copy.Uid, moved.UidClient);
            Assert.Equal(1, store.Resolve<IMeasurementDAService>().LoadMeasurements(copy.Uid, null).FetchCount());

            // Deleting the copy also removes the order and measurement it now owns; a second
            // delete of the same uid returns false.
            Assert.True(store.Clients.Delete(copy.Uid));
            Assert.False(store.Orders.Exists(order.Uid));
            Assert.False(store.Resolve<IMeasurementDAService>().Exists(measurement.Uid));
            Assert.False(store.Clients.Delete(copy.Uid));
        }

        [Fact]
        public void EntitiesThatFailToSaveKeepTheirChangesPending()
        {
            var store = Start();
            var client = store.NewClient("Jana", "Novak", null);
            var measurement = store.NewMeasurement(client, 1);
            // The order is reloaded into its own instance, so the change to Kind below leaves it
            // with pending changes.
            var order = InstanceOf<OrderEntity>.Create();
            store.Orders.Load(store.NewOrder(client, "Insole").Uid, order);
            client.LastName = "Kovac";
            measurement.Format = "stl";
            order.Kind = "Shoe";

            // The store is closed, as at shutdown: each save throws before anything is stored.
            store.Resolve<Renletec.DAL.SingleFile.Services.DatasetManager>().Dispose();

            // Each save against the disposed store throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => client.Save(store.Clients));
            Assert.Throws<InvalidOperationException>(() => measurement.Save(store.Resolve<IMeasurementDAService>()));
            Assert.Throws<InvalidOperationException>(() => order.Save(store.Orders));
            // After the failed saves, each entity still holds its pending changes.
            Assert.True(client.IsDirty);
            Assert.True(measurement.IsDirty);
            Assert.True(order.IsDirty);
        }

        [Fact]
        public void ABranchTakesOverTheOriginalsOrdersUnderItsOwnSource()
        {
            var store = Start();
            var source = store.NewClient("Jana", "Novak", null);
            var order = store.NewOrder(source, "Insole");
            var service = store.Resolve<IClientDAService2>();

            // The branch is created under source id BRANCH; afterwards the original no longer
            // exists and its order belongs to the branch.
            var branch = service.Branch(source.Uid, null, "BRANCH", true);
            var loaded = InstanceOf<ClientEntity>.Create();
            service.Load(branch, loaded);
            Assert.Equal("BRANCH", loaded.SourceId);
            Assert.False(service.Exists(source.Uid));
            Assert.Equal(order.Uid, store.Orders.LoadClientOrders(branch, null).FetchRange(0, 10).Single().Uid);
        }

        [Fact]
        public void UnknownEntitiesAreRefused()
        {
            var store = Start();
            var unknown = Guid.NewGuid();

            // Each unknown uid raises the not-found exception for the entity type that was asked
            // for.
            Assert.Throws<EntityNotFoundException<ClientEntity>>(() => store.Clients.Load(unknown, InstanceOf<ClientEntity>.Create()));
            Assert.Throws<EntityNotFoundException<ClientEntity>>(() => store.Clients.Copy(unknown, "Copy"));
            Assert.Throws<EntityNotFoundException<ClientEntity>>(() => store.Clients.Merge(unknown, store.NewClient("Jana", "Novak", null).Uid));
            Assert.Throws<EntityNotFoundException<ProductionEntity>>(() => store.Resolve<IProductionDAService>().ChangePriority(unknown, true));
            // A blank workflow with unknown uids still fails on the production lookup.
            Assert.Throws<EntityNotFoundException<ProductionEntity>>(() => store.Resolve<IWorkflowDAService2>().Reproduce(InstanceOf<Workflow>.Create(), unknown, unknown, true));
            // An unknown production yields the service's shared empty result, the same instance
            // every time.
            Assert.Same(store.Resolve<IExchangeDAService3>().EmptyChangesetResult, store.Resolve<IExchangeDAService3>().GetChangesForProduction(unknown, ExchangeOptions.None));
        }

        [Fact]
        public void TheContextManagerPublishesTheClientItLoadsThroughTheDataService()
        {
            var store = Start();
            var client = store.NewClient("Jana", "Novak", null);
            var events = new List<ContextManagerEventArgs>();
            // The subscription is made before the load, so the client event is captured.
            store.Resolve<IEventAggregator>().GetEvent<ContextManagerClientEvent>().Subscribe(events.Add);

            var context = store.Resolve<ContextManager>();
            Assert.True(context.LoadClient(client.Uid));
            Assert.Equal("Novak", context.Client.LastName);
            // Exactly one event is published, with action Load and the loaded client's uid.
            Assert.Equal(EntityAction.Load, events.Single().Action);
            Assert.Equal(client.Uid, events[0].UidEntity);
        }

        [Fact]
        public void OtherProductsGetNoSingleFileServices()
        {
            // For this product, the module registers none of the single-file services.
            var store = Start(Products.Guids.Taltefen);

            Assert.False(store.Container.IsRegistered<IClientDAService>());
            Assert.False(store.Container.IsRegistered<ISearchService2>());
        }

        /// <summary>
        /// A store as the program joins it: 011's registrations, the module's, the module's
        /// initialization and the application's startup command.
        /// </summary>
        internal Store Start(Guid? productID = null)
        {
            // A null product id is passed through unchanged; each store gets a uniquely named
            // temporary folder.
            var app = new HiveAppService(productID, Path.Combine(Path.GetTempPath(), "sf-" + Guid.NewGuid().ToString("N")));
            var container = new DryIocContainerExtension();
            // Replaces the process-wide container locator with this store's container.
            ContainerLocator.SetContainerExtension(container);
            // The delegate returns this one app for every resolve of IApplicationService.
            container.Instance.RegisterDelegate(typeof(IApplicationService), _ => app);
            container.RegisterSingleton<IEventAggregator, EventAggregator>();
            Renletec.DAL.Ioc.IocExtensions.RegisterTypes(container);
            var module = new SingleFileModule();
            module.RegisterTypes(container);
            module.OnInitialized(container);
            // The startup command runs last, after every registration and the module's
            // initialization are complete.
            app.StartupCommand.Execute(null);
            var store = new Store(container, app);
            // Recorded so that Dispose can clean it up.
            m_stores.Add(store);
            return store;
        }

        internal sealed class Store
        {
            public Store(DryIocContainerExtension container, HiveAppService app)
            {
                Container = container;
                App = app;
            }

            public DryIocContainerExtension Container { get; }

            public HiveAppService App { get; }

            /// <summary>
            /// Resolved from the container on each access rather than cached.
            /// </summary>
            public IClientDAService Clients => Resolve<IClientDAService>();

            public IOrderDAService Orders => Resolve<IOrderDAService>();

            public T Resolve<T>() => Container.Resolve<T>();

            public ClientEntity NewClient(string firstName, string lastName, DateTime? birthdate, params byte[] photo)
            {
                var client = InstanceOf<ClientEntity>.Create();
                // InitNew runs before the fields are set; an empty photo argument saves an empty
                // photo stream.
                client.InitNew();
                client.FirstName = firstName;
                client.LastName = lastName;
                client.Birthdate = birthdate;
                client.SetPhoto(new MemoryStream(photo));
                client.Save(Clients);
                return client;
            }

            public OrderEntity NewOrder(ClientEntity client, string kind, params byte[] geometry)
            {
                var order = InstanceOf<OrderEntity>.Create();
                // Ties the new order to the client's uid.
                order.InitNew(client.Uid);
                order.Kind = kind;
                // The geometry bytes are handed to Save together with the order itself.
                Orders.Save(order, new MemoryStream(geometry), null);
                return order;
            }

            public MeasurementEntity NewMeasurement(ClientEntity client, params byte[] data)
            {
                var measurement = InstanceOf<MeasurementEntity>.Create();
                measurement.InitNew(client.Uid);
                measurement.Format = "raw";
                // The data is written into the entity's own stream before the save stores it.
                measurement.Data.Write(data, 0, data.Length);
                measurement.Save(Resolve<IMeasurementDAService>());
                return measurement;
            }
        }
    }
}
