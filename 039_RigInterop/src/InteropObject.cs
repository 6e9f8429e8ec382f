/*
 * Dispose and the finalizer both forward to the subclass's Dispose(bool), and Dispose then
 * suppresses finalization.
 */
using System;

namespace Rig.Interop
{
    public abstract class InteropObject : IDisposable
    {
        ~InteropObject()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected abstract void Dispose(bool disposing);
    }
}
