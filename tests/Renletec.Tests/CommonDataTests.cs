/*
 * Tests paging and view classes against NameProvider, an in-memory provider that records its
 * fetches and sorts only when asked. It checks that VirtualizingCollection fetches a page once and
 * fetches it again only after its time to live. It also checks that a sort set on the view reaches
 * the provider, raises one Reset and keeps the current item. Further tests show that
 * SortOrderStorage takes a list's sort without creating a lazy list. The last shows that rebinding
 * a view disposes the previous list only when the view owned it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Renletec.Common.Data;
using Xunit;

namespace Renletec.Tests
{
    public class CommonDataTests
    {
        /// <summary>Items provider over named records, sorted by name when asked, like the DAL's.</summary>
        private sealed class NameProvider : IItemsProvider<string>, IItemsProvider<Guid>, ISupportsSorting
        {
            /// <summary>
            /// Each name gets a fresh Guid, so the Guid side of the provider can identify records
            /// apart from their text.
            /// </summary>
            private readonly List<KeyValuePair<Guid, string>> m_items;
            /// <summary>
            /// Holds the start index of every page fetched through the string side; Guid fetches
            /// are not recorded.
            /// </summary>
            public readonly List<int> FetchedPages = new List<int>();
            /// <summary>
            /// Counts FetchCount calls, so a test can see that the count is cached.
            /// </summary>
            public int CountRequests;

            public NameProvider(params string[] names)
                => m_items = names.Select(n => new KeyValuePair<Guid, string>(Guid.NewGuid(), n)).ToList();

            public IList<SortDescription> SortDescriptions { get; } = new List<SortDescription>();

            public Guid UidOf(string name) => m_items.First(i => i.Value == name).Key;

            /// <summary>
            /// Any descending description reverses the names, and anything else keeps the given
            /// order, which the tests pass already ascending. The property named in a description
            /// is never read.
            /// </summary>
            private List<KeyValuePair<Guid, string>> Sorted()
                => SortDescriptions.Any(s => s.Direction == ListSortDirection.Descending)
                    ? m_items.OrderByDescending(i => i.Value).ToList()
                    : m_items;

            public int FetchCount() { ++CountRequests; return m_items.Count; }

            public IList<string> FetchRange(int startIndex, int count)
            {
                FetchedPages.Add(startIndex);
                return Sorted().Skip(startIndex).Take(count).Select(i => i.Value).ToList();
            }

            /// <summary>
            /// Contains ignores sorting, while both IndexOf versions search the sorted order, so a
            /// name's position changes after a descending sort.
            /// </summary>
            public bool Contains(string item) => m_items.Any(i => i.Value == item);

            public int IndexOf(string item) => Sorted().FindIndex(i => i.Value == item);

            /// <summary>
            /// The Guid side pages through the same sorted order. This lets a view map a record's
            /// Guid to its position, as the IndexOfItem check below relies on.
            /// </summary>
            IList<Guid> IItemsProvider<Guid>.FetchRange(int startIndex, int count)
                => Sorted().Skip(startIndex).Take(count).Select(i => i.Key).ToList();

            bool IItemsProvider<Guid>.Contains(Guid item) => m_items.Any(i => i.Key == item);

            int IItemsProvider<Guid>.IndexOf(Guid item) => Sorted().FindIndex(i => i.Key == item);
        }

        private sealed class OwnedList : ArrayList, IDisposable
        {
            /// <summary>
            /// Dispose sets this event, so a test can wait for a disposal that runs on another
            /// thread.
            /// </summary>
            public readonly ManualResetEventSlim Disposed = new ManualResetEventSlim();
            public void Dispose() => Disposed.Set();
        }

        /// <summary>
        /// Two-digit names keep text order equal to index order: 12 gives n12, and n09 sorts before
        /// n10.
        /// </summary>
        private static string[] Names(int count) => Enumerable.Range(0, count).Select(i => $"n{i:D2}").ToArray();

        [Fact]
        public void PagesAreFetchedOnceAndAgainAfterTheirTimeToLive()
        {
            var provider = new NameProvider(Names(25));
            var list = new VirtualizingCollection<string>(provider, 10, TimeSpan.FromMilliseconds(300));

            Assert.Equal(25, list.Count);
            // With 25 names, pages of 10 and a 300 ms time to live, indexes 12 and 15 share the
            // page starting at 10. Index 24 falls in the page starting at 20, so two fetches are
            // expected.
            Assert.Equal("n12", list[12]);
            Assert.Equal("n15", list[15]);
            Assert.Equal("n24", list[24]);
            Assert.Equal(new[] { 10, 20 }, provider.FetchedPages);

            // Sleeping past the time to live expires the page at 10, so reading index 11 fetches
            // it again. The count is still asked only once in all.
            Thread.Sleep(500);
            Assert.Equal("n11", list[11]);
            Assert.Equal(new[] { 10, 20, 10 }, provider.FetchedPages);
            Assert.Equal(1, provider.CountRequests);
        }

        [Fact]
        public void ViewKeepsItsCurrentItemWhenTheListIsSortedAgain()
        {
            var provider = new NameProvider("anna", "bert", "carl");
            var view = new RebindableListCollectionView<string>(new SortableVirtualizingCollection<string>(provider));
            // Counts Reset notifications from the source collection; the one sort should cause
            // exactly one.
            var resets = 0;
            ((INotifyCollectionChanged)view.SourceCollection).CollectionChanged += (s, e) => resets += e.Action == NotifyCollectionChangedAction.Reset ? 1 : 0;
            view.MoveCurrentToPosition(0);
            Assert.Equal("anna", view.CurrentItem);

            view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Descending));
            // After the descending sort the order is carl, bert, anna. Anna stays current but
            // moves from position 0 to 2, and bert is found at 1 by its Guid.
            view.Refresh();

            // The view must hand its sort down to the provider itself rather than sort the items
            // on its own.
            Assert.Equal(ListSortDirection.Descending, provider.SortDescriptions.Single().Direction);
            Assert.Equal(1, resets);
            Assert.Equal("carl", ((IList)view.SourceCollection)[0]);
            Assert.Equal("anna", view.CurrentItem);
            Assert.Equal(2, view.CurrentPosition);
            Assert.Equal(1, view.IndexOfItem(provider.UidOf("bert")));
        }

        [Fact]
        public void SortOrderIsKeptForTheNextList()
        {
            var storage = new SortOrderStorage(new SortDescription("Name", ListSortDirection.Ascending));
            var provider = new NameProvider("anna");
            var lazy = new Lazy<SortableVirtualizingCollection<string>>(() => new SortableVirtualizingCollection<string>(provider));

            // Storing a list that has not been created must not create it, and the storage then
            // keeps its default order.
            storage.Store(lazy);
            Assert.False(lazy.IsValueCreated);
            Assert.Equal(ListSortDirection.Ascending, storage.SortDescriptions.Single().Direction);

            // Once the list has a sort of its own, storing replaces the default with exactly that
            // sort, and ToSqlSort renders it as SQL sort text.
            lazy.Value.SortDescriptions.Add(new SortDescription("Date", ListSortDirection.Descending));
            storage.Store(lazy);
            Assert.Equal("Date", storage.SortDescriptions.Single().PropertyName);
            Assert.Equal("Date DESC", storage.SortDescriptions.ToSqlSort());
        }

        [Fact]
        public void OnlyAnOwnedListIsDisposedInTheBackgroundWhenTheViewIsRebound()
        {
            var owned = new OwnedList();
            var borrowed = new OwnedList();
            // The second argument marks the first list as owned by the view.
            var view = new RebindableListCollectionView(owned, true);

            view.Bind(borrowed);
            // Disposal happens in the background, so the test waits up to five seconds for it.
            Assert.True(owned.Disposed.Wait(TimeSpan.FromSeconds(5)));

            // Borrowed was bound without the flag, so replacing it should leave it undisposed. The
            // short wait can only show that for 200 ms.
            view.Bind(new ArrayList());
            Assert.False(borrowed.Disposed.Wait(TimeSpan.FromMilliseconds(200)));
        }
    }
}
