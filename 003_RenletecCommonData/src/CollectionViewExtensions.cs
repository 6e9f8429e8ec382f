/*
 * Extension methods that first run an optional callback on the caller's thread and then queue
 * Dispose of a collection view, or of any disposable value, onto a thread-pool thread. The call
 * returns before disposal happens. Lazy overloads act only when the value was already created, so
 * disposal never forces construction.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace Renletec.Common.Data
{
    public static class CollectionViewExtensions
    {
        public static void AsyncDispose(this ICollectionView view)
        {
            AsyncDispose(view, null);
        }

        public static void AsyncDispose(this ICollectionView view, Action<ICollectionView> beforeDisposeAction)
        {
            if (view == null) return;

            if (beforeDisposeAction != null)
            {
                // The callback runs synchronously before disposal is queued, so it still sees a
                // live view.
                beforeDisposeAction(view);
            }

            // Dispose if it is disposable
            if (view is IDisposable)
            {
                // Dispose runs later on a pool thread; the caller must not rely on the view being
                // disposed when this method returns.
                ThreadPool.QueueUserWorkItem(o =>
                {
                    (o as IDisposable).Dispose();
                }, view);
            }
        }

        public static void AsyncDispose(this Lazy<ICollectionView> lazyView)
        {
            AsyncDispose(lazyView, null);
        }

        public static void AsyncDispose(this Lazy<ICollectionView> lazyView, Action<ICollectionView> beforeDisposeAction)
        {
            // Checking IsValueCreated avoids building a view just to dispose it.
            if (lazyView == null || !lazyView.IsValueCreated) return;

            AsyncDispose(lazyView.Value, beforeDisposeAction);
        }

        /// <summary>
        /// Disposes a disposable value on a pool thread; any other value is left alone.
        /// </summary>
        public static void AsyncDispose(this object value)
        {
            if (value is IDisposable)
                ThreadPool.QueueUserWorkItem(o => ((IDisposable)o).Dispose(), value);
        }

        public static void AsyncDispose<T>(this Lazy<T> lazyValue)
        {
            if (lazyValue == null || !lazyValue.IsValueCreated) return;

            // Value is typed as T, so this binds to the object overload and no callback is
            // involved.
            AsyncDispose(lazyValue.Value);
        }
    }
}
