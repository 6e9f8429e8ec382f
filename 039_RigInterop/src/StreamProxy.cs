namespace Rig.Interop
{
    using System.IO;

    /// <summary>
    /// Provides a <see cref="Stream"/> access for an underlying <see cref="Stream"/> that inherits its capabilities
    /// (absence of some capability is reported as an <see cref="System.NotSupportedException"/>).
    /// </summary>
    public class StreamProxy : Stream
    {
        private Stream m_internalStream;

        private readonly bool m_ownsInternal;

        /// <summary>
        /// The proxy stream does not own the inner stream.
        /// </summary>
        /// <param name="internalStream">The internal stream. Will not be disposed by this proxy; caller owns this stream.</param>
        public StreamProxy(Stream internalStream)
            : this(internalStream, false)
        {
        }

        /// <summary>
        /// The proxy stream may own the inner stream; in this case it disposes the stream when disposed itself.
        /// </summary>
        /// <param name="internalStream">The internal stream.</param>
        /// <param name="ownsInternal">The proxy owns the inner stream.</param>
        public StreamProxy(Stream internalStream, bool ownsInternal)
        {
            m_internalStream = internalStream;
            m_ownsInternal = ownsInternal;
        }

        /// <inheritdoc />
        public override void Flush()
        {
            // Members forward unchanged, so argument checks and NotSupportedException for missing
            // capabilities come from the inner stream.
            m_internalStream.Flush();
        }

        /// <inheritdoc />
        public override long Seek(long offset, SeekOrigin origin)
        {
            return m_internalStream.Seek(offset, origin);
        }

        /// <inheritdoc />
        public override void SetLength(long value)
        {
            m_internalStream.SetLength(value);
        }

        /// <inheritdoc />
        public override int Read(byte[] buffer, int offset, int count)
        {
            return m_internalStream.Read(buffer, offset, count);
        }

        /// <inheritdoc />
        public override void Write(byte[] buffer, int offset, int count)
        {
            m_internalStream.Write(buffer, offset, count);
        }

        /// <inheritdoc />
        public override bool CanRead => m_internalStream.CanRead;

        /// <inheritdoc />
        public override bool CanSeek => m_internalStream.CanSeek;

        /// <inheritdoc />
        public override bool CanWrite => m_internalStream.CanWrite;

        /// <inheritdoc />
        public override long Length => m_internalStream.Length;

        /// <inheritdoc />
        public override long Position
        {
            // Position is not tracked here; it is the inner stream's position, shared with anyone
            // else using that stream.
            get => m_internalStream.Position;
            set => m_internalStream.Position = value;
        }

        /// <summary>
        /// Indicates whether this instance owns its internal stream.
        /// </summary>
        public bool OwnsInternal => m_ownsInternal;

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // The inner stream is released only on an explicit Dispose and only when owned; a
            // caller-owned stream stays open.
            if (disposing && m_ownsInternal)
            {
                m_internalStream?.Dispose();
                // Cleared so a repeated Dispose does not dispose the inner stream again.
                m_internalStream = null;
            }

            // Base cleanup runs whether or not the inner stream is owned.
            base.Dispose(disposing);
        }
    }
}
