/*
 * Wraps an IObject pointer, running caller code against it only while bound and identifying
 * instances by its object ID. Bind unbinds any current pointer first. Unbind records the ID,
 * destroys the object through IObjectLifetime only when lifetime control was requested, then drops
 * the pointer. Dispose just unbinds, so a disposed instance still reports its last ID.
 */
namespace Rig.Interop
{
    using System;
    using Rig.Interop.Core;

    public class RigObject : InteropObject, IEquatable<RigObject>
    {
        private bool m_controlLifetime;

        /// <summary>
        /// Stays Guid.Empty until a bound pointer is unbound, and Uid returns it while unbound.
        /// </summary>
        private Guid m_lastKnownUid = Guid.Empty;

        protected RigObject()
        {
        }

        public RigObject(IObject comObject)
        {
            ComPointer = comObject;
        }

        public RigObject(IObject comObject, bool controlLifetime)
        {
            ComPointer = comObject;
            m_controlLifetime = controlLifetime;
        }

        protected internal IObject ComPointer { get; private set; }

        public Guid Uid => ComPointer != null ? ComPointer.GetObjectID() : m_lastKnownUid;

        public virtual bool IsBound => ComPointer != null;

        public void ExecuteAction(Action<IObject> action)
        {
            if (action == null) throw new ArgumentNullException("action");
            if (IsBound)
            {
                action(ComPointer);
            }
        }

        public T ExecuteFunction<T>(Func<IObject, T> func)
        {
            if (func == null) throw new ArgumentNullException("func");
            // While unbound this returns default(T), such as null or 0, which looks the same as a
            // real result of that value.
            return IsBound ? func(ComPointer) : default(T);
        }

        protected override void Dispose(bool disposing)
        {
            Unbind();
        }

        public virtual void Bind(IObject comObject, bool controlLifetime)
        {
            if (IsBound)
            {
                Unbind();
            }

            ComPointer = comObject;
            m_controlLifetime = controlLifetime;
        }

        public virtual void Unbind()
        {
            if (ComPointer != null)
            {
                // The ID is read before the pointer is cleared, so Uid and equality still work
                // after unbinding.
                m_lastKnownUid = ComPointer.GetObjectID();
            }

            if (m_controlLifetime)
            {
                (ComPointer as IObjectLifetime)?.DestroyObject();
            }

            ComPointer = null;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as RigObject);
        }

        public override int GetHashCode()
        {
            // Rebinding to another object changes Uid, so it also changes the hash of an instance
            // already stored in a hash set.
            return Uid.GetHashCode();
        }

        public bool Equals(RigObject other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (other == null)
            {
                return false;
            }

            // Two instances that were never bound both have Guid.Empty, so they compare equal.
            return Uid.Equals(other.Uid);
        }
    }
}
