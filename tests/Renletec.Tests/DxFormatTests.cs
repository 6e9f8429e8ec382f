/*
 * Exercises the text import formats end to end on a real container. The constructor loads the
 * single-file store and the format modules into a DryIoc container through Prism's ModuleManager,
 * using an application service with its own temp folder. Dispose shuts that service down and
 * deletes the folder. Reader and Extension pick a registered reader or import extension by URI,
 * and the string helpers build sample files. Import reads a file's archive info, clears the store,
 * builds a context and reads the file in, then returns the single client it produced.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Renletec.Common.Prism.Modularity;
using Renletec.Common.Prism.Services;
using Renletec.Common.Xml;
using Renletec.DAL;
using Renletec.DAL.Services;
using Renletec.DAL.SingleFile;
using RalmeLor.Services;
using Renletec.DxFormat.Brarivan;
using Renletec.DxFormat.Cosinos;
using Renletec.DxFormat.Orthosoft;
using Renletec.DxFormat.Renrotor;
using Xunit;

namespace Renletec.Tests
{
    public class DxFormatTests : IDisposable
    {
        private readonly DryIocContainerExtension m_container = new DryIocContainerExtension();
        /// <summary>
        /// A GUID-named temp folder for each test instance, so runs never share files; Dispose
        /// deletes it recursively.
        /// </summary>
        private readonly HiveAppService m_app = new HiveAppService(tempFolder: Path.Combine(Path.GetTempPath(), "dx-" + Guid.NewGuid().ToString("N")));

        public DxFormatTests()
        {
            // The schema folder next to the test binaries is given to the XSD resolver before any
            // module is registered or run.
            XsdPathResolver.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema"));

            // The single-file store and the format modules join the container as the program's
            // module manager loads them.
            m_container.Instance.RegisterDelegate(typeof(IApplicationService), _ => m_app);
            m_container.RegisterSingleton<IEventAggregator, EventAggregator>();
            Renletec.DAL.Ioc.IocExtensions.RegisterTypes(m_container);
            var catalog = new ModuleCatalog();
            // The catalog lists the store module first, then the four format modules;
            // ModuleManager.Run below initializes them from it.
            foreach (var type in new[] { typeof(SingleFileModule), typeof(CosinosFormatModule), typeof(OWFormatModule), typeof(OrthosoftModule), typeof(RenrotorFormatModule) })
            {
                catalog.Items.Add(new CommonPrismTests.Info(type));
            }

            new ModuleManager(catalog, m_container).Run();
            // The application service's startup command runs only after every module has been
            // initialized.
            m_app.StartupCommand.Execute(null);
        }

        public void Dispose()
        {
            m_app.Shutdown();
            Directory.Delete(m_app.TempFolder, true);
        }

        /// <summary>
        /// Loads the file as the data flow's Load command does: the store is cleared, the context
        /// comes from the import extension the file names (or from the registered services), and
        /// the file's client overwrites into the station's database.
        /// </summary>
        private ClientEntity Import(IExchangeFormatReader reader, Stream file, bool fromExtension = true)
        {
            // Extension is looked up even when fromExtension is false, so every file passed in
            // must name exactly one registered extension or Single throws here.
            var extension = Extension(reader.ReadArchiveInfo(file).Metadata.ImportExtension);
            m_container.Resolve<IDatasetManager>().Clear();
            // The fallback context carries only the client, exchange and search services;
            // TryResolve leaves a service null if nothing is registered for it.
            var context = fromExtension ? extension.CreateContext() : new ExchangeContext
            {
                ClientDAService = m_container.Resolve<IClientDAService>(),
                ExchangeDAService = m_container.TryResolve<IExchangeDAService3>(),
                SearchService = m_container.TryResolve<ISearchService2>(),
            };
            context.ConflictResolution = new ExchangeConflictActions { ClientAction = ConflictResolutionAction.Overwrite, OrderAction = ConflictResolutionAction.Overwrite };
            context.Options = ExchangeOptions.None;
            // For the semicolon-separated import this value becomes the client's SourceId, while
            // the fixed-column import keeps a source id of its own.
            context.TargetDBID = "ST1";

            var stats = reader.Read(file, context);
            // Every import here must yield exactly one client; LastClient names it, and it is
            // loaded again from the store rather than taken from the reader.
            Assert.Equal(1u, stats.ProcessedClients);
            var client = InstanceOf<ClientEntity>.Create();
            m_container.Resolve<IClientDAService>().Load(stats.LastClient.Value, client);
            return client;
        }

        private IExchangeFormatReader Reader(string uri)
        {
            // Single fails unless exactly one registered reader has the URI, so a duplicate
            // registration also fails the test.
            return m_container.ResolveAllInstances<IExchangeFormatReader>().Single(r => r.Uri == uri);
        }

        private IExchangeImportExtension Extension(string uri)
        {
            return m_container.ResolveAllInstances<IExchangeImportExtension>().Single(e => e.Uri == uri);
        }

        private static MemoryStream Text(params string[] lines)
        {
            // Lines are joined with CRLF and encoded in code page 1252, so accented letters take
            // one byte each; called with no lines it gives an empty stream.
            return new MemoryStream(Encoding.GetEncoding(1252).GetBytes(string.Join("\r\n", lines)));
        }

        private static string Cosinos(string first, string last, string birth)
        {
            // One semicolon-separated record with 22 fields: two empty ones, then the user,
            // salutation and title, the first and last name and the birth date, then address,
            // phone, mail and insurance fields, and two note fields, the last of which the import
            // stores as TechnicalNotes.
            return $";;anna;Frau;Dr.;{first};{last};{birth};Hauptstr. 1;80331;München;DE;089 1;089 2;0170 3;089 4;a@b.de;b.de;privat;AOK;Hallux;imported";
        }

        private static string Orthosoft(string number, string birthday)
        {
            // Field widths 6 + 120 + 30 + 3 + 6 + 25 + 15 + 5 + 8 + 1 + 30 + 30 + 30 add up to a
            // 309-character record; the birthday is eight digits, day first, so 24121980 reads as
            // 24 December 1980.
            return number.PadRight(6) + new string(' ', 120) + "Hauptstr. 1".PadRight(30) + "D  " + "80331 " + "München".PadRight(25)
                + "A123".PadRight(15) + "1000 " + birthday.PadRight(8) + "f" + "Muster".PadRight(30) + "Anna".PadRight(30) + "089 1".PadRight(30);
        }

        private static string[] Renrotor()
        {
            // One value per line: a header line that must match in case, then the same client
            // fields as the semicolon record, with the last two lines joined into Notes with a
            // line feed.
            return new[] { "Renrotor to RENLETEC", "anna", "Frau", "Dr.", "Anna", "Muster", "03.04.1975", "Hauptstr. 1", "80331", "München", "DE",
                "089 1", "089 2", "0170 3", "089 4", "a@b.de", "b.de", "privat", "AOK", "first note", "second note" };
        }

        [Fact]
        public void EachFormatReportsItsClientsAndNamesAnImportExtensionThatIsRegistered()
        {
            var cosinos = Reader("renletec://format/cosinos/orthocalc").ReadArchiveInfo(
                Text(Cosinos("Anna", "Muster", "03.04.1975"), "", Cosinos("Berta", "Muster", "01.02.1980")));
            Assert.Equal(2u, cosinos.Statistics.TotalClients);
            Assert.Equal(new Version(2, 6), cosinos.Metadata.Version);
            Assert.Equal("Cosinos", cosinos.Metadata.SourceId);

            var baumewerd = Reader("renletec://format/baumewerd").ReadArchiveInfo(
                Text("baumewerd to renletec;anna;Frau;;Anna;Muster;03.04.1975;Hauptstr. 1;80331;München"));
            Assert.Equal(1u, baumewerd.Statistics.TotalClients);
            Assert.Equal("Baumewerd", baumewerd.Metadata.Machine);

            var orthosoft = Reader("renletec://format/cosinos/orthosoft").ReadArchiveInfo(Text(Orthosoft("4711", "03041975")));
            Assert.Equal(1u, orthosoft.Statistics.TotalClients);
            Assert.Equal(new Version(25, 2), orthosoft.Metadata.Version);

            var renrotor = Reader("renletec://format/renrotor").ReadArchiveInfo(Text(Renrotor()));
            Assert.Equal(1u, renrotor.Statistics.TotalClients);
            Assert.Equal("anna", renrotor.Metadata.User);

            // A first line and 26 more lines, 27 in all.
            var paedus = Reader("renletec://format/paedus").ReadArchiveInfo(Text(new[] { "MO" }.Concat(Enumerable.Repeat("x", 26)).ToArray()));
            Assert.Equal("PAED", paedus.Metadata.SourceId);

            var text = Reader("renletec://format/renletec_text").ReadArchiveInfo(Text("renletec.txt", "Scanner 1", "anna", "", "", "Anna", "Muster", "03.04.1975"));
            Assert.Equal("Scanner 1", text.Metadata.Machine);

            // The program takes the import context from the extension the file's metadata names.
            foreach (var info in new[] { cosinos, baumewerd, orthosoft, renrotor, paedus, text })
            {
                // Each reported URI resolves to exactly one registered extension with that URI.
                Assert.Equal(info.Metadata.ImportExtension, Extension(info.Metadata.ImportExtension).Uri);
            }
        }

        [Fact]
        public void FilesOfAnotherLayoutAreRefused()
        {
            var cosinos = Reader("renletec://format/cosinos/orthocalc");
            var baumewerd = Reader("renletec://format/baumewerd");
            // A Baumewerd line has its header where Cosinos wants a blank field, and neither takes a
            // first line whose birth date does not parse.
            Assert.Throws<FileFormatException>(() => cosinos.ReadArchiveInfo(Text("Baumewerd to RENLETEC;anna;Frau;;Anna;Muster;03.04.1975;a;b;c" + new string(';', 12))));
            Assert.Throws<FileFormatException>(() => cosinos.ReadArchiveInfo(Text(Cosinos("Anna", "Muster", "unknown"))));
            // The first-name field is empty, which the same reader refuses even though a lowercase
            // header was accepted above.
            Assert.Throws<FileFormatException>(() => baumewerd.ReadArchiveInfo(Text("Baumewerd to RENLETEC;anna;Frau;;;Muster;03.04.1975;a;b;c")));
            // An empty file is refused rather than reported as holding no clients.
            Assert.Throws<FileFormatException>(() => cosinos.ReadArchiveInfo(Text()));

            // A record of another length is no client for the program, which then calls the file empty.
            Assert.Equal(0u, Reader("renletec://format/cosinos/orthosoft").ReadArchiveInfo(Text(Orthosoft("4711", "03041975") + " ")).Statistics.TotalClients);

            var renrotor = Renrotor();
            renrotor[0] = "renrotor to renletec";
            // This reader matches its header case-sensitively: the lowercase version is refused.
            Assert.Throws<FileFormatException>(() => Reader("renletec://format/renrotor").ReadArchiveInfo(Text(renrotor)));
            // An upper-case header is accepted by the import test below, so this refusal rests on
            // the empty first-name line.
            Assert.Throws<FileFormatException>(() => Reader("renletec://format/renletec_text").ReadArchiveInfo(Text("RENLETEC.TXT", "Scanner 1", "anna", "", "", "", "Muster", "03.04.1975")));
            // 1024 * 1024 + 1 = 1,048,577 bytes, refused because of its size with the message
            // checked next.
            var tooBig = new MemoryStream(new byte[1024 * 1024 + 1]);
            Assert.Equal("Archive too big.", Assert.Throws<FileFormatException>(() => Reader("renletec://format/paedus").ReadArchiveInfo(tooBig)).Message);
        }

        [Fact]
        public void TheBrarivanExtensionHandsTheRegisteredServicesToTheLegacyReader()
        {
            var context = Extension("fifext://import/brarivan").CreateContext();
            // The context is set to use the legacy reader and carries the very instances the
            // container holds, while no attachment service is set.
            Assert.True(context.UseLegacyReader);
            Assert.Same(m_container.Resolve<IClientDAService>(), context.ClientDAService);
            Assert.Same(m_container.Resolve<ISearchService2>(), context.SearchService);
            Assert.Null(context.AttachmentDAService);
        }

        [Fact]
        public void CsvLinesAreImportedAsClientsOfTheStation()
        {
            var client = Import(Reader("renletec://format/cosinos/orthocalc"), Text(Cosinos("Anna", "Muster", "03.04.1975")));
            // The birth date 03.04.1975 is read day first, as 3 April 1975.
            Assert.Equal(new DateTime(1975, 4, 3), client.Birthdate);
            Assert.Equal("Muster", client.LastName);
            Assert.Equal("DE", client.Address.Country);
            Assert.Equal("AOK", client.InsuranceCompany);
            Assert.Equal("imported", client.TechnicalNotes);
            Assert.Equal("ST1", client.SourceId);
            Assert.Equal("anna", client.CreationInfo.CreationUser);
            Assert.Equal("Cosinos ORTHOCalc", client.CreationInfo.CreationMachine);

            // The user field holds a single space and becomes NA; the line has only ten fields
            // with no country, and Deutschland is filled in.
            client = Import(Reader("renletec://format/baumewerd"), Text("Baumewerd to RENLETEC; ;Frau;;Anna;Muster;03.04.1975;Hauptstr. 1;80331;München"));
            Assert.Equal("NA", client.CreationInfo.CreationUser);
            Assert.Equal("München", client.Address.City);
            Assert.Equal("Deutschland", client.Address.Country);

            // Only the first line is checked before the import: a bad date further down stops it.
            var reader = Reader("renletec://format/cosinos/orthocalc");
            // ReadArchiveInfo counts both records, but the second record's date fails to parse
            // only during Read, as a FormatException rather than a FileFormatException.
            var file = Text(Cosinos("Anna", "Muster", "03.04.1975"), Cosinos("Berta", "Muster", "1980-02-31"));
            Assert.Equal(2u, reader.ReadArchiveInfo(file).Statistics.TotalClients);
            Assert.Throws<FormatException>(() => Import(reader, file));
        }

        [Fact]
        public void AnOrthosoftRecordIsImportedFromItsFixedColumns()
        {
            var client = Import(Reader("renletec://format/cosinos/orthosoft"), Text(Orthosoft("4711", "24121980")));
            // The id is the source name and the patient number joined by a hyphen.
            Assert.Equal("Orthosoft-4711", client.Id);
            Assert.Equal("Orthosoft", client.SourceId);
            Assert.Equal("Frau", client.Salutation);
            Assert.Equal("Anna", client.FirstName);
            Assert.Equal("Muster", client.LastName);
            Assert.Equal(new DateTime(1980, 12, 24), client.Birthdate);
            Assert.Equal("Hauptstr. 1", client.Address.Street);
            Assert.Equal("D", client.Address.Country);
            Assert.Equal("80331", client.Address.Zip);
            Assert.Equal("München", client.Address.City);
            Assert.Equal("A123", client.InsuranceCompany);
            Assert.Equal("1000", client.InsuranceType);
            Assert.Equal("089 1", client.PhonePrivate);
            Assert.Equal("4711", client.CreationInfo.CreationUser);

            // Without a patient number the client gets an id of its own.
            client = Import(Reader("renletec://format/cosinos/orthosoft"), Text(Orthosoft("", "24121980")));
            Assert.Equal("NA", client.CreationInfo.CreationUser);
            // With a blank number the creation user is NA and the id is generated, starting with
            // C.
            Assert.StartsWith("C", client.Id);

            // A record without a birthday is stored with the store's stub and reads back without one.
            client = Import(Reader("renletec://format/cosinos/orthosoft"), Text(Orthosoft("4712", "")));
            Assert.Null(client.Birthdate);
        }

        [Fact]
        public void APaedusRecordWithoutABirthDateIsImported()
        {
            // 3 + 23 + 1 = 27 lines; the sixth, which holds the birth date in the later record, is
            // blank here.
            var paedus = new[] { "mo", "Muster", "Anna" }.Concat(Enumerable.Repeat("", 23)).Concat(new[] { "note" }).ToArray();
            var client = Import(Reader("renletec://format/paedus"), Text(paedus), false);
            Assert.Equal("Muster", client.LastName);
            Assert.Null(client.Birthdate);
        }

        [Fact]
        public void LinePerFieldFilesAreImportedWithTheirNotes()
        {
            // Their import extension asks the user when the database is old, which needs WPF's
            // message boxes: the context here is the data flow's own.
            var client = Import(Reader("renletec://format/renrotor"), Text(Renrotor()), false);
            Assert.Equal("first note\nsecond note", client.Notes);
            Assert.Equal("München", client.Address.City);
            Assert.Equal("Renrotor", client.CreationInfo.CreationMachine);

            // The line holding zip and city is split at its first space, and the 13th and 14th
            // lines, A and 1, are joined with a space into InsuranceType; the user line keeps its
            // trailing space.
            var paedus = new[] { "xo", "Muster", "Anna", "Hauptstr. 1", "80331 München Mitte", "03.04.1975", "089 2", "", "Frau", "", "", "AOK", "A", "1",
                "", "", "", "", "", "anna ", "n1", "", "n3", "n4", "", "", "n6", "5", "", "yes", "a@b.de", "089 1", "0170 3" };
            client = Import(Reader("renletec://format/paedus"), Text(paedus), false);
            Assert.Equal("80331", client.Address.Zip);
            Assert.Equal("München Mitte", client.Address.City);
            Assert.Equal("A 1", client.InsuranceType);
            Assert.Equal("anna ", client.CreationInfo.CreationUser);
            // Plain note lines are joined with a line feed and empty ones are dropped (n1, empty,
            // n3 gives n1\nn3), while labelled extras such as MPG are appended with
            // Environment.NewLine.
            Assert.StartsWith("n1\nn3" + Environment.NewLine + Environment.NewLine, client.Notes);
            Assert.EndsWith("n6" + Environment.NewLine + Environment.NewLine + "MPG: 5" + Environment.NewLine + "Free of charge: yes" + Environment.NewLine, client.Notes);
            Assert.Equal("0170 3", client.PhoneMobile);

            // The lines between the RENLETEC>>> and <<<RENLETEC markers become Notes, each ending
            // with Environment.NewLine, and the line after the closing marker becomes
            // TechnicalNotes.
            var text = new[] { "RENLETEC.TXT", "Scanner 1", "anna", "Frau", "", "Anna", "Muster", "03.04.1975", "Hauptstr. 1", "80331", "München", "DE",
                "", "", "", "", "", "", "", "AOK", "RENLETEC>>>", "line 1", "line 2", "<<<RENLETEC", "technical" };
            client = Import(Reader("renletec://format/renletec_text"), Text(text), false);
            Assert.Equal("line 1" + Environment.NewLine + "line 2" + Environment.NewLine, client.Notes);
            Assert.Equal("technical", client.TechnicalNotes);
            Assert.Equal("Scanner 1", client.CreationInfo.CreationMachine);
        }
    }
}
