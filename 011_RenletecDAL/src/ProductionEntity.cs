using System;
using System.IO;
using System.Linq;
using System.Xml;
using BLToolkit.Mapping;
using BLToolkit.Reflection.Emit;
using BLToolkit.TypeBuilder;
using Renletec.Common;
using Renletec.Common.Utility;
using Renletec.Common.Xml;
using Renletec.DAL.Extensions;
using Renletec.DAL.IO;
using Renletec.DAL.Services;
using Renletec.DAL.Validation;
using Renletec.DAL.Xml;
using Rig.Interop.Core.Resources;
using Rig.Interop.Resources;

namespace Renletec.DAL
{
  /// <summary>
  /// Base class for all production items.
  /// </summary>
  /// <seealso cref="AdjustmentProductionEntity"/>
  /// <seealso cref="OrderProductionEntity"/>
  public abstract class ProductionEntity : LobEntityBase, IXmlExchange
  {
    /// <summary>
    /// Set only by LoadMillMesh and cleared by InitNew, ReadXml and DisposeLargeObjects; it is guarded by SyncRoot.
    /// </summary>
    Boolean m_meshLoaded;

    #region constructors

    /// <summary>
    /// Create a new instance.
    /// </summary>
    public ProductionEntity()
    {
    }

    #endregion

    #region properties

    /// <summary>
    /// Gets or sets the UID of the parent order.
    /// </summary>
    public abstract Guid UidOrder { get; set; }

    /// <summary>
    /// Gets or sets the UID of the associated workflow.
    /// </summary>
    public abstract Guid UidWorkflow { get; set; }

    /// <summary>
    /// Gets the data about the creation of this order.
    /// </summary>
    public abstract CreationInfo CreationInfo { get; }

    /// <summary>
    /// Gets or sets the <see cref="CenterClient.IdClient"/> value.
    /// </summary>
    /// <remarks>
    /// This id is denormalized.  When the client ID on the <see cref="CenterClient"/> is change, 
    /// the ID in all productions linked to this client should be updated to reflect the change.
    /// </remarks>
    public abstract String IdClient { get; set; }

    /// <summary>
    /// Gets the order ID for this production object.
    /// </summary>
    public abstract String IdOrder { get; set; }

    /// <summary>
    /// Gets or sets the OrderState value.
    /// </summary>
    public abstract Int32 State { get; set; }

    /// <summary>
    /// Gets or sets the OrderAction value.
    /// </summary>
    public abstract Int32 Action { get; set; }

    /// <summary>
    /// Gets or sets the OrderPriority value.
    /// </summary>
    public abstract Int32 Priority { get; set; }

    /// <summary>
    /// Gets or sets the list of required parameters for this order.
    /// </summary>
    public abstract XmlDocument RequiredParameters { get; set; }

    /// <summary>
    /// Gets the order geometry for left mesh
    /// </summary>
    public abstract OrderGeometry LeftMesh { get; }

    /// <summary>
    /// Gets the order geoemtry for the right mech.
    /// </summary>
    public abstract OrderGeometry RightMesh { get; }

    #endregion

    #region methods

    /// <summary>
    /// Gets whether the mill mesh has already been loaded for this production item.
    /// </summary>
    public Boolean MeshLoaded
    {
      // The lock gives a consistent read while another thread is inside LoadMillMesh.
      get
      {
        lock (SyncRoot)
          return m_meshLoaded;
      }
    }

    #region Tracking

    /// <summary>
    /// Sets all values to default.
    /// </summary>
    public override void InitNew()
    {
      // The SyncRoot lock is taken before notification is suspended, and every other method in
      // this class keeps the same order.
      lock (SyncRoot)
      {
        using (new ScopedNotifyLock(this))
        {
          // reset creation info
          this.CreationInfo.InitNew();

          // set single-value values to Guid.Empty or -1 or DateTime.MinValue
          this.UidOrder = Guid.Empty;
          // Empty GUIDs and -1 for State and Action mean "not assigned yet"; Priority is not reset
          // here.
          this.UidWorkflow = Guid.Empty;

          this.IdClient = String.Empty;
          this.IdOrder = String.Empty;

          this.State = -1;
          this.Action = -1;

          // create 0-count collections & child objects
          this.RequiredParameters = new XmlDocument();

          // Clearing the meshes also clears the loaded flag, so the next LoadMillMesh will fetch
          // again.
          this.LeftMesh.InitNew();
          this.RightMesh.InitNew();
          m_meshLoaded = false;

          // set all members to non-dirty
          base.InitNew();
        }
      }
    }

    /// <summary>
    /// Load this object to a new instance.
    /// </summary>
    /// <param name="uidOrder">The UID of the parent order.</param>
    /// <param name="uidWorkflow">The UID of the associated workflow.</param>
    public void InitNew(Guid uidOrder, Guid uidWorkflow)
    {
      // The lock is re-entrant, so calling the parameterless InitNew inside it takes the same lock
      // a second time on this thread.
      lock (SyncRoot)
      {
        using (new ScopedNotifyLock(this))
        {
          // perform default initialization
          InitNew();

          // The UIDs are assigned after the reset, and AcceptChanges then leaves them as clean
          // values instead of edits.
          this.UidOrder = uidOrder;
          this.UidWorkflow = uidWorkflow;

          //
          // all set 
          //
          this.AcceptChanges();
        }
      }
    }

    /// <summary>
    /// Load this object with data associated with an existing item.
    /// </summary>
    /// <param name="uidProduction">The UID of the production to load.</param>
    /// <param name="service">The service connection to load the data from.</param>
    public void Load(Guid uidProduction, IProductionDAService service)
    {
      // InitNew runs first so that fields the service does not fill end up at their defaults
      // rather than keeping stale values.
      lock (SyncRoot)
      {
        using (new ScopedNotifyLock(this))
        {
          // perform default initialization
          this.InitNew();

          // load data
          service.Load(uidProduction, this);

          //
          // all set
          // 
          this.AcceptChanges();
        }
      }
    }

    /// <summary>
    /// Updates the data in this instance from the storage tier.
    /// </summary>
    /// <remarks>
    /// This method does nothing if the value if <see cref="EditableObject.IsNew"/> is <see langword="true"/>.
    /// </remarks>
    /// <param name="service">The links to load data</param>
    public void Refesh(IProductionDAService service)
    {
      lock (SyncRoot)
      {
        // New items have nothing stored to reload, so this returns before suspending notification.
        if (this.IsNew) return;
        using (new ScopedNotifyLock(this))
        {
          // reload data to memory
          service.Load(this.Uid, this);

          //
          // all set
          //
          this.AcceptChanges();
        }
      }
    }

    /// <summary>
    /// Load the order mill mesh.
    /// </summary>
    /// <param name="service">The service connection to use to load the mill mesh.</param>
    public void LoadMillMesh(IProductionDAService service)
    {
      lock (SyncRoot)
      {
        // Once loaded, the meshes are not fetched again until InitNew, ReadXml or DisposeLargeObjects clears the flag.
        if (m_meshLoaded) return;

        using (new ScopedNotifyLock(this))
        {
          // The service writes the zipped model into this buffer, so its position is left at the
          // end until it is rewound below.
          using (MemoryStream buffer = new MemoryStream())
          {
            // dispose current geometry
            this.LeftMesh.InitNew();
            this.RightMesh.InitNew();

            // get data
            service.LoadMillMesh(this.Uid, buffer);
            // The buffer is rewound so that the zip accessor reads from the beginning.
            buffer.Position = 0;

            // create reader
            using (var ra = new ZipResourceAccessor(buffer, true))
            using (CompositeModelReader reader = CompositeModelReader.Create(ra, true))
            {
              // A part that is missing leaves that side's mesh empty from the reset above, and no
              // error is raised.
              if (reader.ContainsModelPart(CompositeModelPart.LeftMillMesh))
              {
                this.LeftMesh.Format = reader.ReadFormat(CompositeModelPart.LeftMillMesh);
                reader.Read(CompositeModelPart.LeftMillMesh, this.LeftMesh.Data);
              }

              if (reader.ContainsModelPart(CompositeModelPart.RightMillMesh))
              {
                this.RightMesh.Format = reader.ReadFormat(CompositeModelPart.RightMillMesh);
                reader.Read(CompositeModelPart.RightMillMesh, this.RightMesh.Data);
              }
            }

            //
            // all set
            //
            m_meshLoaded = true;
            // Only the two mesh members are accepted, so other pending edits on the entity stay
            // dirty.
            AcceptMemberChanges(() => LeftMesh);
            AcceptMemberChanges(() => RightMesh);
          }
        }
      }
    }

    #endregion

    /// <summary>
    /// For copy purposes. Change the refering order.
    /// </summary>
    /// <param name="order">The order object to retrive data from.</param>
    public void ChangeOrder(OrderEntity order)
    {
      // Only the order's UID is copied; IdOrder is left unchanged.
      if (order == null)
        throw new ArgumentNullException("order");

       this.UidOrder = order.Uid;
    }

    /// <summary>
    /// Change the associated workflow.
    /// </summary>
    /// <param name="workflow">The new workflow</param>
    public void ChangeWorkflow(Workflow workflow)
    {
      // State and Action are taken from the workflow's start action, so a change of workflow
      // restarts the progress.
      if (workflow == null)
        throw new ArgumentNullException("workflow");

      this.UidWorkflow = workflow.Uid;
      this.State = workflow.StartAction.State;
      this.Action = workflow.StartAction.Action;
    }

    /// <summary>
    /// This implementation resets <see cref="LeftMesh"/> and <see cref="RightMesh"/>.
    /// </summary>
    public override void DisposeLargeObjects()
    {
      // Meshes are reset under the lock so that they do not clear while LoadMillMesh is filling
      // them.
      lock (SyncRoot)
      {
        this.LeftMesh.InitNew();
        this.RightMesh.InitNew();
        m_meshLoaded = false;
      }

      // The base cleanup runs outside the lock.
      base.DisposeLargeObjects();
    }

    #endregion

    #region Xml I/O

    /// <summary>
    /// Retrieves data in XML format.
    /// </summary>
    /// <returns>
    /// An XML DOM document representing the current instance.
    /// </returns>
    public XmlDocument WriteXml()
    {
      // The meshes and RequiredParameters are not written, so the exchange carries only identity,
      // creation and workflow fields.
      var xmlDoc = XmlEntityExtensions.CreateDocument("ProductionExchange", XmlConstants.kXmlProductionExchangeUri);

      // UID
      xmlDoc.DocumentElement.AddElement("UID").WriteGuid(this.Uid);

      // UIDOrder
      xmlDoc.DocumentElement.AddElement("UIDOrder").WriteGuid(this.UidOrder);

      // UIDWorkflow
      xmlDoc.DocumentElement.AddElement("UIDWorkflow").WriteGuid(this.UidWorkflow);

      // Id
      xmlDoc.DocumentElement.AddElement("ProductionID").WriteString(this.Id);

      // SourceId
      xmlDoc.DocumentElement.AddElement("SourceID").WriteString(this.SourceId);

      // CreationInfo
      xmlDoc.DocumentElement.AddElement("CreationInfo").WriteCreationInfo(this.CreationInfo);

      // State
      xmlDoc.DocumentElement.AddElement("State").WriteInt(this.State);

      // Action
      xmlDoc.DocumentElement.AddElement("Action").WriteInt(this.Action);

      // Priority
      xmlDoc.DocumentElement.AddElement("Priority").WriteInt(this.Priority);

      //
      // all done
      //
      return xmlDoc;
    }

    /// <summary>
    /// Read in data from an XML stream.
    /// </summary>
    /// <param name="xml">The stream to read data from.  The stream must contain a valid document.</param>
    public void ReadXml(Stream xml)
    {
      // The document is loaded and checked against the exchange schema before the lock is taken,
      // so a bad document throws without touching the entity.
      var xmlData = XmlEntityExtensions.LoadDocument(xml, XmlConstants.kXmlProductionExchangeUri, XmlConstants.kXsdProductionExchangeFileName);

      lock (SyncRoot)
      {
        using (new ScopedNotifyLock(this))
        {
          // UID
          this.Uid = xmlData.Item1.DocumentElement.SelectSingleNode("entity:UID", xmlData.Item2).ReadGuid();

          // UIDOrder
          this.UidOrder = xmlData.Item1.DocumentElement.SelectSingleNode("entity:UIDOrder", xmlData.Item2).ReadGuid();

          // UIDWorkflow
          this.UidWorkflow = xmlData.Item1.DocumentElement.SelectSingleNode("entity:UIDWorkflow", xmlData.Item2).ReadGuid();

          // Id
          this.Id = xmlData.Item1.DocumentElement.SelectSingleNode("entity:ProductionID", xmlData.Item2).ReadString();

          // SourceId
          this.SourceId = xmlData.Item1.DocumentElement.SelectSingleNode("entity:SourceID", xmlData.Item2).ReadString();

          // CreationInfo
          xmlData.Item1.DocumentElement.SelectSingleNode("entity:CreationInfo", xmlData.Item2)
            .ReadCreationInfo(this.CreationInfo, xmlData.Item2);

          // State
          this.State = xmlData.Item1.DocumentElement.SelectSingleNode("entity:State", xmlData.Item2).ReadInt();

          // Action
          this.Action = xmlData.Item1.DocumentElement.SelectSingleNode("entity:Action", xmlData.Item2).ReadInt();

          // Priority
          this.Priority = xmlData.Item1.DocumentElement.SelectSingleNode("entity:Priority", xmlData.Item2).ReadInt();

          //
          // all done
          //
          m_meshLoaded = false;
          // The mesh flag is cleared because the meshes are not part of the XML, and the loaded
          // values are accepted as clean.
          this.AcceptChanges();
        }
      }
    }

    /// <summary>
    /// Reads XML data in as a production item.
    /// </summary>
    /// <remarks>
    /// This method is used to retreive data in online services.
    /// </remarks>
    public static ProductionItem ReadXmlAsProductionItem(Stream xml)
    {
      // This reads the same schema as ReadXml, but into a plain item with no entity or lock, and
      // takes only the two creation dates.
      var xmlData = XmlEntityExtensions.LoadDocument(xml, XmlConstants.kXmlProductionExchangeUri, XmlConstants.kXsdProductionExchangeFileName);
      // SourceId is not read into the item even though the document carries it.
      return new ProductionItem()
      {
        // UID
        Uid = xmlData.Item1.DocumentElement.SelectSingleNode("entity:UID", xmlData.Item2).ReadGuid(),

        // UIDOrder
        UidOrder = xmlData.Item1.DocumentElement.SelectSingleNode("entity:UIDOrder", xmlData.Item2).ReadGuid(),

        // UIDWorkflow
        UidWorkflow = xmlData.Item1.DocumentElement.SelectSingleNode("entity:UIDWorkflow", xmlData.Item2).ReadGuid(),

        // Id
        Id = xmlData.Item1.DocumentElement.SelectSingleNode("entity:ProductionID", xmlData.Item2).ReadString(),

        // CreationInfo
        CreationDate = xmlData.Item1.DocumentElement.SelectSingleNode("entity:CreationInfo/xch:CreationDate", xmlData.Item2).ReadDateTime(),
        ModificationDate = XmlEntityExtensions.ReadOptionalDate(xmlData.Item1.DocumentElement, "entity:CreationInfo/xch:ModificationDate", xmlData.Item2),

        // State
        State = xmlData.Item1.DocumentElement.SelectSingleNode("entity:State", xmlData.Item2).ReadInt(),

        // Action
        Action = xmlData.Item1.DocumentElement.SelectSingleNode("entity:Action", xmlData.Item2).ReadInt(),

        // Priority
        Priority = xmlData.Item1.DocumentElement.SelectSingleNode("entity:Priority", xmlData.Item2).ReadInt(),
      };
    }

    #endregion
  }
}
