using System;
using System.IO;

namespace Renletec.Common.Utility
{
    /// <summary>
    /// Puts a stream back at the position it had when the scope began.
    /// </summary>
    public sealed class ScopedStreamState : IDisposable
    {
        private readonly Stream m_stream;
        private readonly long m_position;

        public ScopedStreamState(Stream stream)
        {
            m_stream = stream;
            if (stream.CanSeek)
                m_position = stream.Position;
        }

        /// <summary>
        /// Also moves the stream to position for the time of the scope.
        /// </summary>
        public ScopedStreamState(Stream stream, long position) : this(stream)
        {
            stream.Position = position;
        }

        public void Dispose()
        {
            if (m_stream.CanSeek)
                m_stream.Position = m_position;
        }
    }
}
