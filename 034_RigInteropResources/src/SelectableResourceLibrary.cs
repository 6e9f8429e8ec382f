/*
 * Exposes a library row with an Included flag backed by a shared collection of excluded library
 * IDs. Setting Included only adds or removes this library's ID in that collection. The
 * collection's change event then recomputes the flag and raises PropertyChanged, so every library
 * sharing the filter refreshes after any edit to it.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Rig.Interop.Core.Resources;
using Rig.Interop.Resources.ResourceDS;

namespace Rig.Interop.Resources
{
	/// <summary>
	/// Implements a resouce library that may be selected for equivalence.
	/// </summary>
	public class SelectableResourceLibrary
		: ResourceLibraryBase
		, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// An empty filter excludes nothing, so true stays as the starting value when the filter is
		/// empty.
		/// </summary>
		private bool m_included = true;
		private readonly ObservableCollection<Guid> m_filter;

		internal SelectableResourceLibrary( ResourceManagerDS.LibrariesRow row, ObservableCollection<Guid> filter )
			: base( row )
		{
			m_filter = filter;
			m_filter.CollectionChanged += new NotifyCollectionChangedEventHandler( OnFilterCollectionChanged );

			if( m_filter.Count != 0 )
				m_included = !m_filter.Contains( LibraryID );
		}

		public bool Included
		{
			get
			{
				return m_included;
			}
			set
			{
				if( m_included == value )
					return;

				// The setter never writes m_included itself. For example, setting false adds the
				// ID, the change event runs OnFilterCollectionChanged, Contains now finds the ID,
				// and m_included turns false.
				if( value )
					m_filter.Remove( LibraryID );
				else
					m_filter.Add( LibraryID );
			}
		}

		/// <summary>Notifies the contents of the collection change</summary>
		/// <param name="sender">This parameter is not used.</param>
		/// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
		protected virtual void OnFilterCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
		{
			bool included = m_included;

			if( m_filter.Count == 0 )
				included = true;
			else
				included = !m_filter.Contains( LibraryID );

			// Edits to the shared filter that concern other libraries leave this result unchanged,
			// so they raise no notification here.
			if( included != m_included )
			{
				m_included = included;
				NotifyPropertyChanged( kIncludedArgs );
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected void NotifyPropertyChanged( PropertyChangedEventArgs e )
		{
			// Copying the handler first means one removed between the null check and the call is
			// not invoked through a null reference.
			var evt = this.PropertyChanged;
			if( evt != null )
				evt( this, e );
		}
		static readonly PropertyChangedEventArgs kIncludedArgs = new PropertyChangedEventArgs( nameof( Included ) );
	}
}
