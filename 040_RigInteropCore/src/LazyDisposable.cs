/*
 * Lazy value built thread-safely by the factory; Dispose disposes the value only if it was ever
 * created, and only on the first Dispose call.
 */
using System;


namespace Rig.Interop.Core
{
    public sealed class LazyDisposable<T> : Lazy<T>, IDisposable
        where T : IDisposable
    {
        /// <summary>
        /// Called before deallocation.
        /// </summary>
        public void Dispose()
        {
            if (!m_disposed && IsValueCreated)
            {
                Value?.Dispose();
            }
            m_disposed = true;
        }


        public LazyDisposable(Func<T> factory)
            : base(factory, true)
        {
        }


        private bool m_disposed;
    }
}
