/*
 * Builds an in-memory DataSet of four tables whose rows are read and written through typed
 * properties. The constructor creates each table and keeps it in a get-only property. Each table's
 * constructor first lets TableBase add the Guid key column and any extra Guid columns, then adds
 * its own columns. Each table overrides NewRowFromBuilder so the DataTable creates that table's
 * row class, which NewTypedRow and FindByKey then cast to. Row properties pass their own name to
 * RowBase's Get and Set, so each property name must equal a column name.
 */
using System;
using System.Data;

namespace Renletec.DAL.SingleFile.Dataset
{
    /// <summary>
    /// Typed DataSet of the single-file store: one table per entity kind, each keyed by the entity's
    /// Uid. Rows hold the entity's exchange XML and the paths of its blob files; the data services
    /// do their own cascades, so the tables have no relations. Written by hand with the members the
    /// services use.
    /// </summary>
    public class FileModel : DataSet
    {
        /// <summary>
        /// Each table is added to Tables and stored in its property in one step, so the property
        /// and the table the DataSet holds are the same object. No relations or cross-table
        /// constraints are added, so rows can go into any table in any order.
        /// </summary>
        public FileModel()
        {
            DataSetName = "FileModel";
            Tables.Add(ClientTable = new ClientTableDataTable());
            Tables.Add(OrderTable = new OrderTableDataTable());
            Tables.Add(ProductionTable = new ProductionTableDataTable());
            Tables.Add(MeasurementTable = new MeasurementTableDataTable());
        }

        public ClientTableDataTable ClientTable { get; }

        public OrderTableDataTable OrderTable { get; }

        public ProductionTableDataTable ProductionTable { get; }

        public MeasurementTableDataTable MeasurementTable { get; }

        /// <summary>
        /// A table whose first column is the Guid primary key; enumerates its typed rows.
        /// </summary>
        public abstract class TableBase<TRow> : TypedTableBase<TRow> where TRow : DataRow
        {
            /// <summary>
            /// This runs before the derived table's constructor body, so the key column is always
            /// the first column and the extra Guid columns follow it. For example, OrderTable gets
            /// uidOrder, then uidClient, then its own columns.
            /// </summary>
            protected TableBase(string tableName, string keyColumn, params string[] guidColumns)
            {
                TableName = tableName;
                // Setting the primary key makes the key column unique and non-null, so adding a
                // second row with the same Guid throws. It also lets Rows.Find look rows up by
                // that Guid.
                PrimaryKey = new[] { Columns.Add(keyColumn, typeof(Guid)) };
                foreach (string column in guidColumns)
                {
                    // Extra Guid columns are not part of the key and may stay null; RowBase reads
                    // a null one as Guid.Empty.
                    Columns.Add(column, typeof(Guid));
                }
            }

            /// <summary>
            /// NewRow builds the row through the derived table's NewRowFromBuilder, so this cast
            /// holds only because every table overrides that method with its own TRow type.
            /// </summary>
            protected TRow NewTypedRow() => (TRow)NewRow();

            /// <summary>
            /// Null when no row has the key.
            /// </summary>
            protected TRow FindByKey(Guid key) => (TRow)Rows.Find(key);

            /// <summary>
            /// This must name the same type that the derived table's NewRowFromBuilder creates.
            /// </summary>
            protected override Type GetRowType() => typeof(TRow);
        }

        /// <summary>
        /// A null column reads as null (false or Guid.Empty for value types) and null writes DBNull.
        /// </summary>
        public abstract class RowBase : DataRow
        {
            protected RowBase(DataRowBuilder builder) : base(builder) { }

            /// <summary>
            /// The cast unboxes, so T must be the column's exact type: a bool column read as bool
            /// works, but read as int it throws. A DBNull value yields default(T), for example
            /// false for ysnModified or null for xmlObject.
            /// </summary>
            protected T Get<T>(string column) => IsNull(column) ? default(T) : (T)this[column];

            /// <summary>
            /// Only reference values can be null here. A Guid.Empty or false is stored as that
            /// value, not as DBNull, so it differs in the table from a column left null even though
            /// both read back the same.
            /// </summary>
            protected void Set(string column, object value) => this[column] = value ?? DBNull.Value;
        }

        public class ClientTableDataTable : TableBase<ClientTableRow>
        {
            internal ClientTableDataTable() : base("ClientTable", "uidClient")
            {
                Columns.Add("strEntityID", typeof(string));
                // A new row reads ysnModified as false until it is set, because NewRow fills in
                // the column's default value.
                Columns.Add("ysnModified", typeof(bool)).DefaultValue = false;
                Columns.Add("xmlObject", typeof(byte[]));
                Columns.Add("strPhotoPath", typeof(string));
            }

            public ClientTableRow NewClientTableRow() => NewTypedRow();

            /// <summary>
            /// The row must come from this table's NewClientTableRow; Rows.Add then enforces the
            /// unique uidClient.
            /// </summary>
            public void AddClientTableRow(ClientTableRow row) => Rows.Add(row);

            /// <summary>
            /// Rows.Remove takes the row out of the table at once rather than leaving it marked as
            /// deleted.
            /// </summary>
            public void RemoveClientTableRow(ClientTableRow row) => Rows.Remove(row);

            /// <summary>
            /// The lookup goes through the primary key rather than scanning every row.
            /// </summary>
            public ClientTableRow FindByuidClient(Guid uidClient) => FindByKey(uidClient);

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new ClientTableRow(builder);
        }

        public class ClientTableRow : RowBase
        {
            internal ClientTableRow(DataRowBuilder builder) : base(builder) { }

            /// <summary>
            /// Each property passes nameof itself as the column name, so renaming a property
            /// without renaming its column breaks both its reads and its writes.
            /// </summary>
            public Guid uidClient { get => Get<Guid>(nameof(uidClient)); set => Set(nameof(uidClient), value); }
            public string strEntityID { get => Get<string>(nameof(strEntityID)); set => Set(nameof(strEntityID), value); }
            public bool ysnModified { get => Get<bool>(nameof(ysnModified)); set => Set(nameof(ysnModified), value); }
            public byte[] xmlObject { get => Get<byte[]>(nameof(xmlObject)); set => Set(nameof(xmlObject), value); }
            public string strPhotoPath { get => Get<string>(nameof(strPhotoPath)); set => Set(nameof(strPhotoPath), value); }
        }

        public class OrderTableDataTable : TableBase<OrderTableRow>
        {
            /// <summary>
            /// uidClient holds the owning client's Uid as a plain column. With no relation between
            /// the tables, deleting a client row leaves its order rows in place.
            /// </summary>
            internal OrderTableDataTable() : base("OrderTable", "uidOrder", "uidClient")
            {
                Columns.Add("strEntityID", typeof(string));
                Columns.Add("ysnModified", typeof(bool)).DefaultValue = false;
                Columns.Add("xmlObject", typeof(byte[]));
                Columns.Add("strGeoPath", typeof(string));
                Columns.Add("strModelPath", typeof(string));
            }

            public OrderTableRow NewOrderTableRow() => NewTypedRow();

            public void AddOrderTableRow(OrderTableRow row) => Rows.Add(row);

            public void RemoveOrderTableRow(OrderTableRow row) => Rows.Remove(row);

            public OrderTableRow FindByuidOrder(Guid uidOrder) => FindByKey(uidOrder);

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new OrderTableRow(builder);
        }

        public class OrderTableRow : RowBase
        {
            internal OrderTableRow(DataRowBuilder builder) : base(builder) { }

            public Guid uidOrder { get => Get<Guid>(nameof(uidOrder)); set => Set(nameof(uidOrder), value); }
            public Guid uidClient { get => Get<Guid>(nameof(uidClient)); set => Set(nameof(uidClient), value); }
            public string strEntityID { get => Get<string>(nameof(strEntityID)); set => Set(nameof(strEntityID), value); }
            public bool ysnModified { get => Get<bool>(nameof(ysnModified)); set => Set(nameof(ysnModified), value); }
            public byte[] xmlObject { get => Get<byte[]>(nameof(xmlObject)); set => Set(nameof(xmlObject), value); }
            public string strGeoPath { get => Get<string>(nameof(strGeoPath)); set => Set(nameof(strGeoPath), value); }
            public string strModelPath { get => Get<string>(nameof(strModelPath)); set => Set(nameof(strModelPath), value); }
        }

        public class ProductionTableDataTable : TableBase<ProductionTableRow>
        {
            /// <summary>
            /// Two extra Guid columns, uidOrder and uidWorkflow, follow the key. Unlike the client
            /// and order tables, this table has no ysnModified column.
            /// </summary>
            internal ProductionTableDataTable() : base("ProductionTable", "uidProduction", "uidOrder", "uidWorkflow")
            {
                Columns.Add("strEntityID", typeof(string));
                Columns.Add("xmlObject", typeof(byte[]));
                Columns.Add("xmlRequired", typeof(byte[]));
                Columns.Add("strMeshPath", typeof(string));
            }

            public ProductionTableRow NewProductionTableRow() => NewTypedRow();

            public void AddProductionTableRow(ProductionTableRow row) => Rows.Add(row);

            public void RemoveProductionTableRow(ProductionTableRow row) => Rows.Remove(row);

            public ProductionTableRow FindByuidProduction(Guid uidProduction) => FindByKey(uidProduction);

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new ProductionTableRow(builder);
        }

        public class ProductionTableRow : RowBase
        {
            internal ProductionTableRow(DataRowBuilder builder) : base(builder) { }

            public Guid uidProduction { get => Get<Guid>(nameof(uidProduction)); set => Set(nameof(uidProduction), value); }
            public Guid uidOrder { get => Get<Guid>(nameof(uidOrder)); set => Set(nameof(uidOrder), value); }
            public Guid uidWorkflow { get => Get<Guid>(nameof(uidWorkflow)); set => Set(nameof(uidWorkflow), value); }
            public string strEntityID { get => Get<string>(nameof(strEntityID)); set => Set(nameof(strEntityID), value); }
            public byte[] xmlObject { get => Get<byte[]>(nameof(xmlObject)); set => Set(nameof(xmlObject), value); }
            public byte[] xmlRequired { get => Get<byte[]>(nameof(xmlRequired)); set => Set(nameof(xmlRequired), value); }
            public string strMeshPath { get => Get<string>(nameof(strMeshPath)); set => Set(nameof(strMeshPath), value); }
        }

        public class MeasurementTableDataTable : TableBase<MeasurementTableRow>
        {
            /// <summary>
            /// Measurement rows carry no strEntityID or ysnModified column, only the client link,
            /// the XML and the blob path.
            /// </summary>
            internal MeasurementTableDataTable() : base("MeasurementTable", "uidMeasurement", "uidClient")
            {
                Columns.Add("xmlObject", typeof(byte[]));
                Columns.Add("strBlobPath", typeof(string));
            }

            public MeasurementTableRow NewMeasurementTableRow() => NewTypedRow();

            public void AddMeasurementTableRow(MeasurementTableRow row) => Rows.Add(row);

            public void RemoveMeasurementTableRow(MeasurementTableRow row) => Rows.Remove(row);

            public MeasurementTableRow FindByuidMeasurement(Guid uidMeasurement) => FindByKey(uidMeasurement);

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new MeasurementTableRow(builder);
        }

        public class MeasurementTableRow : RowBase
        {
            internal MeasurementTableRow(DataRowBuilder builder) : base(builder) { }

            public Guid uidMeasurement { get => Get<Guid>(nameof(uidMeasurement)); set => Set(nameof(uidMeasurement), value); }
            public Guid uidClient { get => Get<Guid>(nameof(uidClient)); set => Set(nameof(uidClient), value); }
            public byte[] xmlObject { get => Get<byte[]>(nameof(xmlObject)); set => Set(nameof(xmlObject), value); }
            public string strBlobPath { get => Get<string>(nameof(strBlobPath)); set => Set(nameof(strBlobPath), value); }
        }
    }
}
