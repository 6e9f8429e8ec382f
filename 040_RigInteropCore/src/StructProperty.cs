using System;


namespace Rig.Interop.Core
{
    /// <summary>
    /// Base class for properties holding a struct. Change notifications can be
    /// suspended while the struct is updated.
    /// </summary>
    /// <typeparam name="T">The struct's type.</typeparam>
    public abstract class StructProperty<T>: Property<T>
    {
        /// <summary>
        /// Sealed so that suspension always applies. While suspended, both the Value and the struct
        /// notifications are dropped, not queued.
        /// </summary>
        protected sealed override void OnComPropertyChanged()
        {
            if (!suspendUpdates)
            {
                base.OnComPropertyChanged();
                NotifyStructChanged();
            }
        }


        protected abstract void NotifyStructChanged();


        protected StructProperty()
        {
        }


        /// <summary>
        /// Suspends change notifications for the lifetime of a using block. The previous state is
        /// restored, not cleared, so nested suspensions keep the outer one in effect.
        /// </summary>
        protected sealed class SuspendUpdate : IDisposable
        {
            public void Dispose()
            {
                property.suspendUpdates = suspendState;
            }


            public SuspendUpdate(StructProperty<T> obj)
            {
                property = obj;
                suspendState = obj.suspendUpdates;
                obj.suspendUpdates = true;
            }


            private readonly StructProperty<T> property;


            private readonly bool suspendState;
        }


        private bool suspendUpdates;
    }
}
