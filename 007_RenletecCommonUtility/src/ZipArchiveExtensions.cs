using System.IO;
using System.IO.Compression;

namespace Renletec.Common.Utility
{
    public static class ZipArchiveExtensions
    {
        /// <summary>
        /// Entry names use '/' and no leading separator, e.g. "\tex\a.png" gives "tex/a.png".
        /// </summary>
        public static string NormalizeZipPath(this string path)
            => path.Replace('\\', '/').TrimStart('/');

        public static void Extract(this ZipArchive archive, string entryName, Stream destination)
        {
            var entry = archive.GetEntry(entryName.NormalizeZipPath());
            if (entry == null)
                throw new FileNotFoundException("No such entry in the archive.", entryName);
            entry.Extract(destination);
        }

        /// <summary>
        /// Copies the entry's content to the destination at its current position.
        /// </summary>
        public static void Extract(this ZipArchiveEntry entry, Stream destination)
        {
            using (var source = entry.Open())
                source.CopyTo(destination);
        }

        /// <summary>
        /// Adds an entry holding the source from its current position to its end.
        /// </summary>
        public static void AddFile(this ZipArchive archive, string entryName, Stream source)
        {
            using (var destination = archive.CreateEntry(entryName.NormalizeZipPath()).Open())
                source.CopyTo(destination);
        }
    }
}
