/*
 * Answers index and membership queries by walking a collection's CollectionProvider chain until an
 * IItemsProvider<U> turns up. It returns -1 or false when the chain ends without one.
 */
namespace Renletec.Common.Data
{
    public static class ItemsProviderCollectionExtensions
    {
        public static int IndexOfItem<U>(this IItemsProviderCollection collection, U item)
        {
            IItemsProvider<U> provider = GetItemsProvider<U>(collection);
            if (provider == null) return -1;
            return provider.IndexOf(item);
        }

        public static bool ContainsItem<U>(this IItemsProviderCollection collection, U item)
        {
            IItemsProvider<U> provider = GetItemsProvider<U>(collection);
            if (provider == null) return false;
            return provider.Contains(item);
        }

        private static IItemsProvider<U> GetItemsProvider<U>(IItemsProviderCollection collection)
        {
            if (collection == null) return null;
            var itemsProvider = collection.CollectionProvider as IItemsProvider<U>;
            if (itemsProvider != null) return itemsProvider;
            // A provider that is not an IItemsProvider<U> but is itself an
            // IItemsProviderCollection is searched in turn; any other provider casts to null,
            // which the null check above turns into a null result.
            return GetItemsProvider<U>(collection.CollectionProvider as IItemsProviderCollection);
        }
    }
}
