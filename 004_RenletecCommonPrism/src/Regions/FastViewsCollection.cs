/*
 * Keeps region views in a SortedSet ordered by a replaceable comparison. Ties are broken by the
 * items' own IComparable order when both have the same type, and then by an insertion sequence
 * number from MetadataProvider. Each mutation runs inside a transaction scope that records at most
 * one removal and one addition. When the scope is disposed it raises matching Remove/Add events
 * with indices, or a single Reset if more changed. BeginEdit opens an outer batch that later
 * mutations join through NestedTransaction, so their events wait until EndEdit brings the nesting
 * level back to zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Prism.Regions;

namespace Renletec.Common.Prism.Regions {
    /// <summary>
    /// An observable views collection kept sorted by the region's sort comparison.
    /// </summary>
    internal class FastViewsCollection : IViewsCollection, INotifyCollectionChanged, System.ComponentModel.IEditableObject {
        /// <summary>
        /// One instance is shared by every comparer this collection builds, so insertion numbers
        /// survive a change of SortComparison and tie order stays the same after re-sorting.
        /// </summary>
        private readonly MetadataProvider m_metadata = new MetadataProvider();
        private Comparison<object> m_sort;
        private SortedSet<Object> m_data;
        private ITransactionScope m_transaction;
        private int m_transactionLevel;

        public FastViewsCollection() {
            m_sort = Region.DefaultSortComparison;
            m_data = new SortedSet<object>(new DelegateComparer(m_sort, m_metadata));
        }

        public Comparison<object> SortComparison {
            get => m_sort;
            set {
                if (m_sort == value)
                    return;

                m_sort = value;
                // The new set copies the existing items under the new comparer. Because the order
                // may change wholesale, a Reset is raised, or deferred into the open batch.
                m_data = new SortedSet<object>(m_data, new DelegateComparer(m_sort, m_metadata));
                using (var scope = GetTransactionScope()) {
                    scope.Reset();
                }
            }
        }

        public int Count => m_data.Count;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public bool Contains(object value) {
            return m_data.Contains(value);
        }


        public IEnumerator<object> GetEnumerator() {
            return m_data.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return m_data.GetEnumerator();
        }


        public void Add(object value) {
            using (var propsAgg = GetTransactionScope()) {
                // The comparer runs before the item is registered, so the new item is treated as
                // having the next sequence number. AddItem then stores that same number. Example:
                // with tied items numbered 0 and 1, the new one compares as 2 and lands after
                // them, then is recorded as 2.
                if (m_data.Add(value)) {
                    m_metadata.AddItem(value);
                    // The index is found by a linear walk after insertion, so it is the item's
                    // final position.
                    propsAgg.AddItem(value, FindIndex(m_data, value));
                }
            }
        }

        public void Remove(object value) {
            using (var aggr = GetTransactionScope()) {
                // The index must be read before removal, since afterwards FindIndex returns -1.
                var index = FindIndex(m_data, value);
                if (m_data.Remove(value)) {
                    aggr.RemoveItem(value, index);
                    // Metadata is dropped only after the set removal, because the comparer still
                    // needs the sequence number to locate the item among ties.
                    m_metadata.RemoveItem(value);
                }
            }
        }

        public void Clear() {
            using (var aggr = GetTransactionScope()) {
                m_data.Clear();
                // Clearing also restarts sequence numbers at 0. A Reset is raised even when the
                // collection was already empty.
                m_metadata.Clear();
                aggr.Reset();
            }
        }


        /// <summary>
        /// Nested calls only raise the level; mutations in between share the one outer batch.
        /// </summary>
        public void BeginEdit() {
            if (m_transaction == null) {
                m_transaction = new BatchTransation(this);
                m_transactionLevel = 1;
            }
            else
                m_transactionLevel++;
        }

        public void EndEdit() {
            if (m_transaction == null)
                throw new InvalidOperationException();

            // Only the call that closes the outermost level disposes the batch, which raises its
            // collected events.
            if (--m_transactionLevel == 0) {
                m_transaction.Dispose();
                m_transaction = null;
            }
        }

        public void CancelEdit() {
            throw new NotSupportedException();
        }


        internal void RaiseCollectionChanged(NotifyCollectionChangedEventArgs e) {
            CollectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Outside an edit, each call gets its own batch that raises events when disposed. Inside
        /// an edit, the returned scope only forwards to the open batch.
        /// </summary>
        private ITransactionScope GetTransactionScope() {
            return m_transaction == null
                ? (ITransactionScope) new BatchTransation(this)
                : new NestedTransaction(m_transaction);
        }

        /// <summary>
        /// Matches by reference (object ==) and returns -1 when the value is absent.
        /// </summary>
        private static int FindIndex(IEnumerable<object> data, object value) {
            int index = 0;
            foreach (var o in data) {
                if (o == value)
                    return index;

                index++;
            }

            return -1;
        }


        private class MetadataProvider {
            private readonly Dictionary<object, int> m_metadata = new Dictionary<object, int>();
            private int m_nextSeqNumber;

            /// <summary>
            /// Unregistered items get the next unused number, so they compare after every
            /// registered item.
            /// </summary>
            public int GetItemSequenceNumber(object item) {
                return !m_metadata.TryGetValue(item, out var result)
                    ? m_nextSeqNumber
                    : result;
            }

            public void AddItem(object item) {
                m_metadata.Add(item, m_nextSeqNumber++);
            }

            public void RemoveItem(object item) {
                m_metadata.Remove(item);
            }

            public void Clear() {
                m_metadata.Clear();
                m_nextSeqNumber = 0;
            }
        }

        private class DelegateComparer : IComparer<object> {
            private readonly MetadataProvider m_metadata;
            private readonly Comparison<object> m_sort;

            public DelegateComparer(Comparison<object> sort, MetadataProvider metadata) {
                m_sort = sort;
                m_metadata = metadata;
            }

            /// <summary>
            /// Identical references keep result 0, so SortedSet rejects re-adding the same object.
            /// Distinct objects only compare 0 if the sort, the IComparable fallback and the
            /// sequence numbers all tie.
            /// </summary>
            public int Compare(object x, object y) {
                var result = m_sort(x, y);
                if (result == 0 && x != y) {
                    // Comparer.Default is used only when both objects share a type and x is
                    // IComparable.
                    if (x is IComparable && y != null && x.GetType() == y.GetType())
                        result = Comparer.Default.Compare(x, y);
                    if (result == 0)
                        result = Comparer<int>.Default.Compare(m_metadata.GetItemSequenceNumber(x), m_metadata.GetItemSequenceNumber(y));
                }

                return result;
            }
        }


        private interface ITransactionScope : IDisposable {
            void AddItem(object item, int index);
            void RemoveItem(object item, int index);
            void Reset();
        }

        /// <summary>
        /// Records the first added and the first removed item. A second item of the same kind, or
        /// an explicit Reset, turns the batch into a single Reset notification. Example: adding two
        /// views in one batch raises one Reset, not two Adds.
        /// </summary>
        private sealed class BatchTransation : ITransactionScope {
            private object m_firstAddedObj;
            private object m_firstRemovedObj;
            private int m_addedIndex = -1;
            private int m_removedIndex = -1;
            private bool m_isReset;
            private FastViewsCollection m_target;


            public BatchTransation(FastViewsCollection target) {
                m_target = target;
            }

            public void AddItem(object item, int index) {
                if (m_isReset)
                    return;

                if (m_firstAddedObj != null) {
                    m_isReset = true;
                    return;
                }

                m_firstAddedObj = item;
                m_addedIndex = index;
            }

            public void RemoveItem(object item, int index) {
                if (m_isReset)
                    return;

                if (m_firstRemovedObj != null) {
                    m_isReset = true;
                    return;
                }

                m_firstRemovedObj = item;
                m_removedIndex = index;
            }

            public void Reset() {
                m_isReset = true;
            }

            /// <summary>
            /// Clearing m_target makes a second Dispose do nothing.
            /// </summary>
            public void Dispose() {
                if (m_target == null)
                    return;

                if (m_isReset) {
                    m_target.RaiseCollectionChanged(
                        new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
                else {
                    // The removal is raised before the addition. A remove-then-add pair, such as a
                    // replacement, is reported in that order.
                    if (m_firstRemovedObj != null) {
                        m_target.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(
                            NotifyCollectionChangedAction.Remove, new[] {m_firstRemovedObj}, m_removedIndex));
                    }

                    if (m_firstAddedObj != null) {
                        m_target.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(
                            NotifyCollectionChangedAction.Add, new[] {m_firstAddedObj}, m_addedIndex));
                    }
                }

                m_target = null;
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Forwards every change to the enclosing batch. Disposing it only drops the reference and
        /// raises nothing itself.
        /// </summary>
        private sealed class NestedTransaction : ITransactionScope {
            private ITransactionScope m_outerScope;

            public NestedTransaction(ITransactionScope outerScope) {
                m_outerScope = outerScope;
            }

            public void AddItem(object item, int index) {
                m_outerScope.AddItem(item, index);
            }

            public void Dispose() {
                m_outerScope = null;
            }

            public void RemoveItem(object item, int index) {
                m_outerScope.RemoveItem(item, index);
            }

            public void Reset() {
                m_outerScope.Reset();
            }
        }
    }
}
