/*
 * Adapts a COM IStream to a .NET Stream, forwarding reads, writes, seeks, length queries, commits
 * and size changes to the wrapped object. Capability flags chosen at construction gate which
 * operations are allowed, and the public constructor enables all of them. Each I/O member first
 * checks that the stream has not been cleared by Dispose, which also calls DestroyObject when the
 * stream implements IObjectLifetime.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.IO;
using Rig.Interop.Core;

namespace Rig.Interop
{

    public class ComStreamAdaptor : Stream
    {
        /// <summary>
        /// Asks Stat to skip the element name, so only the size and other fields are filled.
        /// </summary>
        private const int STATFLAG_NONAME = 1;

        private IStream m_stream;
        private readonly Options m_options;

        public ComStreamAdaptor(IStream comStream) : this(comStream, Options.All)
        {
        }

        internal ComStreamAdaptor(IStream comStream, Options options)
        {
            m_stream = comStream;
            m_options = options;
        }

        public override bool CanRead
        {
            get
            {
                return (m_options & Options.CanRead) == Options.CanRead;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return (m_options & Options.CanSeek) == Options.CanSeek;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return (m_options & Options.CanWrite) == Options.CanWrite;
            }
        }

        public override void Flush()
        {
            AssertValid();

            // Zero is the default commit mode, pushing pending changes to the underlying storage.
            m_stream.Commit(0);
        }

        public override long Length
        {
            get
            {
                AssertValid();

                System.Runtime.InteropServices.ComTypes.STATSTG streamInfo;

                m_stream.Stat(out streamInfo, STATFLAG_NONAME);
                return streamInfo.cbSize;
            }
        }

        public override long Position
        {
            get
            {
                // A zero move from the current point reports the position without changing it, and
                // Seek allows this even when CanSeek is false.
                return this.Seek(0, SeekOrigin.Current);
            }
            set
            {
                this.Seek(value, SeekOrigin.Begin);
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            AssertValid();

            if (buffer == null)
                throw new ArgumentNullException("buffer");
            // IStream.Read takes only an array and a count, so data always lands at the start of
            // the buffer.
            if (offset != 0)
                throw new NotSupportedException("only 0 offset is supported");
            if (!this.CanRead)
                throw new NotSupportedException();
            if (count == 0)
                return 0;

            // Unmanaged slot that receives the number of bytes actually read, which can be less
            // than count near the end of the stream.
            IntPtr pcbRead = Marshal.AllocHGlobal(sizeof(Int32));
            try
            {
                m_stream.Read(buffer, count, pcbRead);
                return Marshal.ReadInt32(pcbRead);
            }
            finally
            {
                Marshal.FreeHGlobal(pcbRead);
            }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            AssertValid();

            // Only a pure position query passes on a non-seekable adaptor; any real move throws.
            if ((offset != 0 || origin != SeekOrigin.Current) && !this.CanSeek)
                throw new NotSupportedException();

            // Receives the new absolute position; SeekOrigin values are passed straight through as
            // the COM origin codes.
            IntPtr newPosition = Marshal.AllocHGlobal(sizeof(Int64));
            try
            {
                m_stream.Seek(offset, (int)origin, newPosition);
                return Marshal.ReadInt64(newPosition);
            }
            finally
            {
                Marshal.FreeHGlobal(newPosition);
            }
        }

        public override void SetLength(long value)
        {
            AssertValid();

            if (!this.CanSeek)
                throw new NotSupportedException();

            m_stream.SetSize(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            AssertValid();

            if (buffer == null)
                throw new ArgumentNullException("buffer");
            if (offset != 0)
                throw new NotSupportedException("only 0 offset is supported");
            if (!this.CanWrite)
                throw new NotSupportedException("only 0 offset is supported");

            // IntPtr.Zero means the count of bytes written is not reported back.
            m_stream.Write(buffer, count, IntPtr.Zero);
        }

        private void AssertValid()
        {
            if (m_stream == null)
                throw new ObjectDisposedException("COM stream");
        }

        protected override void Dispose(bool disposing)
        {
            (m_stream as IObjectLifetime)?.DestroyObject();
            // Clearing the field makes later calls fail in AssertValid, and a second Dispose skips
            // DestroyObject.
            m_stream = null;
            base.Dispose(disposing);
        }

        [Flags]
        internal enum Options
        {
            CanRead = 1,
            CanWrite = 2,
            CanSeek = 4,
            All = CanRead | CanWrite | CanSeek,
        }
    }
}
