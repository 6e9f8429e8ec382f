/*
 * Writes a package's bytes to its file path, creating the parent directory first if it is absent.
 * Failures are not thrown: the caught exception is returned, and null means the write succeeded.
 */
namespace Renletec.Common.UAC.Server
{
    using System;
    using System.IO;

    internal static class FileOperations
    {
        public static Exception WriteFile(FilePackage package)
        {
            if (package == null)
            {
                return new ArgumentNullException();
            }

            try
            {
                var directory = Path.GetDirectoryName(package.FilePath);

                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // FileMode.Create replaces any existing file, so old content longer than the new
                // data does not survive.
                using (var writer = new FileStream(package.FilePath, FileMode.Create, FileAccess.Write))
                {
                    writer.Write(package.Data, 0, package.Data.Length);
                }

                return null;
            }
            catch (Exception e)
            {
                return e;
            }
        }
    }
}
