/*
 * Adapts the native COM iterator interfaces to lazily evaluated IEnumerable sequences. Each
 * sequence resets the iterator and wraps each native item in a managed object.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Rig.Interop.Com;

namespace Rig.Interop {
    internal static class ComIteratorExtensions {
        public static IEnumerable<Device> ToEnumerable(this IDeviceIterator iterator) {
            iterator.reset();
            while (!iterator.isDone()) {
                yield return DeviceClassFractory.CreateDeviceInstance(iterator.get());
                iterator.next();
            }

            // As an iterator method, this release runs only once enumeration reaches the end of
            // the sequence.
            Marshal.ReleaseComObject(iterator);
        }

        public static IEnumerable<StrategyDescriptor> ToEnumerable(this INativeResourceDescriptorIterator iterator) {
            iterator.reset();
            while (!iterator.isDone()) {
                yield return new StrategyDescriptor(iterator.get());
                iterator.next();
            }

            Marshal.ReleaseComObject(iterator);
        }
    }
}
