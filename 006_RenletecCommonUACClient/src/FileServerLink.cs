using Microsoft.Win32;
using System.IO;

namespace Renletec.Common.UAC.Client {
    /// <summary>
    /// File accessor
    /// </summary>
    public sealed class FileServerLink : ServerLink {
        /// <summary>
        /// Write a file from UAC session
        /// </summary>
        /// <param name="filePath">filename/path, when using a relative path, the current dir is the one of UAC server!</param>
        /// <param name="data">File content</param>
        public void WriteFile(string filePath, Stream data) {
            FilePackage package = new FilePackage(filePath, data);
            // Send blocks until the server answers and rethrows any error it reports, so a failed
            // write surfaces to the caller here.
            Server.Send(package);
        }
    }
}
