/*
 * Builds a typed DataSet by hand from two tables joined by a relation on their LibraryID columns.
 * Each table creates its columns in its constructor. By overriding GetRowType and
 * NewRowFromBuilder, each table hands out its own row class, whose properties cast a cell looked
 * up by column name. The relation's foreign key means a resource's non-null LibraryID must match a
 * library already in the table.
 */
using System;
using System.Data;

namespace Rig.Interop.Resources.ResourceDS
{
	/// <summary>
	/// The catalogue a ResourceBrowser keeps: one row per library, keyed by LibraryID, and one row
	/// per resource, tied to its library by LibraryID so that deleting a library deletes its
	/// resources.
	/// </summary>
	public class ResourceManagerDS : DataSet
	{
		public ResourceManagerDS()
		{
			DataSetName = nameof( ResourceManagerDS );
			// The tables are added before the relation because DataRelationCollection.Add needs
			// both columns' tables to be in this DataSet.
			Tables.Add( Libraries );
			Tables.Add( Resources );
			Relations.Add( "Libraries_Resources", Libraries.LibraryIDColumn, Resources.LibraryIDColumn );
		}

		public LibrariesDataTable Libraries { get; } = new LibrariesDataTable();

		public ResourcesDataTable Resources { get; } = new ResourcesDataTable();

		public class LibrariesDataTable : TypedTableBase<LibrariesRow>
		{
			public LibrariesDataTable()
			{
				TableName = "Libraries";
				LibraryIDColumn = Columns.Add( "LibraryID", typeof( Guid ) );
				Columns.Add( "LibraryName", typeof( string ) );
				Columns.Add( "IsReadOnly", typeof( bool ) );
				Columns.Add( "ResourceAccessor", typeof( object ) );
				Columns.Add( "IsVisible", typeof( bool ) );
				// Because LibraryID is the primary key, adding a second library with the same ID
				// throws a ConstraintException.
				PrimaryKey = new[] { LibraryIDColumn };
			}

			public DataColumn LibraryIDColumn { get; }

			public LibrariesRow AddLibrariesRow( Guid LibraryID, string LibraryName, bool IsReadOnly, object ResourceAccessor, bool IsVisible )
			{
				// Rows.Add fills the columns in the order the constructor created them, so the
				// argument order must match. The cast holds because NewRowFromBuilder creates a
				// LibrariesRow.
				return (LibrariesRow) Rows.Add( LibraryID, LibraryName, IsReadOnly, ResourceAccessor, IsVisible );
			}

			protected override Type GetRowType() => typeof( LibrariesRow );

			protected override DataRow NewRowFromBuilder( DataRowBuilder builder ) => new LibrariesRow( builder );
		}

		public class ResourcesDataTable : TypedTableBase<ResourcesRow>
		{
			public ResourcesDataTable()
			{
				TableName = "Resources";
				Columns.Add( "ResourceID", typeof( Guid ) );
				LibraryIDColumn = Columns.Add( "LibraryID", typeof( Guid ) );
				Columns.Add( "ResourceName", typeof( string ) );
				Columns.Add( "ResourceVersion", typeof( int ) );
				Columns.Add( "ResourceObject", typeof( object ) );
			}

			public DataColumn LibraryIDColumn { get; }

			public ResourcesRow AddResourcesRow( Guid ResourceID, LibrariesRow parentLibrariesRow, string ResourceName, int ResourceVersion, object ResourceObject )
			{
				// Only the parent's LibraryID is stored, so the parent row must already be in
				// Libraries, and a null parent throws.
				return (ResourcesRow) Rows.Add( ResourceID, parentLibrariesRow.LibraryID, ResourceName, ResourceVersion, ResourceObject );
			}

			protected override Type GetRowType() => typeof( ResourcesRow );

			protected override DataRow NewRowFromBuilder( DataRowBuilder builder ) => new ResourcesRow( builder );
		}

		public class LibrariesRow : DataRow
		{
			internal LibrariesRow( DataRowBuilder builder ) : base( builder ) { }

			/// <summary>
			/// The typed accessors cast without checking for DBNull, so reading an empty Guid or
			/// bool cell throws an InvalidCastException.
			/// </summary>
			public Guid LibraryID => (Guid) this["LibraryID"];
			public string LibraryName => (string) this["LibraryName"];
			public object ResourceAccessor => this["ResourceAccessor"];
			public bool IsVisible => (bool) this["IsVisible"];
		}

		public class ResourcesRow : DataRow
		{
			internal ResourcesRow( DataRowBuilder builder ) : base( builder ) { }

			public Guid ResourceID => (Guid) this["ResourceID"];
			public Guid LibraryID => (Guid) this["LibraryID"];
			public int ResourceVersion => (int) this["ResourceVersion"];
			public object ResourceObject => this["ResourceObject"];
		}
	}
}
