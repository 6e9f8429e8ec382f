using System;
using System.IO;

namespace Renletec.Common.UAC
{
    /// <summary>
    /// A file to write: the content is read from the stream when the package is made.
    /// </summary>
    [Serializable]
    public class FilePackage : DataPackage
    {
        public FilePackage(string filePath, Stream data) : base(UacOperations.FileWrite)
        {
            FilePath = filePath;
            using (var buffer = new MemoryStream())
            {
                data.CopyTo(buffer);
                Data = buffer.ToArray();
            }
        }

        public string FilePath { get; private set; }

        public byte[] Data { get; private set; }
    }
}
