/*
 * Checks the data file that the data flow saves and loads by driving the exchange writer and the
 * native-format reader directly. Each test takes a store from a DalSingleFileTests instance that
 * this class disposes. Save builds an export context over that store, collects the change locators
 * of the given clients, writes them into a memory stream and rewinds it. Reader resolves the
 * reader that the tests read the stream back with. The last test checks the settings pages
 * instead: it saves a station and an export folder that DataFlowSettings then reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prism.Ioc;
using RalmeLor.Module.DataFlow;
using RalmeLor.Module.DataFlow.Services;
using RalmeLor.Module.DataFlow.ViewModels.Settings;
using RalmeLor.Services;
using Rig.Interop.Resources;
using Renletec.Common.Params;
using Renletec.DAL;
using Renletec.DAL.Services;
using Renletec.Infrastructure;
using Xunit;

namespace Renletec.Tests
{
    /// <summary>
    /// The SE data file as the data flow's Save and Load handle it (their dialogs and messages
    /// need WPF): the store of 011's and 012's registrations, the native format and the import
    /// extension the file names.
    /// </summary>
    public class DataFlowTests : IDisposable
    {
        /// <summary>
        /// Owned by this test instance and released in Dispose; xUnit builds a new instance for
        /// every test and disposes it afterwards, so each test's stores are cleaned up once.
        /// </summary>
        private readonly DalSingleFileTests m_stores = new DalSingleFileTests();

        public void Dispose() => m_stores.Dispose();

        /// <summary>
        /// Writes the client's changes as SaveImpl does: through the proxy, with the station as
        /// source and the SE import extension.
        /// </summary>
        private static MemoryStream Save(DalSingleFileTests.Store store, string importExtension, params Guid[] clients)
        {
            // Only the client service goes through ClientDAServiceProxy, which the export test
            // below shows filling empty names and a missing birthdate with stubs; orders,
            // measurements and exchange come straight from the store.
            var context = new ExchangeContext
            {
                ClientDAService = new ClientDAServiceProxy(store.Clients),
                OrderDAService = store.Orders,
                MeasurementDAService = store.Resolve<IMeasurementDAService>(),
                ExchangeDAService = store.Resolve<IExchangeDAService3>(),
            };
            // SourceId and ImportExtension are written into the file's metadata; ReadArchiveInfo
            // returns them, and the load looks up the import context by that extension URI.
            var meta = ExchangeMetaData.Create(null);
            meta.SourceId = "ST1";
            meta.ImportExtension = importExtension;
            // Flattens the change locators of every listed client into one sequence for the
            // writer, taking FetchRange(0, 10) of each; that range covers the few records these
            // tests create per client.
            var locators = clients.SelectMany(uid => context.ExchangeDAService.GetChangesForClient(uid, ExchangeOptions.None).FetchRange(0, 10));
            var file = new MemoryStream();
            store.Resolve<IExchangeFormatWriter>().Write(file, locators, meta, context);
            // Rewinds the stream so ReadArchiveInfo and Read start at the first byte instead of at
            // the end where writing stopped.
            file.Position = 0;
            return file;
        }

        private static IExchangeFormatReader Reader(DalSingleFileTests.Store store)
        {
            // Resolves the reader registered under the native format URI as its key; tests call
            // ReadArchiveInfo and Read on the same instance and stream.
            return store.Container.Resolve<IExchangeFormatReader>(SharedContracts.NativeDXFormatUri);
        }

        [Fact]
        public void ASavedFileLoadsBackItsClientWithOrdersAndMeasurements()
        {
            var store = m_stores.Start();
            var client = store.NewClient("Jana", "", null, 1, 2);
            var order = store.NewOrder(client, "Insole", 3, 4);
            var measurement = store.NewMeasurement(client, 5);
            var file = Save(store, SEDataConstants.kImportExtensionUri, client.Uid);

            // LoadImpl: the file's extension gives the context, the store is cleared, the file
            // overwrites into it.
            var reader = Reader(store);
            var info = reader.ReadArchiveInfo(file);
            Assert.Equal(1u, info.Statistics.TotalClients);
            Assert.Equal("ST1", info.Metadata.SourceId);
            // Single throws unless exactly one registered extension has the file's URI, so this
            // step also proves that the saved extension is registered.
            var context = store.Container.Resolve<IEnumerable<IExchangeImportExtension>>().Single(e => e.Uri == info.Metadata.ImportExtension).CreateContext();
            context.ConflictResolution = new ExchangeConflictActions { ClientAction = ConflictResolutionAction.Overwrite, OrderAction = ConflictResolutionAction.Overwrite };
            // The store is emptied before reading, so everything asserted below can only have come
            // from the file.
            store.Resolve<IDatasetManager>().Clear();
            // The returned statistics name the last client and order that were read, and these
            // must match the Uids that were saved.
            var stats = reader.Read(file, context);

            Assert.Equal(client.Uid, stats.LastClient);
            Assert.Equal(order.Uid, stats.LastOrder);
            var loaded = InstanceOf<ClientEntity>.Create();
            loaded.Load(client.Uid, store.Clients);
            Assert.Equal("Jana", loaded.FirstName);
            // The empty last name comes back empty, so the stub that the export proxy shows is not
            // what the loaded client holds.
            Assert.Equal("", loaded.LastName);
            var photo = new MemoryStream();
            Assert.True(store.Clients.LoadPhoto(client.Uid, photo));
            // The bytes 1, 2 passed to NewClient come back as the photo, and 3, 4 and 5 below come
            // back as the order's geometry and the measurement's data.
            Assert.Equal(new byte[] { 1, 2 }, photo.ToArray());
            Assert.Equal("Insole", store.Orders.LoadClientOrders(client.Uid, null).FetchRange(0, 10).Single().Kind);
            var geometry = new MemoryStream();
            Assert.True(store.Orders.LoadGeometry(order.Uid, geometry));
            Assert.Equal(new byte[] { 3, 4 }, geometry.ToArray());
            var data = new MemoryStream();
            Assert.True(store.Resolve<IMeasurementDAService>().LoadData(measurement.Uid, data));
            Assert.Equal(new byte[] { 5 }, data.ToArray());
        }

        [Fact]
        public void TheExportProxyFillsEmptyNamesAndBirthdateWithoutMakingTheClientDirty()
        {
            var store = m_stores.Start();
            var client = store.NewClient("", "", null);

            var exported = InstanceOf<ClientEntity>.Create();
            // The client is loaded through the proxy, not store.Clients; IsDirty staying false
            // shows that the stub values do not count as edits.
            exported.Load(client.Uid, new ClientDAServiceProxy(store.Clients));
            Assert.Equal(SEDataConstants.kFirstNameStub, exported.FirstName);
            Assert.Equal(SEDataConstants.kLastNameStub, exported.LastName);
            Assert.Equal(SEDataConstants.kBirthdateStub.Date, exported.Birthdate);
            Assert.False(exported.IsDirty);
        }

        /// <summary>
        /// What ValidateImportFile refuses: more than one client, an extension nobody registered,
        /// a zip that is no file of this format.
        /// </summary>
        [Fact]
        public void TheFileInformationShowsWhatTheLoadRefuses()
        {
            var store = m_stores.Start();
            var reader = Reader(store);
            // ReadArchiveInfo accepts a file with two clients and reports both, so the refusal can
            // only rest on this count.
            var twoClients = Save(store, SEDataConstants.kImportExtensionUri, store.NewClient("Jana", "Novak", null).Uid, store.NewClient("Eva", "Novak", null).Uid);
            Assert.Equal(2u, reader.ReadArchiveInfo(twoClients).Statistics.TotalClients);

            // An unregistered extension URI is written and read back unchanged; only the lookup
            // among the registered extensions finds nothing.
            var unknown = reader.ReadArchiveInfo(Save(store, "fifext://import/unknown", store.NewClient("Ida", "Novak", null).Uid)).Metadata.ImportExtension;
            Assert.DoesNotContain(store.Container.Resolve<IEnumerable<IExchangeImportExtension>>(), e => e.Uri == unknown);

            var zip = new MemoryStream();
            // A valid zip whose only entry is an empty client document, so the FileFormatException
            // comes from the content and not from the container.
            using (var pack = new ZipResourceAccessor(zip, leaveOpen: false))
            {
                pack.WriteResource("client/a.xml", new MemoryStream());
            }
            Assert.Throws<FileFormatException>(() => reader.ReadArchiveInfo(zip));
        }

        [Fact]
        public void TheSettingsPagesSetTheStationAndFolderTheDataFlowReads()
        {
            // Both pages and DataFlowSettings share this one manager, so what the pages save is
            // what the settings load.
            var manager = new CommonPrismTests.TestSettingsManager(new HiveAppService(), null);
            var general = new GeneralSettingsViewModel(manager, null);
            var folders = new FolderSettingsViewModel(manager, null);
            general.Load(manager);
            folders.Load(manager);
            general.StationID = "ST7";
            folders.Folders[AppFolder.DataExport].Value = @"D:\data";
            // Setting a page property marks the shared manager dirty before either page saves.
            Assert.True(manager.IsDirty);
            general.Save(manager);
            folders.Save(manager);

            var settings = InstanceOf<DataFlowSettings>.Create();
            settings.Load(manager);
            settings.SetDefaultIfInvalid();
            Assert.Equal("ST7", settings.StationID);
            Assert.Equal(@"D:\data", settings.Folder);

            // A blank station ID falls back to the edition's own.
            general.StationID = " ";
            general.Save(manager);
            // The settings object is loaded again; until then it still holds ST7 from the earlier
            // load.
            settings.Load(manager);
            settings.SetDefaultIfInvalid();
            Assert.Equal(SEDataConstants.kSourceID, settings.StationID);
        }
    }
}
