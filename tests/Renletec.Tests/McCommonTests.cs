/*
 * Checks that a mill center registration written to a stream reads back through the schema, and
 * that malformed input is refused. Registration builds a registration from a subscriber and a mill
 * center and returns the stream rewound. MCClientTests uses it too. The constructor points schema
 * lookup at the Schema folder of the test output, since xUnit runs it before every test.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Schema;
using Renletec.Common.Xml;
using Renletec.DAL;
using Renletec.MC.Common;
using Xunit;

namespace Renletec.Tests
{
    public class McCommonTests
    {
        public McCommonTests()
        {
            XsdPathResolver.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema"));
        }

        internal static MemoryStream Registration()
        {
            var subscriber = InstanceOf<ClientEntity>.Create();
            subscriber.InitNew();
            subscriber.Uid = Guid.NewGuid();
            subscriber.Id = "C1";
            subscriber.LastName = "Muster";
            subscriber.Birthdate = new DateTime(1975, 4, 3);
            subscriber.CreationInfo.SetCreation("anna", "PC1", new DateTime(2024, 1, 2));

            var millCenter = InstanceOf<MillCenterInfo>.Create();
            millCenter.InitNew();
            millCenter.CompanyName = "Mill GmbH";
            millCenter.City = "Augsburg";
            millCenter.ExportEmail = "orders@mill.example";

            var output = new MemoryStream();
            new MillCenterRegistration { Subscriber = subscriber, MillCenter = millCenter }.WriteRegistration(output);
            // Rewound so that readers start at the first byte.
            output.Position = 0;
            return output;
        }

        [Fact]
        public void AWrittenRegistrationIsReadBackThroughTheSchema()
        {
            var file = Registration();
            Assert.True(MillCenterRegistration.IsValidRegistration(file));

            var read = MillCenterRegistration.Create(file);
            Assert.Equal("Muster", read.Subscriber.LastName);
            Assert.Equal("Mill GmbH", read.MillCenter.CompanyName);
            Assert.Equal("Augsburg", read.MillCenter.City);
            Assert.Equal("orders@mill.example", read.MillCenter.ExportEmail);
            // A phone that was never set reads back as an empty string, not null.
            Assert.Equal(string.Empty, read.MillCenter.Phone);
        }

        [Fact]
        public void ARegistrationWithoutBothPartsOrWithAnIncompleteMillCenterIsRefused()
        {
            // Bytes that do not form an archive are refused with false rather than an exception.
            Assert.False(MillCenterRegistration.IsValidRegistration(new MemoryStream(new byte[] { 1, 2, 3 })));

            // An archive whose entries are named otherwise holds no registration.
            var latin1 = Encoding.GetEncoding(28591);
            // Latin-1 maps every byte to one char and back, and the new entry name has the same
            // length as the old. Only the names change, and nothing else in the archive shifts.
            var renamed = latin1.GetString(Registration().ToArray()).Replace("millcenter.xml", "millcentre.xml");
            Assert.False(MillCenterRegistration.IsValidRegistration(new MemoryStream(latin1.GetBytes(renamed))));

            // A mill center document without its address does not pass the schema.
            var millCenter = MillCenterRegistration.Create(Registration()).MillCenter;
            var doc = millCenter.WriteXml();
            // Removes the Address element, looked up in the mill center namespace, before saving.
            doc.DocumentElement.RemoveChild(doc.DocumentElement["Address", XmlConstants.kXmlMillCenterInfoUri]);
            var incomplete = new MemoryStream();
            doc.Save(incomplete);
            incomplete.Position = 0;
            // ReadXml validates against the schema and throws for the missing element.
            Assert.Throws<XmlSchemaValidationException>(() => millCenter.ReadXml(incomplete));
        }
    }
}
