/*
 * Base for native-backed controllers: it caches the native object ID as Uid during Initialize,
 * compares and hashes by that ID, and asks the native side to destroy the object when disposed.
 */
using System;

namespace Rig.Interop.Core.Model
{
    public abstract class ModelController : ComObject
    {
        /// <summary>
        /// Retrieves the unique identifier of the controller.
        /// </summary>
        public Guid Uid { get; private set; }

        protected override void Initialize()
        {
            Uid = GetComInterface<IObject>().GetObjectID();
            base.Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            // Runs whether or not disposing is true; the null-conditional call skips destruction
            // when the lifetime interface is unavailable.
            if (!Disposed)
            {
                // Destroy the object we're scoped to.
                GetComInterface<IObjectLifetime>()?.DestroyObject();
            }
            base.Dispose(disposing);
        }

        public override int GetHashCode()
        {
            return Uid.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as ModelController;
            if (other != null)
            {
                return Uid.Equals(other.Uid);
            }
            return false;
        }
    }
}
