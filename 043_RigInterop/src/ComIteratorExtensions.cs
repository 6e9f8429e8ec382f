/*
 * Adapts the COM shape iterator into a lazy sequence of ShapeInstance wrappers.
 */
using Rig.Interop.Com;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Rig.Interop
{
    static class ComIteratorExtensions
    {
        public static IEnumerable<ShapeInstance> ToEnumerable(this IFootShapeIterator iterator)
        {
            // Runs on first enumeration, rewinding so every pass starts at the first shape.
            iterator.reset();
            while (!iterator.isDone())
            {
                yield return new ShapeInstance(iterator.get());
                iterator.next();
            }
            // Reached only after isDone reports true.
            Marshal.ReleaseComObject(iterator);
        }
    }
}
