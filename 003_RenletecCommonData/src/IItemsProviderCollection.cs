namespace Renletec.Common.Data
{
    /// <summary>
    /// A collection that hands on where its items come from: an items provider or another such
    /// collection.
    /// </summary>
    public interface IItemsProviderCollection
    {
        object CollectionProvider { get; }
    }
}
