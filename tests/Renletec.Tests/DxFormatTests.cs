using System;
using System.IO;
using System.Linq;
using System.Text;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Modularity;
using Renletec.Common.Prism.Modularity;
using Renletec.DAL.Services;
using Renletec.DxFormat.Brarivan;
using Renletec.DxFormat.Cosinos;
using Renletec.DxFormat.Orthosoft;
using Renletec.DxFormat.Renrotor;
using Xunit;

namespace Renletec.Tests
{
    public class DxFormatTests
    {
        private readonly DryIocContainerExtension m_container = new DryIocContainerExtension();

        public DxFormatTests()
        {
            // The format modules join the container as the program's module manager loads them.
            var catalog = new ModuleCatalog();
            foreach (var type in new[] { typeof(CosinosFormatModule), typeof(OWFormatModule), typeof(OrthosoftModule), typeof(RenrotorFormatModule) })
            {
                catalog.Items.Add(new Info(type));
            }

            new ModuleManager(catalog, m_container).Run();
        }

        private IExchangeFormatReader Reader(string uri)
        {
            return m_container.ResolveAllInstances<IExchangeFormatReader>().Single(r => r.Uri == uri);
        }

        private IExchangeImportExtension Extension(string uri)
        {
            return m_container.ResolveAllInstances<IExchangeImportExtension>().Single(e => e.Uri == uri);
        }

        private static MemoryStream Text(params string[] lines)
        {
            return new MemoryStream(Encoding.GetEncoding(1252).GetBytes(string.Join("\r\n", lines)));
        }

        private static string Cosinos(string first, string last, string birth)
        {
            return $";;anna;Frau;Dr.;{first};{last};{birth};Hauptstr. 1;80331;München;DE;089 1;089 2;0170 3;089 4;a@b.de;b.de;privat;AOK;Hallux;imported";
        }

        private static string Orthosoft(string number, string last, string birthday)
        {
            return number.PadRight(6) + new string(' ', 120) + "Hauptstr. 1".PadRight(30) + "D  " + "80331 " + "München".PadRight(25)
                + "A123".PadRight(15) + "1000 " + birthday.PadRight(8) + "f" + last.PadRight(30) + "Anna".PadRight(30) + "089 1".PadRight(30);
        }

        private static string[] Renrotor()
        {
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

            var orthosoft = Reader("renletec://format/cosinos/orthosoft").ReadArchiveInfo(Text(Orthosoft("4711", "Muster", "03041975")));
            Assert.Equal(1u, orthosoft.Statistics.TotalClients);
            Assert.Equal(new Version(25, 2), orthosoft.Metadata.Version);

            var renrotor = Reader("renletec://format/renrotor").ReadArchiveInfo(Text(Renrotor()));
            Assert.Equal(1u, renrotor.Statistics.TotalClients);
            Assert.Equal("anna", renrotor.Metadata.User);

            var paedus = Reader("renletec://format/paedus").ReadArchiveInfo(Text(new[] { "MO" }.Concat(Enumerable.Repeat("x", 26)).ToArray()));
            Assert.Equal("PAED", paedus.Metadata.SourceId);

            var text = Reader("renletec://format/renletec_text").ReadArchiveInfo(Text("renletec.txt", "Scanner 1", "anna", "", "", "Anna", "Muster", "03.04.1975"));
            Assert.Equal("Scanner 1", text.Metadata.Machine);

            // The program takes the import context from the extension the file's metadata names.
            foreach (var info in new[] { cosinos, baumewerd, orthosoft, renrotor, paedus, text })
            {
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
            Assert.Throws<FileFormatException>(() => baumewerd.ReadArchiveInfo(Text("Baumewerd to RENLETEC;anna;Frau;;;Muster;03.04.1975;a;b;c")));
            Assert.Throws<FileFormatException>(() => cosinos.ReadArchiveInfo(Text()));

            // A record of another length is no client for the program, which then calls the file empty.
            Assert.Equal(0u, Reader("renletec://format/cosinos/orthosoft").ReadArchiveInfo(Text(Orthosoft("4711", "Muster", "03041975") + " ")).Statistics.TotalClients);

            var renrotor = Renrotor();
            renrotor[0] = "renrotor to renletec";
            Assert.Throws<FileFormatException>(() => Reader("renletec://format/renrotor").ReadArchiveInfo(Text(renrotor)));
            Assert.Throws<FileFormatException>(() => Reader("renletec://format/renletec_text").ReadArchiveInfo(Text("RENLETEC.TXT", "Scanner 1", "anna", "", "", "", "Muster", "03.04.1975")));
            var tooBig = new MemoryStream(new byte[1024 * 1024 + 1]);
            Assert.Equal("Archive too big.", Assert.Throws<FileFormatException>(() => Reader("renletec://format/paedus").ReadArchiveInfo(tooBig)).Message);
        }

        [Fact]
        public void TheBrarivanExtensionHandsTheRegisteredServicesToTheLegacyReader()
        {
            var context = Extension("fifext://import/brarivan").CreateContext();
            Assert.True(context.UseLegacyReader);
            Assert.Null(context.ClientDAService);
        }

        private sealed class Info : IModuleInfo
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
    }
}
