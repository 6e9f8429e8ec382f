using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Rig.Interop
{
    /// <summary>
    /// Extension for COM iterator that helps with conversions to enumerables and releasing
    /// of the COM reference.
    /// </summary>
    public static class ComIteratorExtensions
    {

        /// <summary>
        /// Convert a string iterator into a enumerable.
        /// </summary>
        public static IEnumerable<string> ToEnumerble(this Com.IStringIterator iterator)
        {
            // The native iterator is reset first, so enumeration always starts at the first
            // element.
            iterator.reset();
            while(!iterator.isDone())
            {
                // The native string is copied into a managed string at once. The pointer is not
                // kept.
                yield return Marshal.PtrToStringUni(iterator.get());
                iterator.next();
            }
            // The iterator is released only when enumeration runs to the end. Stopping early
            // leaves the release undone, and enumerating a second time fails after release.
            Marshal.ReleaseComObject(iterator);
        }

        /// <summary>
        /// Convert a object iterator into a enumerable.
        /// </summary>
        public static IEnumerable<RigObject> ToEnumerble(this Com.IObjectIterator iterator, bool controlLifetime)
        {
            iterator.reset();
            while (!iterator.isDone())
            {
                // Each object is wrapped when it is yielded. controlLifetime is passed to every
                // wrapper.
                yield return new RigObject(iterator.get(), controlLifetime);
                iterator.next();
            }
            // Release happens only after a full pass, just as in the string overload.
            Marshal.ReleaseComObject(iterator);
        }

        /// <summary>
        /// Convert a plugin iterator into a enumerable.
        /// </summary>
        internal static IEnumerable<Plugin> ToEnumerable(this Com.IPluginIterator iterator)
        {
            iterator.reset();
            while (!iterator.isDone())
            {
                yield return new Plugin(iterator.get());
                iterator.next();
            }
            // Release happens only after a full pass, and the sequence cannot be enumerated twice.
            Marshal.ReleaseComObject(iterator);
        }
    }
}
