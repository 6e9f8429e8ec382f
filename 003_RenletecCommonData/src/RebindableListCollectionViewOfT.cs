/*
 * Specialises the rebindable view for VirtualizingCollection<T> sources. Refresh reloads such a
 * collection, and index lookups for values whose type is not exactly T go through the collection's
 * items-provider chain.
 */
using System.Collections;

namespace Renletec.Common.Data
{
    public class RebindableListCollectionView<T> : RebindableListCollectionView
    {
        public RebindableListCollectionView() : base()
        { }

        public RebindableListCollectionView(IList source) : base(source)
        { }

        public RebindableListCollectionView(IList source, bool sourceOwner) : base(source, sourceOwner)
        { }

        public RebindableListCollectionView(System.Lazy<IList> source) : base(source)
        { }

        public RebindableListCollectionView(System.Lazy<IList> source, bool sourceOwner) : base(source, sourceOwner)
        { }

        protected override void ExecuteRefresh(IList sourceList)
        {
            // Sources of any other list type are left untouched on refresh.
            var virtualizingCollection = sourceList as VirtualizingCollection<T>;
            if (virtualizingCollection != null) virtualizingCollection.Refresh();
        }

        protected override int ExecuteIndexOf(IList sourceList, object value)
        {
            if (value == null) return sourceList.IndexOf(value);

            var virtualizingCollection = sourceList as VirtualizingCollection<T>;
            // The type test is exact, so a value of a subclass of T falls through to the provider
            // lookup.
            if (typeof(T) == value.GetType() || virtualizingCollection == null) return sourceList.IndexOf(value);
            // U is inferred as object here, so the provider chain is searched for an
            // IItemsProvider<object>.
            return virtualizingCollection.IndexOfItem(value);
        }
    }
}
