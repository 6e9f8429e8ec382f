using System;
using System.IO;
using System.Xml;
using BLToolkit.Reflection.Emit;
using Renletec.Common.Xml;
using Renletec.DAL.Xml;

namespace Renletec.DAL
{
  /// <summary>
  /// Implements <see cref="IXmlExchange"/> for a <see cref="MillCenterSendTracker"/> instance.
  /// </summary>
  public class MillCenterSendTrackInfo : IXmlExchange
  {
    #region constructors

    /// <summary>
    /// Initialize a new instance.
    /// </summary>
    public MillCenterSendTrackInfo()
    {
    }

    /// <summary>
    /// Initalize a new instance with the given values.
    /// </summary>
    /// <param name="millCenter"></param>
    /// <param name="orderId"></param>
    public MillCenterSendTrackInfo(String millCenter, String orderId)
    {
      // No check is made here, so null values pass through as given.
      this.MillCenter = millCenter;
      this.OrderId = orderId;
    }

    /// <summary>
    /// Initalize a new instance with the given values.
    /// </summary>
    /// <param name="millCenter"></param>
    /// <param name="order"></param>
    public MillCenterSendTrackInfo(String millCenter, OrderEntity order)
    {
      // A null order throws here when Id is read.
      this.MillCenter = millCenter;
      this.OrderId = order.Id;
    }

    #endregion

    #region properties

    /// <summary>
    /// Gets or sets the <see cref="MillCenterSendTracker.MillCenter"/> value.
    /// </summary>
    public String MillCenter { get; set; }

    /// <summary>
    /// Gets or sets the <see cref="MillCenterSendTracker.OrderId"/> value.
    /// </summary>
    public String OrderId { get; set; }

    #endregion

    #region methods

    /// <summary>
    /// Retrieves data in XML format.
    /// </summary>
    /// <returns>
    /// An XML DOM document representing the current instance.
    /// </returns>
    public XmlDocument WriteXml()
    {
      // This is a bare document with no namespace, unlike the production exchange format.
      var xmlDoc = XmlFactory.CreateDocument("mc");

      // MillCenter
      xmlDoc.DocumentElement.AddElement("mcenter").WriteString(this.MillCenter);

      // OrderId
      xmlDoc.DocumentElement.AddElement("orderid").WriteString(this.OrderId);

      // done
      return xmlDoc;
    }

    /// <summary>
    /// Read in data from an XML stream.
    /// </summary>
    /// <param name="xml">The stream to read data from.  The stream must contain a valid document.</param>
    public void ReadXml(Stream xml)
    {
      // No schema is applied, so a document in the wrong shape is not rejected at load time.
      XmlReaderSettings settings = new XmlReaderSettings();
      settings.ValidationType = ValidationType.None; // no validation

      // retrieve document
      var xmlData = XmlFactory.Read(xml, settings);

      // MillCenter
      this.MillCenter = xmlData.DocumentElement.SelectSingleNode("mcenter").ReadString(String.Empty);

      // OrderId
      this.OrderId = xmlData.DocumentElement.SelectSingleNode("orderid").ReadString(String.Empty);
    }

    #endregion
  }

  /// <summary>
  /// Implements <see cref="IXmlExchange"/> for a <see cref="ReproLinkTracker"/> instance.
  /// </summary>
  public class ReproLinkTackInfo : IXmlExchange
  {
    #region constructors

    public ReproLinkTackInfo()
    {
    }

    /// <summary>
    /// The tracker records the source production's Id and Uid; a null production throws.
    /// </summary>
    public ReproLinkTackInfo(ProductionEntity production)
    {
      this.SourceId = production.Id;
      this.SourceUid = production.Uid;
    }

    #endregion

    #region properties

    /// <summary>
    /// Gets or sets the <see cref="ReproLinkTracker.SourceId"/> value.
    /// </summary>
    public String SourceId { get; set; }

    /// <summary>
    /// Gets or sets the <see cref="ReproLinkTracker.SourceUid"/> value.
    /// </summary>
    public Guid SourceUid { get; set; }

    #endregion

    #region methods

    /// <summary>
    /// Retrieves data in XML format.
    /// </summary>
    /// <returns>
    /// An XML DOM document representing the current instance.
    /// </returns>
    public XmlDocument WriteXml()
    {
      var xmlDoc = XmlFactory.CreateDocument("link");

      // SourceId
      xmlDoc.DocumentElement.AddElement("id").WriteString(this.SourceId);

      // SourceUid
      xmlDoc.DocumentElement.AddElement("uid").WriteGuid(this.SourceUid);

      // done
      return xmlDoc;
    }

    /// <summary>
    /// Read in data from an XML stream.
    /// </summary>
    /// <param name="xml">The stream to read data from.  The stream must contain a valid document.</param>
    public void ReadXml(Stream xml)
    {
      XmlReaderSettings settings = new XmlReaderSettings();
      settings.ValidationType = ValidationType.None; // no validation

      // retrieve document
      var xmlData = XmlFactory.Read(xml, settings);

      // SourceId
      this.SourceId = xmlData.DocumentElement.SelectSingleNode("id").ReadString(String.Empty);

      // SourceUid
      this.SourceUid = xmlData.DocumentElement.SelectSingleNode("uid").ReadGuid(Guid.Empty);
    }

    #endregion
  }
}
