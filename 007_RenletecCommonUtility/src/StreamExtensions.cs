using System.IO;

namespace Renletec.Common.Utility
{
    public static class StreamExtensions
    {
        /// <summary>
        /// The whole content of the stream, read from its start whatever its position.
        /// </summary>
        public static byte[] ToArraySafe(this Stream stream)
        {
            if (stream is MemoryStream memoryStream)
                return memoryStream.ToArray();
            using (var copy = new MemoryStream())
            {
                if (stream.CanSeek)
                    stream.Position = 0;
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }
    }
}
