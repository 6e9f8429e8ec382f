/*
 * Tests the print module. The print dialog lists report templates from the personal and workgroup
 * folders, filtered by the level of the selected context and the user interface language. The data
 * collector fills report datasets from productions together with their order and client. Template
 * writes minimal report definitions with a language, a dataset, a subreport and a report id as
 * asked. Each test gets its own temporary report folder, which Dispose deletes along with the
 * stores.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Renletec.Common.Params;
using Renletec.Common.Xml;
using Renletec.DAL;
using Renletec.DAL.Models;
using Renletec.DAL.Services;
using Renletec.Infrastructure.Extensions;
using Renletec.LibraryBrowser;
using Renletec.Module.Print;
using Renletec.Module.Print.DataSources;
using Renletec.Module.Print.Services;
using Renletec.Module.Print.Utility;
using Renletec.Module.Print.ViewModels;
using Renletec.Services;
using Xunit;

namespace Renletec.Tests
{
    public class PrintTests : IDisposable
    {
        private readonly DalSingleFileTests m_stores = new DalSingleFileTests();
        /// <summary>
        /// A unique folder per test instance, created only when Template first writes into it.
        /// </summary>
        private readonly string m_root = Path.Combine(Path.GetTempPath(), "RenletecReports", Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            m_stores.Dispose();
            if (Directory.Exists(m_root))
            {
                Directory.Delete(m_root, true);
            }
        }

        [Fact]
        public void TheDialogListsTheFoldersTemplatesOfTheSourcesLevelInTheUserInterfaceLanguage()
        {
            var templates = Path.Combine(m_root, "Reports");
            // German Client, English English, Orders with no language and a Photo subreport, Swiss
            // German Productions, the image-set Photo, and Broken without a report id.
            Template(templates, "Client", "ClientDS", "de");
            Template(templates, "English", "ClientDS", "en");
            Template(templates, "Orders", "OrderDS", subreport: "Photo");
            Template(templates, "Productions", "ProductionDS", "de-CH");
            Template(templates, "Photo", "ImageCacheDS");
            Template(templates, "Broken", "ClientDS", withId: false);
            var app = new HiveAppService();
            var settings = new CommonPrismTests.TestSettingsManager(app, null);
            settings.SetFolder(templates, AppFolder.ReportsPersonal);
            // The workgroup folder does not exist, and the dialog still has to list the personal
            // templates.
            settings.SetFolder(Path.Combine(m_root, "none"), AppFolder.ReportsWorkgroup);
            var librarian = new LibraryService(app);
            ReportLibraryBrowser.Register(librarian, settings);

            var store = m_stores.Start();
            var order = store.NewOrder(store.NewClient("Jana", "Novak", null), "Insole");
            var context = store.Resolve<ContextManager>();
            Assert.True(context.Load(order.UidClient, order.Uid));
            // The program's version comes from its entry assembly, which a test run has none of.
            typeof(Renletec.Common.Prism.Services.ApplicationService).GetProperty("ProductVersion").SetValue(store.App, new Version(1, 4));
            var culture = Thread.CurrentThread.CurrentUICulture;
            // The UI culture belongs to the thread, so it is set to de-CH here and restored in
            // finally.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("de-CH");
            try
            {
                using (var dialog = new PrintViewModel(context, store.App, null, settings, librarian, false))
                {
                    // An order is selected: reports on clients and orders, in German or in no language.
                    Assert.Equal(new[] { "Client", "Orders" }, dialog.ReportResources.Select(r => r.ResourceName).OrderBy(n => n));
                    var orders = (ReportResource)dialog.ReportResources.Single(r => r.ResourceName == "Orders");
                    Assert.Equal(ReportType.Order, orders.ReportType);
                    Assert.Null(orders.Language);
                    // The subreport's name gets the .rdlc extension.
                    Assert.Equal("Photo.rdlc", orders.Subreports.Single().Uri);
                    Assert.Equal("Personal reports", orders.Library.LibraryName);

                    // Switching to the context's productions re-filters the list, so the de-CH
                    // Productions template now qualifies.
                    dialog.ReportItemsSource = ReportSource.ContextProductions;
                    Assert.Contains("Productions", dialog.ReportResources.Select(r => r.ResourceName));
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void ProductionsAreCollectedWithTheirOrderAndClientIntoTheReportRows()
        {
            var store = m_stores.Start();
            var client = store.NewClient("Jana", "Novak", new DateTime(1980, 5, 17), 1, 2);
            var order = store.NewOrder(client, "Insole");
            var workflows = store.Resolve<IWorkflowDAService2>();
            var millCenter = workflows.LoadWorkflows()[DatabaseParams.MillCenterClientWF];
            for (int i = 0; i < 2; i++)
            {
                // Two productions are started for the same order, each with a one-byte mesh.
                workflows.StartProduction(millCenter, order.Uid, XmlFactory.CreateDocument("ProductionParams"), new MemoryStream(new byte[] { 5 }), false);
            }

            var context = store.Resolve<ContextManager>();
            Assert.True(context.Load(client.Uid, order.Uid));
            // An order report on the order's productions names the order once.
            Assert.Equal(order.Uid, DataCollector.CreateLocatorList(context.OrderProductions, context, ReportType.Order).Single().UidOrder);
            var locators = DataCollector.CreateLocatorList(context.OrderProductions, context, ReportType.Production);
            // A production that is gone leaves no row.
            locators.Add(new ExchangeDataLocator { UidClient = client.Uid, UidOrder = order.Uid, UidProduction = Guid.NewGuid() });
            var data = new ProductionDS();
            string spool;
            using (var collector = new DataCollector(context))
            {
                // Initialize takes the app's temp folder and sets TempFolder. Disposing the
                // collector removes that spool folder, as checked below.
                collector.Initialize(store.App.TempFolder);
                spool = collector.TempFolder;

                // Collect returns the rows added: two, with the missing production skipped.
                Assert.Equal(2, collector.Collect(data, locators));
                // A locator carrying only a client adds no order rows.
                Assert.Equal(0, collector.Collect(new OrderDS(), new[] { new ExchangeDataLocator { UidClient = client.Uid } }));
            }

            Assert.False(Directory.Exists(spool));
            var rows = data.Report.Rows.Cast<System.Data.DataRow>().ToList();
            Assert.All(rows, r => Assert.Equal("Novak", r["ClientLastName"]));
            Assert.All(rows, r => Assert.Equal(new DateTime(1980, 5, 17), r["ClientBirthdate"]));
            Assert.All(rows, r => Assert.Equal("Insole", r["OrderKind"]));
            Assert.All(rows, r => Assert.Equal(millCenter.Name, r["ProductionWorkflow"]));
            Assert.All(rows, r => Assert.Equal("WaitingToMachining", r["ProductionState"]));
            // The client's photo and the order's models are one picture each for all rows, each mesh its own.
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 0, 1, 2, 5, 6 }, rows.SelectMany(r => new[] { "ClientPhotoId", "OrderLeftModelId", "OrderRightModelId", "ProductionLeftMeshId", "ProductionRightMeshId" }.Select(c => (int)r[c])));
        }

        private static void Template(string folder, string name, string dataSet, string language = null, string subreport = null, bool withId = true)
        {
            Directory.CreateDirectory(folder);
            // The image dataset is named ImageDS and every other ReportDS. The designer's
            // DataSetName carries the dataset type that varies between templates.
            File.WriteAllText(Path.Combine(folder, name + ".rdlc"),
                "<Report xmlns='http://schemas.microsoft.com/sqlserver/reporting/2008/01/reportdefinition' xmlns:rd='http://schemas.microsoft.com/SQLServer/reporting/reportdesigner'>"
                + (language == null ? "" : "<Language>" + language + "</Language>")
                + "<DataSets><DataSet Name='" + (dataSet == "ImageCacheDS" ? "ImageDS" : "ReportDS") + "'><rd:DataSetInfo><rd:DataSetName>" + dataSet + "</rd:DataSetName></rd:DataSetInfo></DataSet></DataSets>"
                + (subreport == null ? "" : "<Body><ReportItems><Subreport Name='s'><ReportName>" + subreport + "</ReportName></Subreport></ReportItems></Body>")
                + (withId ? "<rd:ReportID>" + Guid.NewGuid() + "</rd:ReportID>" : "")
                + "</Report>");
        }
    }
}
