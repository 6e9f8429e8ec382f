/*
 * Releases an entity's large objects, on the thread pool while loads are still pending so the
 * caller does not wait; the Lazy overloads skip values never created, since reading Value would
 * create one just to dispose it.
 */
using System;
using System.Threading.Tasks;

namespace Renletec.DAL.Extensions
{
    public static class LobEntityBaseExtensions
    {
        public static void AsyncDisposeLob(this LobEntityBase entity)
        {
            if (entity is null)
            {
                return;
            }

            if (entity.HasPendingLoads)
            {
                Task.Run(() => { entity.DisposeLargeObjects(); });

                return;
            }

            entity.DisposeLargeObjects();
        }

        public static void AsyncDisposeLob(this Lazy<LobEntityBase> lazyEntity)
        {
            if (lazyEntity is null || !lazyEntity.IsValueCreated)
            {
                return;
            }

            AsyncDisposeLob(lazyEntity.Value);
        }

        /// <summary>
        /// Lazy&lt;T&gt; is not covariant, so a Lazy of a derived type needs this generic overload.
        /// </summary>
        public static void AsyncDisposeLob<T>(this Lazy<T> lazyEntity) where T : LobEntityBase
        {
            if (lazyEntity is null || !lazyEntity.IsValueCreated)
            {
                return;
            }

            AsyncDisposeLob(lazyEntity.Value);
        }
    }
}
