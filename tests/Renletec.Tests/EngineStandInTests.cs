using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BLToolkit.TypeBuilder;
using Renletec.DAL;
using Rig.Interop;
using Rig.Interop.Com;
using Rig.Interop.Core.Model;
using Xunit;

namespace Renletec.Tests
{
    /// <summary>
    /// The engine's managers on the native engine's stand-in (stubs/RigNative). They are process-wide,
    /// so each test ends them as the program does at its exit.
    /// </summary>
    public class EngineStandInTests : IDisposable
    {
        private readonly DalSingleFileTests m_stores = new DalSingleFileTests();

        public void Dispose()
        {
            DeviceManager.Current?.Dispose();
            ModelManager.Current?.Dispose();
            PluginManager.Current?.Dispose();
            m_stores.Dispose();
        }

        /// <summary>
        /// App.StartEngine's order without the renderer (it needs the shell's window), then OnExit's.
        /// The interactivity service loads PresentationFramework, so a plain object is registered in
        /// its place; the schema folder is set through 039's property binding, which loads
        /// PresentationCore, so it is not read back here.
        /// </summary>
        [Fact]
        public void TheEngineStartsInTheProgramsOrderAndEndsInTheReverseOrder()
        {
            var steps = new List<string>();
            EventHandler<ManagerStateEventArgs> plugins = (s, e) => steps.Add("plug-ins " + e.ManagerAvalibale);
            EventHandler<ManagerStateEventArgs> models = (s, e) => steps.Add("models " + e.ManagerAvalibale);
            PluginManager.ManagerStateChanged += plugins;
            ModelManager.ManagerStateChanged += models;
            try
            {
                var manager = PluginManager.CreateInstance();
                manager.PluginStateChanged += (s, e) => steps.Add(e.PluginName + " " + e.State);
                var service = new object();
                manager.RegisterClassFactory(new SingletonClassFactory(service, CommonTypenameConstants.COMMON_TYPENAME_INTERACTIVITY_SERVICE));
                var program = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                foreach (var folder in new[] { "Formats", "Devices", "Hardware", "Engine.Extensions" })
                {
                    manager.LoadPluginsFromFolder(Path.Combine(program, folder));
                }
                manager.StartPlugins();
                GeoFormatManager.Current.Initialize();
                OverlayManager.Current.Initialize();
                var modelManager = ModelManager.CreateInstance();
                modelManager.RegisterExtensions(manager);
                modelManager.SchemaFolder = Path.Combine(program, "Schema");
                Assert.Same(DeviceManager.CreateInstance(manager), DeviceManager.Current);

                var factory = (IGenericFactory)manager.GetClassFactory(FactoryClass.kClassGeneric, CommonTypenameConstants.COMMON_TYPENAME_INTERACTIVITY_SERVICE);
                Assert.Same(service, factory.createObject());
                Assert.Equal(PluginState.kPluginStarted, manager.Plugins.Single().State);
                Assert.Contains(FileFormats.kFormatLyr, GeoFormatManager.Current.Factories.Select(f => f.TypeName));
                Assert.Empty(OverlayManager.Current.Factories);

                DeviceManager.Current?.Dispose();
                ModelManager.Current?.Dispose();
                PluginManager.Current?.Dispose();
                Assert.Equal(
                    new[]
                    {
                        "plug-ins True", "Formats kPluginStarted", "models True",
                        "models False", "plug-ins False", "Formats kPluginLoaded", "Formats kPluginUnloaded",
                    },
                    steps);
                Assert.Empty(GeoFormatManager.Current.Factories);
            }
            finally
            {
                PluginManager.ManagerStateChanged -= plugins;
                ModelManager.ManagerStateChanged -= models;
            }
        }

        /// <summary>
        /// A scan put on a loaded order is saved with it, and the order loaded again hands it to a
        /// model through its format's reader, which the model exports as 024's STL export does.
        /// </summary>
        [Fact]
        public void AnOrdersSavedScanIsReadBackThroughItsFormat()
        {
            StartEngine();
            var store = m_stores.Start();
            var uidOrder = store.NewOrder(store.NewClient("Jana", "Novak", null), "Insole").Uid;
            var scan = new byte[] { 7, 1, 2, 3 };
            var order = Load(store, uidOrder);
            order.LeftGeometry.Format = FileFormats.kFormatLyr;
            order.LeftGeometry.Data.Write(scan, 0, scan.Length);
            order.Save(store.Orders);

            var loaded = Load(store, uidOrder);
            var mesh = new MemoryStream();
            using (var model = new DigiModel())
            {
                using (var reader = loaded.LeftGeometry.CreateGeoReader())
                {
                    model.ImportDigiData(reader);
                }
                using (var writer = GeoFormatManager.Current[FileFormats.kFormatStl].CreateWriter(mesh))
                {
                    model.ExportMesh(writer, MeshExportType.General);
                }
            }

            Assert.Equal(FileFormats.kFormatLyr, loaded.LeftGeometry.Format);
            Assert.Equal(scan, mesh.ToArray());
            Assert.False(loaded.RightGeometry.HasData);
        }

        /// <summary>A geometry in a format that no plug-in registers gets no reader.</summary>
        [Fact]
        public void AGeometryInAFormatNothingRegistersHasNoReader()
        {
            StartEngine();
            var geometry = InstanceOf<OrderGeometry>.Create();
            geometry.Format = "rig://format/xmodel1.1";
            geometry.Data.WriteByte(1);

            Assert.Throws<KeyNotFoundException>(() => geometry.CreateGeoReader());
        }

        private static void StartEngine()
        {
            PluginManager.CreateInstance().StartPlugins();
            GeoFormatManager.Current.Initialize();
            ModelManager.CreateInstance();
        }

        private static OrderEntity Load(DalSingleFileTests.Store store, Guid uidOrder)
        {
            var order = InstanceOf<OrderEntity>.Create();
            order.Load(uidOrder, store.Orders);
            order.LoadGeometry(store.Orders);
            return order;
        }
    }
}
