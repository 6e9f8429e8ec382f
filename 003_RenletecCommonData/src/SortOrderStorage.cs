/*
 * Remembers a sort order that can be captured from a sortable collection, a collection view, a
 * list or a single description, and restored to a default with Reset. Capturing from a null
 * source, an uncreated lazy or a source with no descriptions keeps the previous order, while
 * storing one description always replaces it. SortDescriptions returns the stored list itself, so
 * callers see later changes and can edit it.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Renletec.Common.Data
{
    public class SortOrderStorage
    {
        private readonly SortDescription m_defaultSort;
        private readonly List<SortDescription> m_sortStore = new List<SortDescription>();

        public SortOrderStorage()
        {
            // With no default given, the store starts empty and Reset stores a SortDescription
            // with no property name, which ToSqlSort renders as an empty string.
            m_defaultSort = new SortDescription();
        }

        /// <summary>
        /// The chained constructor runs first, then this overwrites the read-only default, which is
        /// allowed inside a constructor.
        /// </summary>
        public SortOrderStorage(SortDescription defaultSort) : this()
        {
            m_defaultSort = defaultSort;
            m_sortStore.Add(defaultSort);
        }

        public List<SortDescription> SortDescriptions { get { return m_sortStore; } }

        public void Store(ISupportsSorting collectionSorting)
        {
            if (collectionSorting == null) return;
            if (collectionSorting.SortDescriptions.Count == 0) return;
            m_sortStore.Clear();
            // The descriptions are copied, so later sort changes on the collection do not alter
            // the stored order until Store is called again.
            m_sortStore.AddRange(collectionSorting.SortDescriptions);
        }

        public void Store<T>(SortableVirtualizingCollection<T> collection)
        {
            // The cast picks the ISupportsSorting overload for the collection.
            Store((ISupportsSorting)collection);
        }

        public void Store<T>(System.Lazy<SortableVirtualizingCollection<T>> collection)
        {
            if (collection == null) return;
            // An uncreated lazy is skipped so capturing the sort never builds the collection.
            if (!collection.IsValueCreated) return;
            Store(collection.Value);
        }

        public void Store(IList<SortDescription> sortDescription)
        {
            if (sortDescription == null) return;
            if (sortDescription.Count == 0) return;
            m_sortStore.Clear();
            m_sortStore.AddRange(sortDescription);
        }

        public void Store(ICollectionView collectionView)
        {
            if (collectionView == null) return;
            // SortDescriptionCollection is an IList<SortDescription>, so this routes to the list
            // overload and its empty-list check.
            Store(collectionView.SortDescriptions);
        }

        public void Store(System.Lazy<ICollectionView> collectionView)
        {
            if (collectionView == null) return;
            if (!collectionView.IsValueCreated) return;
            Store(collectionView.Value);
        }

        public void Store(SortDescription sortDescription)
        {
            m_sortStore.Clear();
            m_sortStore.Add(sortDescription);
        }

        public void Reset()
        {
            m_sortStore.Clear();
            m_sortStore.Add(m_defaultSort);
        }
    }
}
