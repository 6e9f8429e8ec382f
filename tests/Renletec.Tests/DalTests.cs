/*
 * Exercises the data layer's editable entities: creation through InstanceOf and InitNew, dirty
 * tracking with accept and reject at object and member level, validation messages, and the XML
 * exchange round trip checked against the schemas. NewClient and Written build the inputs. Written
 * turns any IXmlExchange entity into a rewound stream for ReadXml or ReadXmlAsProductionItem.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Schema;
using Renletec.Common.Xml;
using Renletec.DAL;
using Renletec.DAL.EditableObjects;
using Xunit;

namespace Renletec.Tests
{
    public class DalTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the resolver is set up again before each
        /// test runs.
        /// </summary>
        public DalTests()
        {
            // The exchange schemas ship to the output's Schema folder, where the program's start
            // points the process-wide resolver.
            XsdPathResolver.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema"));
        }

        /// <summary>
        /// Create alone is not enough here: InitNew gives a new client its nested Address and
        /// CreationInfo and defaults such as Mailing true.
        /// </summary>
        private static ClientEntity NewClient()
        {
            var client = InstanceOf<ClientEntity>.Create();
            client.InitNew();
            return client;
        }

        private static MemoryStream Written(Renletec.DAL.Xml.IXmlExchange entity)
        {
            var stream = new MemoryStream();
            entity.WriteXml().Save(stream);
            // Saving leaves the position at the end; rewinding lets the reader start at the root
            // element instead of seeing an empty stream.
            stream.Position = 0;
            return stream;
        }

        [Fact]
        public void NewEntitiesComeWithTheirNestedObjects()
        {
            var client = NewClient();
            Assert.True(client.IsNew);
            Assert.True(client.Mailing);
            Assert.Equal(0, client.Photo.Length);
            Assert.Null(client.CreationInfo.CreationDate);
            Assert.Equal(string.Empty, client.Address.City);
            Assert.False(client.IsDirty);

            var uidClient = Guid.NewGuid();
            var order = InstanceOf<OrderEntity>.Create();
            // An order's InitNew takes the owning client's uid and stores it as UidClient.
            order.InitNew(uidClient);
            Assert.Equal(uidClient, order.UidClient);
            Assert.Equal(1, order.Pairs);
            Assert.False(order.LeftGeometry.HasData);
            Assert.Equal(string.Empty, order.DeliveryAddress.CompanyName);
            Assert.False(order.IsDirty);

            var production = InstanceOf<ProductionEntity>.Create();
            production.InitNew();
            Assert.Equal(-1, production.State);
            Assert.False(production.RightMesh.HasData);

            var measurement = InstanceOf<MeasurementEntity>.Create();
            measurement.InitNew();
            Assert.Equal(0, measurement.Data.Length);
            Assert.False(measurement.IsDirty);
        }

        [Fact]
        public void ChangesMarkTheOwnerDirtyUntilAcceptedOrRejected()
        {
            var client = NewClient();
            var changed = new List<string>();
            client.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // The change is made on the nested Address, yet the owner reports dirty too, so
            // dirtiness propagates up from nested objects.
            client.Address.City = "Brno";
            client.LastName = "Novak";
            Assert.True(client.Address.IsDirty);
            Assert.True(client.IsDirty);
            Assert.Contains("LastName", changed);

            // AcceptChanges makes the current values the baseline for the client and its nested
            // objects, so the later reject returns to Brno and Novak rather than to InitNew's
            // empty values.
            client.AcceptChanges();
            Assert.False(client.IsDirty);
            Assert.False(client.Address.IsDirty);
            Assert.Equal("Brno", client.Address.City);

            client.Address.City = "Praha";
            client.LastName = "Svoboda";
            client.RejectChanges();
            Assert.Equal("Brno", client.Address.City);
            Assert.Equal("Novak", client.LastName);
            Assert.False(client.IsDirty);
        }

        [Fact]
        public void AStreamAssignedToAnEditableStreamMarksItDirty()
        {
            var stream = new EditableStream<MemoryStream>();
            // Replacing the whole stream marks it dirty; Length then reports the new stream's 3
            // bytes.
            stream.Value = new MemoryStream(new byte[] { 1, 2, 3 });

            Assert.True(stream.IsDirty);
            Assert.Equal(3, stream.Length);
        }

        [Fact]
        public void MemberChangesAreAcceptedAndRejectedOneByOne()
        {
            var client = NewClient();
            client.FirstName = "Jan";
            client.LastName = "Novak";

            // Accepting one member clears only its own flag; the client stays dirty while LastName
            // still is.
            client.AcceptMemberChanges("FirstName");
            Assert.False(client.IsDirtyMember("FirstName"));
            Assert.True(client.IsDirtyMember("LastName"));
            Assert.True(client.IsDirty);

            // LastName returns to its last accepted value, the empty string from InitNew, and with
            // no dirty member left the client is clean.
            client.RejectMemberChanges("LastName");
            Assert.Equal(string.Empty, client.LastName);
            Assert.Equal("Jan", client.FirstName);
            Assert.False(client.IsDirty);
        }

        [Fact]
        public void ClientWithoutLastNameIsInvalid()
        {
            var client = NewClient();
            client.FirstName = "Jan";
            client.Birthdate = new DateTime(1970, 1, 2);
            // A name of spaces only counts as missing, so validation fails although the string is
            // not empty.
            client.LastName = "  ";

            Assert.False(client.IsValid());
            // The indexer gives a per-member message, non-empty for the failing LastName and empty
            // for a valid FirstName.
            Assert.NotEqual(string.Empty, client["LastName"]);
            Assert.Equal(string.Empty, client["FirstName"]);

            client.LastName = "Novak";
            Assert.True(client.IsValid());
            Assert.Equal(string.Empty, client.Error);
        }

        [Fact]
        public void ClientXmlIsReadBackThroughTheSchemas()
        {
            var client = NewClient();
            client.Uid = Guid.NewGuid();
            client.Id = "C1";
            client.FirstName = "Jan";
            client.LastName = "Novak";
            client.Birthdate = new DateTime(1970, 1, 2);
            client.Email = "jan@example.org";
            client.Mailing = false;
            client.Address.City = "Brno";
            // Only the creation fields are stamped, so the modification date must come back null.
            client.CreationInfo.SetCreation("ann", "PC1", new DateTime(2020, 5, 6, 7, 8, 9));

            var read = NewClient();
            read.ReadXml(Written(client));

            Assert.Equal(client.Uid, read.Uid);
            Assert.Equal("C1", read.Id);
            Assert.Equal("Novak", read.LastName);
            Assert.Equal(new DateTime(1970, 1, 2), read.Birthdate);
            Assert.Equal("jan@example.org", read.Email);
            Assert.False(read.Mailing);
            Assert.Equal("Brno", read.Address.City);
            Assert.Equal(new DateTime(2020, 5, 6, 7, 8, 9), read.CreationInfo.CreationDate);
            Assert.Equal("ann", read.CreationInfo.CreationUser);
            Assert.Null(read.CreationInfo.ModificationDate);

            // A client document without its last name does not pass the schema.
            var doc = client.WriteXml();
            // The element is found by local name in the client exchange namespace; the document
            // stays well-formed but lacks a required element.
            doc.DocumentElement.RemoveChild(doc.DocumentElement["LastName", XmlConstants.kXmlClientExchangeUri]);
            var incomplete = new MemoryStream();
            doc.Save(incomplete);
            incomplete.Position = 0;
            Assert.Throws<XmlSchemaValidationException>(() => NewClient().ReadXml(incomplete));
        }

        [Fact]
        public void ProductionListItemOfANeverModifiedProductionHasNoModificationDate()
        {
            var production = InstanceOf<ProductionEntity>.Create();
            production.InitNew();
            production.Uid = Guid.NewGuid();
            production.UidOrder = Guid.NewGuid();
            production.Id = "P1";
            production.State = 3;
            production.CreationInfo.SetCreation("ann", "PC1");

            // The written production is read back as a list item rather than a full entity; never
            // modified, it has no ModificationDate.
            var item = ProductionEntity.ReadXmlAsProductionItem(Written(production));

            Assert.Equal(production.Uid, item.Uid);
            Assert.Equal(3, item.State);
            Assert.Null(item.ModificationDate);
        }

        [Fact]
        public void ACountryIsFoundByItsCodeBeforeAnEarlierNameThatStartsWithIt()
        {
            // Without the geo service the list is the system's, sorted by name: Denmark comes
            // before Germany and starts with "De".
            var countries = new Renletec.DAL.Models.GeoLocationManager(null, new Prism.Events.EventAggregator());

            // "de" equals Germany's code DE, so the code match wins although Denmark comes first
            // and starts with the same letters.
            Assert.Equal("DE", countries.GetCountryCodeByCountryName("de"));
            Assert.Equal("DK", countries.GetCountryCodeByCountryName("Denmark"));
            // A partial name matching no code falls back to the first name starting with it, here
            // Denmark.
            Assert.Equal("DK", countries.GetCountryCodeByCountryName("Denm"));
        }
    }
}
