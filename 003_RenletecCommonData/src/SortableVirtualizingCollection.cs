/*
 * A virtualizing collection that exposes sorting through its items provider when that provider
 * implements ISupportsSorting. Otherwise its sort descriptions live in a private list that this
 * code never passes on to the provider. The provider's capability is read once, in the
 * constructor.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System;

namespace Renletec.Common.Data
{
    public class SortableVirtualizingCollection<T> : VirtualizingCollection<T>, ISupportsSorting
    {
        protected static readonly PropertyChangedEventArgs kSortFieldArgs = new PropertyChangedEventArgs("SortField");
        protected static readonly PropertyChangedEventArgs kSortDirectionArgs = new PropertyChangedEventArgs("SortDirection");

        private ISupportsSorting m_supportsSorting;
        private readonly List<SortDescription> m_fallbackDescriptions = new List<SortDescription>();

        public SortableVirtualizingCollection(IItemsProvider<T> itemsProvider) : base(itemsProvider)
        {
            // The cast is done once; a provider without ISupportsSorting leaves this null and
            // switches the collection to the fallback list.
            m_supportsSorting = itemsProvider as ISupportsSorting;
        }

        public SortableVirtualizingCollection(IItemsProvider<T> itemsProvider, int pageSize) : base(itemsProvider, pageSize)
        {
            m_supportsSorting = itemsProvider as ISupportsSorting;
        }

        public SortableVirtualizingCollection(IItemsProvider<T> itemsProvider, int pageSize, TimeSpan pageTTL) : base(itemsProvider, pageSize, pageTTL)
        {
            m_supportsSorting = itemsProvider as ISupportsSorting;
        }

        public virtual bool SupportsSorting { get { return m_supportsSorting != null; } }

        public IList<SortDescription> SortDescriptions
        {
            get
            {
                // Callers always get a list: the provider's own descriptions when it sorts,
                // otherwise the fallback, whose edits nothing here forwards to the provider.
                return SupportsSorting ? m_supportsSorting.SortDescriptions : m_fallbackDescriptions;
            }
        }
    }
}
