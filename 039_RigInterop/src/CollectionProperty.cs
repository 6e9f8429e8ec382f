/*
 * CollectionProperty exposes a native collection property as a live IList<T>. It reaches that
 * collection through an IComCollectionAccessorWrapper<T> and raises INotifyCollectionChanged and
 * property-change events. Bind stores the typed wrapper, calls the base Bind, and then raises a
 * Value change followed by a Reset; Unbind and external changes raise a Reset as well. Element
 * access goes through the wrapper under SyncRoot, and Count reads as 0 while the property is not
 * valid. Writes happen only through the indexer setter, the Count setter and Clear.
 * CollectionChanged is posted to the SynchronizationContext captured at construction when one
 * exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using Renletec.Common.Utility;
using Rig.Interop.Com;

namespace Rig.Interop
{
    public class CollectionProperty<T> : PropertyBase, ITypedValue<IList<T>>, IList<T>, INotifyCollectionChanged
    {
        #region constants
        /// <summary>
        /// Built once from the Value expression, so the property name stays in step with the member
        /// name.
        /// </summary>
        protected static readonly PropertyChangedEventArgs kTypedValuePropertyArgs = PropertyExtensions.CreateEventArgs<CollectionProperty<T>>( m => m.Value );
        /// <summary>
        /// "Item[]" is the indexer name that binding engines watch; it is raised after every
        /// collection change so indexer bindings refresh.
        /// </summary>
        protected static readonly PropertyChangedEventArgs kItemPropertyArgs = new PropertyChangedEventArgs( "Item[]" );
        /// <summary>
        /// One shared Reset instance serves every full refresh.
        /// </summary>
        protected static readonly NotifyCollectionChangedEventArgs kNotifyResetArgs = new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset );
        #endregion

        #region INotifyCollectionChanged
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        #endregion

        #region construction
        public CollectionProperty( string propertyName ) : base( propertyName )
        {
            // This is null on a thread without a context, and CollectionChanged is then invoked
            // synchronously on whichever thread raises it.
            m_collectionSyncCtx = SynchronizationContext.Current;
        }
        #endregion

        #region PropertyBase : IProperty
        public override object PropertyValue
        {
            get { return Value; }
            // The collection cannot be replaced as a whole; contents change through the indexer,
            // Count or Clear.
            set { throw new NotImplementedException( "Operation not supported on collection properties" ); }
        }
        #endregion

        #region ITypedValue<IList<T>>
        public IList<T> Value
        {
            // Value is the list itself, so it is a live view, not a snapshot.
            get { return this; }
            set { throw new NotImplementedException( "Operation not supported on collection properties" ); }
        }
        #endregion

        #region internal
        internal override bool Bind( IProperty property, IComAccessorWrapper accessor, PropertyManager manager )
        {
            // lock to avoid binding potentially while still in use
            lock( SyncRoot )
            {
                // A wrapper of the wrong type fails the bind before the base class is touched.
                m_typedWrapper = accessor as IComCollectionAccessorWrapper<T>;
                if( m_typedWrapper == null )
                {
                    return false;
                }
                if( !base.Bind( property, accessor, manager ) )
                {
                    // This rolls back the typed wrapper so a failed base bind leaves no half-bound
                    // state.
                    m_typedWrapper = null;
                    return false;
                }
            }

            // notify of value & state changes, reset notification must be executed last
            // since clients must handle binding and value notifications before being
            // able to process the collection change notification.
            RaisePropertyChanged( kTypedValuePropertyArgs );
            RaiseCollectionChanged( kNotifyResetArgs );
            return true;
        }

        public override void Unbind()
        {
            // lock to avoid unbinding potentially while still in use
            lock( SyncRoot )
            {
                // The wrapper is cleared under the lock, so it is not swapped out while another
                // thread holds SyncRoot for an element access.
                m_typedWrapper = null;
            }
            base.Unbind();
            RaiseCollectionChanged( kNotifyResetArgs );
        }

        protected override void ExternalPropertyChange()
        {
            // value changed externally we need a full refresh/reset
            RaiseCollectionChanged( kNotifyResetArgs );
        }
        #endregion

        #region protected
        /// <summary>
        /// Raise the <see cref="CollectionChanged" /> event on the captured synchronization context and the item property changed event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected void RaiseCollectionChanged( NotifyCollectionChangedEventArgs e )
        {
            // Copying the delegate keeps an unsubscribe between the null check and the call from
            // causing a NullReferenceException; the posted lambda captures this same copy.
            var handle = CollectionChanged;
            if( handle != null )
            {
                if( m_collectionSyncCtx != null )
                {
                    // Post is asynchronous, so handlers may run after later changes, and a Reset
                    // makes them re-read the whole list.
                    m_collectionSyncCtx.Post( _ => { handle( this, e ); }, null );
                }
                else
                {
                    handle( this, e );
                }
            }
            RaisePropertyChanged( kItemPropertyArgs );
        }

        /// <summary>
        /// This returns null when T does not implement IEquatable&lt;T&gt; or when the item is
        /// null, and IndexOf then falls back to object.Equals.
        /// </summary>
        protected static IEquatable<T> ToEquatible( T item )
        {
            return item as IEquatable<T>;
        }

        protected int IndexOfEquatible( IEquatable<T> item )
        {
            lock( SyncRoot )
            {
                for( var idx = 0; idx < Count; idx++ )
                {
                    // item is known to be non-null here, so calling Equals on it cannot throw.
                    if( item.Equals( this[idx] ) )
                    {
                        return idx;
                    }
                }
            }
            return -1;
        }

        protected int IndexOfObject( T item )
        {
            lock( SyncRoot )
            {
                for( var idx = 0; idx < Count; idx++ )
                {
                    // object.Equals handles a null item or a null element without throwing.
                    if( object.Equals( item, this[idx] ) )
                    {
                        return idx;
                    }
                }
            }
            return -1;
        }
        #endregion

        #region IList<T>
        /// <summary>
        /// This is a linear scan that returns the first match or -1; when unbound, Count is 0 and
        /// the result is always -1.
        /// </summary>
        public int IndexOf( T item )
        {
            var equatable = ToEquatible( item );
            if( equatable != null )
            {
                return IndexOfEquatible( equatable );
            }
            return IndexOfObject( item );
        }

        public void Insert( int index, T item )
        {
            throw new NotSupportedException();
        }

        public void RemoveAt( int index )
        {
            throw new NotSupportedException();
        }

        public T this[int index]
        {
            get
            {
                // The bounds check reads Count, which takes SyncRoot itself; lock is reentrant, so
                // the nested locking below is fine.
                if( 0 > index || Count <= index )
                {
                    throw new ArgumentOutOfRangeException();
                }
                lock( SyncRoot )
                {
                    return m_typedWrapper[index];
                }
            }
            set
            {
                if( IsReadOnly )
                {
                    throw new NotSupportedException( "collection is read-only" );
                }
                if( 0 > index || Count <= index )
                {
                    throw new ArgumentOutOfRangeException();
                }
                var old = default( T );
                lock( SyncRoot )
                {
                    old = m_typedWrapper[index];
                    // Writing a value equal to the current element is skipped with no event, for
                    // example "a" over "a"; a null value is always written.
                    if( value != null && value.Equals( old ) )
                    {
                        return;
                    }
                    m_typedWrapper[index] = value;
                }
                // Replace carries the new item, the old item and the index, and is raised after
                // the lock is released so handlers are not run while it is held.
                var e = new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Replace, value, old, index );
                RaiseCollectionChanged( e );
            }
        }

        public void Add( T item )
        {
            throw new NotSupportedException();
        }

        public void Clear()
        {
            // Clear is refused while the property is unbound or read-only.
            if( !IsValid || IsReadOnly )
            {
                throw new NotSupportedException();
            }

            lock( SyncRoot )
            {
                // Clearing is done by setting the native count to zero; a Reset is raised
                // afterwards outside the lock.
                m_typedWrapper.Count = 0;
            }
            RaiseCollectionChanged( kNotifyResetArgs );
        }

        public bool Contains( T item )
        {
            return -1 != IndexOf( item );
        }

        public void CopyTo( T[] array, int arrayIndex )
        {
            if( array == null )
            {
                throw new ArgumentNullException();
            }
            if( 0 > arrayIndex )
            {
                throw new ArgumentOutOfRangeException();
            }
            lock( SyncRoot )
            {
                // The whole range must fit: for Count 3 and arrayIndex 2, array.Length must be at
                // least 5.
                if( array.Length < arrayIndex + Count )
                {
                    throw new ArgumentException();
                }
                for( var idx = 0; idx < Count; idx++ )
                {
                    array[arrayIndex + idx] = this[idx];
                }
            }
        }

        public int Count
        {
            // The wrapper count is read under the lock and reported as 0 when the property is not
            // valid.
            get { var idx = 0; lock( SyncRoot ) { idx = IsValid ? m_typedWrapper.Count : 0; } return idx; }
            // The setter resizes the native collection directly, does nothing when the property is
            // not valid, and unlike Clear it raises no notification.
            set
            {
                lock( SyncRoot )
                {
                    if( IsValid )
                    {
                        m_typedWrapper.Count = value;
                    }
                }
            }
        }

        public bool Remove( T item )
        {
            if( !IsValid || IsReadOnly )
            {
                throw new NotSupportedException();
            }
            lock( SyncRoot )
            {
                var idx = IndexOf( item );
                if( 0 > idx )
                {
                    return false;
                }
                RemoveAt( idx );
                return true;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Enumeration goes through ListEnumerator over this list rather than over the wrapper
            // directly.
            return new ListEnumerator<T>( this );
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region internal
        internal override Type ComAccessorType
        {
            // This tells the binding code which accessor wrapper type the property must be given.
            get { return typeof( IComCollectionAccessorWrapper<T> ); }
        }
        #endregion

        #region members
        private SynchronizationContext m_collectionSyncCtx;
        private IComCollectionAccessorWrapper<T> m_typedWrapper;
        #endregion
    }
}
