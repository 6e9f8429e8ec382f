/*
 * Tests the adaptors between managed and COM views. StreamAdaptor exposes a managed stream as
 * IStream, ComStreamAdaptor reads an IStream as a Stream, the list adaptors walk sequences as
 * native iterators, and NativeVersion round-trips a two-part version. IStream reports counts and
 * positions through unmanaged out-pointers, so the stream test reads them back with Marshal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Rig.Interop;
using Rig.Interop.Com;
using Rig.Interop.Core;
using Xunit;

namespace Renletec.Tests
{
    public class RigInteropTests
    {
        private sealed class EngineNode : IObject
        {
            public readonly Guid Id = Guid.NewGuid();
            public Guid GetObjectID() => Id;
        }

        [Fact]
        public void NativeCodeReadsWritesAndSeeksTheManagedStream()
        {
            var managed = new MemoryStream();
            IStream stream = new StreamAdaptor(managed);
            // Eight bytes hold the 64-bit position that Seek writes; Read and Write store 32-bit
            // counts in the same block.
            var count = Marshal.AllocHGlobal(8);
            try
            {
                stream.Write(new byte[] { 1, 2, 3, 4 }, 4, count);
                Assert.Equal(4, Marshal.ReadInt32(count));
                // Origin 2 is STREAM_SEEK_END: -3 from the end of 4 bytes gives position 1.
                stream.Seek(-3, 2, count);
                Assert.Equal(1L, Marshal.ReadInt64(count));

                var buffer = new byte[8];
                // Asks for 8 bytes, but from position 1 only 3 remain, so the count written is 3.
                stream.Read(buffer, 8, count);
                Assert.Equal(3, Marshal.ReadInt32(count));
                Assert.Equal(new byte[] { 2, 3, 4 }, buffer.Take(3));
                stream.Stat(out var stat, 0);
                Assert.Equal(4L, stat.cbSize);
                // Origin 3 is none of the three seek origins, so Seek throws ArgumentException.
                Assert.Throws<ArgumentException>(() => stream.Seek(0, 3, IntPtr.Zero));
            }
            finally
            {
                Marshal.FreeHGlobal(count);
            }
        }

        [Fact]
        public void NativeStreamIsReadAsAManagedStream()
        {
            var native = new StreamAdaptor(new MemoryStream(new byte[] { 9, 8, 7, 6, 5 }));
            var stream = new ComStreamAdaptor(native);

            Assert.Equal(5L, stream.Length);
            stream.Position = 2;
            var buffer = new byte[4];
            // From position 2 only 3 of the 5 bytes remain, so the fourth buffer byte stays 0 and
            // the position ends at 5.
            Assert.Equal(3, stream.Read(buffer, 0, 4));
            Assert.Equal(new byte[] { 7, 6, 5, 0 }, buffer);
            Assert.Equal(5L, stream.Position);
            // The adaptor rejects a nonzero offset into the buffer with NotSupportedException.
            Assert.Throws<NotSupportedException>(() => stream.Read(buffer, 1, 2));

            stream.Dispose();
            // After Dispose even Length throws ObjectDisposedException.
            Assert.Throws<ObjectDisposedException>(() => stream.Length);
        }

        [Fact]
        public void ListAdaptorsWalkManagedListsForNativeCode()
        {
            IStringIterator names = new StringListAdaptor(new List<string> { "arch", "heel" });
            var seen = new List<string>();
            // Native-style walk: isDone is checked, get returns a UTF-16 pointer to the current
            // name, and next advances.
            for (; !names.isDone(); names.next())
                seen.Add(Marshal.PtrToStringUni(names.get()));
            Assert.Equal(new[] { "arch", "heel" }, seen);
            Assert.Equal(2u, names.getSize());
            // Past the end, get returns a zero pointer; reset then returns to the first name.
            Assert.Equal(IntPtr.Zero, names.get());
            names.reset();
            Assert.Equal("arch", Marshal.PtrToStringUni(names.get()));

            var first = new EngineNode();
            IObjectIterator objects = new ObjectListAdaptor(new[] { new RigObject(first), new RigObject(new EngineNode()) });
            // get returns the engine node wrapped by the RigObject, not a copy.
            Assert.Same(first, objects.get());
            objects.next();
            objects.next();
            Assert.True(objects.isDone());
            // An empty list reports done before any next.
            Assert.True(new ObjectListAdaptor(new RigObject[0]).isDone());
        }

        [Fact]
        public void ListAdaptorsWalkLazySequencesAgainAfterReset()
        {
            // The names come from a lazy Select; after next then reset, the first projected name
            // is expected back.
            IStringIterator names = new StringListAdaptor(new[] { "arch", "heel" }.Select(n => n.ToUpperInvariant()));
            names.next();
            names.reset();
            Assert.Equal("ARCH", Marshal.PtrToStringUni(names.get()));

            var first = new EngineNode();
            IObjectIterator objects = new ObjectListAdaptor(new[] { first }.Select(n => new RigObject(n)));
            // Reset before any next still leaves the first node current.
            objects.reset();
            Assert.Same(first, objects.get());
        }

        [Fact]
        public void TwoPartVersionComesBackFromItsNativeForm()
        {
            Assert.Equal(new Version(2, 1), new NativeVersion(new Version(2, 1)).ToVersion());
        }
    }
}
