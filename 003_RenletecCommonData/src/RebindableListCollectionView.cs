/*
 * An ICollectionView over a list that can be swapped at run time, given directly or as a
 * Lazy<IList>. The nested ListSource holds the current source and whether the view owns it, and
 * lazily detects whether that source supports sorting or acts as an items-provider collection.
 * Each Bind or Unbind disposes an owned previous source and copies the new source's sort
 * descriptions into the view. It also resets the current position and raises reset,
 * current-changed and Count notifications. Editing SortDescriptions only flags a refresh; Refresh,
 * or closing the last DeferRefresh scope, pushes the sort to the source and reselects the previous
 * current item.
 */
using Renletec.Common.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;

namespace Renletec.Common.Data
{
    public class RebindableListCollectionView : ICollectionView, IEnumerable, INotifyCollectionChanged, INotifyPropertyChanged, IDisposable, IItemsProviderCollection
    {
        public RebindableListCollectionView()
        {
            // The sort collection comes from a field initializer, which runs before this body, so
            // it exists for the subscription on the next line.
            NeedRefresh = false;
            ((INotifyCollectionChanged)m_sort).CollectionChanged += OnSortingChanged;
        }
        /// <summary>
        /// Without the sourceOwner argument the view does not own the list and never disposes it.
        /// </summary>
        public RebindableListCollectionView(IList source) : this()
        {
            Bind(source);
        }
        public RebindableListCollectionView(IList source, bool sourceOwner) : this()
        {
            Bind(source, sourceOwner);
        }
        public RebindableListCollectionView(Lazy<IList> source) : this()
        {
            Bind(source);
        }
        public RebindableListCollectionView(Lazy<IList> source, bool sourceOwner) : this()
        {
            Bind(source, sourceOwner);
        }
        /// <summary>
        /// The finalizer path does nothing (Dispose(false) returns at once), so an owned source is
        /// disposed only by an explicit Dispose.
        /// </summary>
        ~RebindableListCollectionView()
        {
            Dispose(false);
        }

        #region Bindng
        public bool IsBound
        {
            // A bound lazy source counts as bound even before its value has been created.
            get { return m_source.IsBound; }
        }
        public void Bind(IList source)
        {
            Bind(source, false);
        }
        public void Bind(IList source, bool sourceOwner)
        {
            // ListSource.Bind disposes an owned previous source first, then InternalRebind reloads
            // the sort and resets the current position.
            m_source.Bind(source, sourceOwner);
            InternalRebind();
        }
        public void Bind(Lazy<IList> source)
        {
            Bind(source, false);
        }
        public void Bind(Lazy<IList> source, bool sourceOwner)
        {
            m_source.Bind(source, sourceOwner);
            InternalRebind();
        }
        public void Unbind()
        {
            // The previous source is disposed according to its own ownership flag; the true here
            // applies only to the null that replaces it.
            m_source.Bind((IList)null, true);
            InternalRebind();
        }
        #endregion

        #region ICollectionView Implementation
        public bool CanFilter { get { return false; } }
        public bool CanGroup { get { return false; } }
        public bool CanSort { get { return true; } }
        public Predicate<object> Filter { get; set; }
        public ObservableCollection<GroupDescription> GroupDescriptions { get; private set; }
        public ReadOnlyObservableCollection<object> Groups { get; private set; }
        public CultureInfo Culture { get; set; }
        /// <summary>
        /// The current item is read through the stored index each time, so it follows whatever the
        /// source now holds at that position.
        /// </summary>
        public object CurrentItem { get { return GetCurrentItem(); } }
        public int CurrentPosition { get { return m_selectedIndex; } }
        public bool IsCurrentAfterLast
        {
            get
            {
                // An unbound view reads the shared empty list rather than null, so this branch is
                // reached only when a lazy source produces null.
                if (SourceList == null)
                {
                    return true;
                }
                else
                {
                    // Position -1 counts as before-first, not after-last; on an empty list at -1
                    // this is false while IsCurrentBeforeFirst is true.
                    return m_selectedIndex >= SourceList.Count;
                }
            }
        }
        public bool IsCurrentBeforeFirst
        {
            get
            {
                if (SourceList == null)
                {
                    return true;
                }
                else
                {
                    return m_selectedIndex < 0;
                }
            }
        }
        public bool IsEmpty
        {
            get
            {
                if (SourceList == null)
                {
                    return true;
                }
                else
                {
                    return SourceList.Count == 0;
                }
            }
        }
        /// <summary>
        /// The live collection is returned; callers' edits reach OnSortingChanged through the
        /// subscription.
        /// </summary>
        public SortDescriptionCollection SortDescriptions { get { return m_sort; } }
        public IEnumerable SourceCollection { get { return SourceList; } }
        public bool Contains(object item)
        {
            if (SourceList == null)
            {
                return false;
            }
            else
            {
                return SourceList.Contains(item);
            }
        }
        public IDisposable DeferRefresh()
        {
            // Scopes can nest; each returned object must be disposed once to close its scope, and
            // only closing the last one refreshes.
            BeginDeffer();
            return new DeferedRefreshImpl(this);
        }
        public bool MoveCurrentTo(object item)
        {
            if (SourceList == null)
            {
                return false;
            }
            // A missing item gives -1, and because the range check is off, that clears the current
            // position instead of failing.
            int idx = SourceList.IndexOf(item);
            return ExecuteMoveCurrent(idx, false);
        }
        public bool MoveCurrentToFirst()
        {
            if (SourceList == null)
            {
                return false;
            }
            // With the range check on, an empty list makes this return false and leaves the
            // position unchanged.
            return ExecuteMoveCurrent(0, true);
        }
        public bool MoveCurrentToLast()
        {
            if (SourceList == null)
            {
                return false;
            }
            // On an empty list Count - 1 is -1, which clears the position and still reports
            // success.
            return ExecuteMoveCurrent(SourceList.Count - 1, false);
        }
        public bool MoveCurrentToNext()
        {
            if (SourceList == null)
            {
                return false;
            }
            // From the last item the index equals Count, so the move fails and the position stays
            // on the last item.
            return ExecuteMoveCurrent(m_selectedIndex + 1, true);
        }
        public bool MoveCurrentToPosition(int position)
        {
            if (SourceList == null)
            {
                return false;
            }
            // Negative positions skip the range check and clear the current item (for example -5
            // becomes -1), while a position of Count or more returns false.
            return ExecuteMoveCurrent(position, (position >= 0));
        }
        public bool MoveCurrentToPrevious()
        {
            if (SourceList == null)
            {
                return false;
            }
            return ExecuteMoveCurrent(m_selectedIndex - 1, true);
        }
        public void Refresh()
        {
            // Refresh is rejected while any DeferRefresh scope is open.
            VerifyDeffered();
            // Unlike closing a deferral, an explicit Refresh always refreshes and raises a reset,
            // whether or not the sort changed.
            InternalRefresh();
            RaiseCollectionChanged(kResetArgs);
        }
        public IEnumerator GetEnumerator()
        {
            if (SourceList == null)
            {
                throw new InvalidOperationException();
            }
            else
            {
                return SourceList.GetEnumerator();
            }
        }
        public event EventHandler CurrentChanged;
        public event CurrentChangingEventHandler CurrentChanging;
        #endregion

        #region INotifyCollectionChanged Implementation
        private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Copying the delegate first keeps a handler that unsubscribes between the check and
            // the call from causing a null invoke.
            var temp = CollectionChanged;
            if (temp != null)
            {
                temp.Invoke(this, e);
            }
        }
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        #endregion

        #region IDisposable Implementation
        public void Dispose()
        {
            if (!m_isDisposed)
            {
                // The flag makes a second Dispose a no-op and stops the finalizer from running
                // after the first.
                Dispose(true);
                m_isDisposed = true;
                GC.SuppressFinalize(this);
            }
        }
        protected virtual void Dispose(bool disposing)
        {
            // From the finalizer, other managed objects may already be finalized, so nothing is
            // touched.
            if (!disposing)
            {
                return;
            }
            // An owned source is disposed on a pool thread; the capability lazies are replaced
            // along with it.
            m_source.DisposeSource();
            // The handler is detached before the sort collection is dropped so it no longer keeps
            // this view reachable.
            if (m_sort != null)
            {
                ((INotifyCollectionChanged)m_sort).CollectionChanged -= OnSortingChanged;
                m_sort = null;
            }
        }
        #endregion

        #region Implementation readonly
        /// <summary>
        /// This is never null while unbound, because ListSource substitutes a shared empty list.
        /// </summary>
        private IList SourceList
        {
            get { return m_source.SourceList; }
        }
        private bool IsDeffered
        {
            get { return m_defferCount != 0; }
        }
        private bool NeedRefresh { get; set; }
        #endregion

        #region Deffere implementation
        private void VerifyDeffered()
        {
            if (IsDeffered)
            {
                throw new InvalidOperationException("Deffered operation pending.");
            }
        }
        private void BeginDeffer()
        {
            // There is no upper limit; each increment must be paired with EndDeffer through the
            // scope object's Dispose.
            m_defferCount++;
        }
        private class DeferedRefreshImpl : IDisposable
        {
            public DeferedRefreshImpl(RebindableListCollectionView target)
            {
                m_target = target;
            }
            public void Dispose()
            {
                // Clearing the target makes repeated disposals of one scope decrement the counter
                // only once.
                if (m_target != null)
                {
                    m_target.EndDeffer();
                    m_target = null;
                }
                GC.SuppressFinalize(this);
            }
            private RebindableListCollectionView m_target;
        }
        private void EndDeffer()
        {
            --m_defferCount;
            // Only the outermost scope acts: it refreshes when the sort changed during the
            // deferral, and it raises a reset either way.
            if (m_defferCount == 0)
            {
                if (NeedRefresh)
                {
                    InternalRefresh();
                }
                RaiseCollectionChanged(kResetArgs);
            }
        }
        #endregion

        #region Current management implemenation
        private bool ExecuteMoveCurrent(int idx, bool checkRange)
        {
            // The range is checked against the current Count; with checkRange the move fails, and
            // without it an out-of-range index means no current item (-1).
            if (idx < 0 || idx >= SourceList.Count)
            {
                if (checkRange)
                {
                    return false;
                }
                else
                {
                    idx = -1;
                }
            }
            // Moving to the position already held succeeds without raising any event.
            if (idx == m_selectedIndex)
            {
                return true;
            }
            // Any CurrentChanging handler that sets Cancel aborts the move, leaving the position
            // as it was and returning false.
            if (!RaiseCurrentChanging())
            {
                return false;
            }
            m_selectedIndex = idx;
            RaiseCurrentChanged();
            return true;
        }
        private bool RaiseCurrentChanging()
        {
            var temp = CurrentChanging;
            if (temp != null)
            {
                var args = new CurrentChangingEventArgs(true);
                temp(this, args);
                if (args.Cancel)
                {
                    return false;
                }
            }
            return true;
        }
        private void RaiseCurrentChanged()
        {
            var temp = CurrentChanged;
            if (temp != null)
            {
                temp(this, EventArgs.Empty);
            }
        }
        private object GetCurrentItem()
        {
            if (SourceList == null)
            {
                return null;
            }
            else if ((m_selectedIndex < 0) || (m_selectedIndex >= SourceList.Count))
            {
                return null;
            }
            else
            {
                return SourceList[m_selectedIndex];
            }
        }
        #endregion

        #region Binding implementation
        private void InternalRefresh()
        {
            if (SourceList == null)
            {
                return;
            }
            // The item is captured, not the index, so after a re-sort the same object is
            // reselected; an item that moves from index 2 to 7 leaves the position at 7, and a
            // vanished item leaves -1.
            object current = CurrentItem;
            // The sort is pushed only when the view has descriptions and the source can sort, so
            // clearing all view descriptions leaves the source's earlier sort in place.
            if ((SortDescriptions.Count > 0) && (m_source.SupportsSorting != null))
            {
                m_source.SupportsSorting.SortDescriptions.Clear();
                m_source.SupportsSorting.SortDescriptions.AddRange(SortDescriptions);
            }
            // The base hook does nothing; the generic subclass uses it to reload virtualizing
            // collections.
            ExecuteRefresh(SourceList);
            m_selectedIndex = (current != null ? SourceList.IndexOf(current) : -1);
            NeedRefresh = false;
        }
        /// <summary>
        /// The sort handler is detached while m_sort is reloaded so that copying the source's
        /// descriptions does not flag a refresh.
        /// </summary>
        private void InternalRebind()
        {
            ((INotifyCollectionChanged)m_sort).CollectionChanged -= OnSortingChanged;
            m_sort.Clear();
            // Reading SupportsSorting evaluates SourceList, so binding a lazy source creates its
            // value here, during Bind.
            if (m_source.SupportsSorting != null)
            {
                m_sort.AddRange(m_source.SupportsSorting.SortDescriptions);
            }
            ((INotifyCollectionChanged)m_sort).CollectionChanged += OnSortingChanged;

            // The position is reset directly, without CurrentChanging, so listeners cannot cancel
            // a rebind.
            m_selectedIndex = -1;
            NeedRefresh = false;
            RaiseCollectionChanged(kResetArgs);
            RaiseCurrentChanged();
            NotifyPropertyChanged(kCountArgs);
        }
        protected virtual void ExecuteRefresh(IList sourceList)
        {
            // Do Nothing;
        }
        /// <summary>
        /// This is overridable so the generic subclass can route lookups of other item types
        /// through the provider chain.
        /// </summary>
        protected virtual int ExecuteIndexOf(IList sourceList, object value)
        {
            return sourceList.IndexOf(value);
        }
        private void OnSortingChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Sort edits on a source that cannot sort are kept in the view but never trigger a
            // refresh.
            if (m_source.SupportsSorting != null)
            {
                NeedRefresh = true;
            }
        }
        #endregion

        #region IList Implemenation
        public int Count
        {
            get
            {
				if (SourceList == null)
				{
					return 0;
				}
				else
				{
					return SourceList.Count;
				}
            }
        }
        public object this[int index]
        {
            get
            {
				if (SourceList == null)
				{
					throw new InvalidOperationException();
				}
				else
				{
					// An out-of-range index is passed straight to the source list, which decides
					// what to throw.
					return SourceList[index];
				}
            }
        }
        public int IndexOf(object value)
        {
			if (SourceList == null)
			{
				return -1;
			}
			else
			{
				// Lookups go through the overridable hook, unlike the IndexOf calls used for
				// currency, which query the list directly.
				return ExecuteIndexOf(SourceList, value);
			}
        }
        #endregion
        #region INotifyPropertyChanged Implementation
        protected void NotifyPropertyChanged(PropertyChangedEventArgs e)
        {
            var temp = PropertyChanged;
            if (temp != null)
            {
                temp(this, e);
            }
        }
        protected void NotifyPropertyChanged(string propertyName)
        {
            NotifyPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        /// <summary>
        /// Exposing the source's provider collection lets the items-provider extension methods walk
        /// through this view to the underlying provider.
        /// </summary>
        public object CollectionProvider { get { return m_source.ItemsProviderCollection; } }
        #region Fields
        /// <summary>
        /// ListSource holds at most one of a direct list or a lazy list, whether the view owns it,
        /// and capability lookups that are re-created for each new source.
        /// </summary>
        private class ListSource
        {
            public ListSource()
            {
                m_supportsSorting = CreateLazySupportsSorting();
                m_itemsProviderCollection = CreateLazyItemsProviderCollection();
            }
            public IList SourceList
            {
                get
                {
                    // Both Bind overloads dispose first and clear both fields, so only one of the
                    // two sources is ever set.
                    if (m_source != null)
                    {
                        return m_source;
                    }
                    else if (m_lazySource != null)
                    {
                        return m_lazySource.Value;
                    }
                    else
                    {
                        return kEmptyList;
                    }
                }
            }
            public bool IsBound
            {
                get
                {
                    return (m_source != null) || (m_lazySource != null);
                }
            }
            public ISupportsSorting SupportsSorting
            {
                // The lazies are thread-safe and run once per binding; the lookup casts the source
                // list, which creates a lazy source's value.
                get { return m_supportsSorting.Value; }
            }
            public IItemsProviderCollection ItemsProviderCollection
            {
                get { return m_itemsProviderCollection.Value; }
            }
            public void Bind(IList source, bool sourceOwner)
            {
                DisposeSource();
                m_source = source;
                m_sourceOwner = sourceOwner;
            }
            public void Bind(Lazy<IList> source, bool sourceOwner)
            {
                DisposeSource();
                m_lazySource = source;
                m_sourceOwner = sourceOwner;
            }
            public void DisposeSource()
            {
                // Only owned sources are disposed, on a pool thread; a lazy source whose value was
                // never created is left alone rather than built just to dispose it.
                if (m_sourceOwner)
                {
                    if (m_source != null)
                    {
                        m_source.AsyncDispose();
                    }
                    else if (m_lazySource != null)
                    {
                        m_lazySource.AsyncDispose();
                    }
                }
                m_source = null;
                m_lazySource = null;
                // New lazies make the next source's capabilities be detected afresh instead of
                // reusing the old source's.
                m_supportsSorting = CreateLazySupportsSorting();
                m_itemsProviderCollection = CreateLazyItemsProviderCollection();
            }
            private IList m_source;
            private Lazy<IList> m_lazySource;
            private bool m_sourceOwner;
            private Lazy<ISupportsSorting> m_supportsSorting;
            private Lazy<IItemsProviderCollection> m_itemsProviderCollection;
            private Lazy<ISupportsSorting> CreateLazySupportsSorting()
            {
                return new Lazy<ISupportsSorting>(
                    delegate()
                    {
                        return this.SourceList as ISupportsSorting;
                    }, true);
            }
            private Lazy<IItemsProviderCollection> CreateLazyItemsProviderCollection()
            {
                return new Lazy<IItemsProviderCollection>(
                    delegate()
                    {
                        return this.SourceList as IItemsProviderCollection;
                    }, true);
            }
            /// <summary>
            /// All unbound views share this single empty list instance.
            /// </summary>
            private static readonly ArrayList kEmptyList = new ArrayList();
        }
        private ListSource m_source = new ListSource();
        /// <summary>
        /// -1 means there is no current item.
        /// </summary>
        private int m_selectedIndex = -1;
        private SortDescriptionCollection m_sort = new SortDescriptionCollection();
        private int m_defferCount;
        private bool m_isDisposed;

        protected static readonly NotifyCollectionChangedEventArgs kResetArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
        protected static readonly PropertyChangedEventArgs kCountArgs = new PropertyChangedEventArgs("Count");
        #endregion
    }

}
