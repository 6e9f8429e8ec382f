using System;
using System.Collections.ObjectModel;

namespace Rig.Interop.Core
{
    /// <summary>
    /// Extends the <see cref="ObservableCollection{T}"/> class to release the objects it holds when it is disposed.
    /// </summary>
    /// <typeparam name="T">The element type.</typeparam>
    /// <remarks>
    /// This class extends the <see cref="ObservableCollection{T}"/> class to release the objects it holds when it is disposed.
    /// </remarks>
    class DisposableObservableCollection<T> : ObservableCollection<T>, IDisposable where T : IDisposable
    {
        bool m_isDisposed;

        /// <summary>
        /// Finalize.
        /// </summary>
        ~DisposableObservableCollection ()
        {
            Dispose(false);
        }

        /// <summary>
        /// Releases all resource used by the collection.
        /// </summary>
        public void Dispose ()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the resources used by the collection.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release managed and unmanaged resources; <c>false</c> to releases only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Items are disposed once but are not removed, so the collection still holds them
            // afterwards.
            if (!m_isDisposed)
            {
                DisposeItems();
                m_isDisposed = true;
            }
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        protected override void ClearItems()
        {
            // While items are being disposed, a change attempted from a CollectionChanged handler
            // is rejected by CheckReentrancy.
            using (BlockReentrancy())
            {
                // Items are disposed before they are removed, so the Reset notification is raised
                // with every item already disposed.
                DisposeItems();
            }
            base.ClearItems();
        }

        /// <summary>
        /// Removes the item at the specified index of the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        protected override void RemoveItem(int index)
        {
            using (BlockReentrancy())
            {
                // The item is disposed before base removal, so handlers of the Remove notification
                // receive an already disposed item.
                T item = Items[index];
                if (item != null)
                    item.Dispose();
            }
            base.RemoveItem(index);
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="item">The new value for the element at the specified index.</param>
        protected override void SetItem(int index, T item)
        {
            using (BlockReentrancy())
            {
                // Only the replaced item is disposed. If the same instance is set at its own
                // index, it is disposed and also stays in the list.
                T oldItem = Items[index];
                if (oldItem != null)
                    oldItem.Dispose();
            }
            base.SetItem(index, item);
        }

        /// <summary>
        /// Moves the item at the specified index to a new location in the collection.
        /// </summary>
        /// <param name="oldIndex">The zero-based index specifying the location of the item to be moved.</param>
        /// <param name="newIndex">The zero-based index specifying the new location of the item.</param>
        protected override void MoveItem(int oldIndex, int newIndex)
        {
            base.MoveItem(oldIndex, newIndex);
        }

        /// <summary>
        /// Null entries are skipped. Items are disposed in index order, and an exception from one
        /// stops the loop, leaving later items undisposed.
        /// </summary>
        void DisposeItems()
        {
            foreach (T item in Items)
            {
                if (item != null)
                    item.Dispose();
            }
        }
    }
}
