/*
 * Extends the abstract company address with export email, phone and fax strings, and exchanges the
 * whole record as XML. WriteXml builds a MillCenterInfo document holding the address under an
 * Address element, plus one element for each extra field that is not blank. ReadXml loads a stream
 * with the MillCenterInfo namespace and schema file name, then fills the address and the three
 * extra fields from it. InitNew should run before ReadXml so the base address and the extra fields
 * start from a reset state.
 */
using System;
using Renletec.DAL;
using Renletec.DAL.Xml;
using Renletec.Common.Xml;
using System.Xml;

namespace Renletec.MC.Common
{
  // The MillCenter is based off of the CompanyAddress, adding an export email address,
  // a telephone number and a fax number.
  public abstract class MillCenterInfo : CompanyAddress, IXmlExchange
  {
    // MillCenter export email address
    abstract public String ExportEmail { get; set; }

    // MillCenter Phone number
    abstract public String Phone { get; set; }

    // MillCenter Fax number
    abstract public String Fax { get; set; }

    public XmlDocument WriteXml()
    {
      var doc = XmlEntityExtensions.CreateDocument("MillCenterInfo", XmlConstants.kXmlMillCenterInfoUri);

      // write address
      var addressElement = doc.DocumentElement.AddElement("Address");
      // The base address fields are written into the Address child by the shared company-address
      // writer.
      Renletec.DAL.Xml.XmlEntityExtensions.WriteCompanyAddress(addressElement, this);

      // Null, empty or whitespace values produce no element at all, so a phone of " " is dropped
      // on write.
      if (!String.IsNullOrWhiteSpace(ExportEmail))
      {
        doc.DocumentElement.AddElement("ExportEmail", ExportEmail);
      }

      if (!String.IsNullOrWhiteSpace(Phone))
      {
        doc.DocumentElement.AddElement("Phone", Phone);
      }

      if (!String.IsNullOrWhiteSpace(Fax))
      {
        doc.DocumentElement.AddElement("Fax", Fax);
      }

      return doc;
    }

    public void ReadXml(System.IO.Stream xml)
    {
      var docTuple = XmlEntityExtensions.LoadDocument(xml, XmlConstants.kXmlMillCenterInfoUri, XmlConstants.kXsdMillCenterInfoFileName);
      var doc = docTuple.Item1;
      var nsman = docTuple.Item2;

      // The entity prefix is resolved through the namespace manager returned with the loaded
      // document.
      XmlEntityExtensions.ReadCompanyAddress(doc.DocumentElement.SelectSingleNode("entity:Address", nsman), this, nsman);

      // An absent element is read with String.Empty as the default, which restores the values that
      // WriteXml omitted.
      ExportEmail = doc.DocumentElement.SelectSingleNode("entity:ExportEmail", nsman).ReadString(String.Empty);
      Phone = doc.DocumentElement.SelectSingleNode("entity:Phone", nsman).ReadString(String.Empty);
      Fax = doc.DocumentElement.SelectSingleNode("entity:Fax", nsman).ReadString(String.Empty);
    }

    /// <summary>
    /// Reset the extra fields to empty strings after the base reset, so they are never null.
    /// </summary>
    public override void InitNew()
    {
      base.InitNew();
      ExportEmail = String.Empty;
      Phone = String.Empty;
      Fax = String.Empty;
    }
  }
}
