using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Renletec.Common.Utility
{
    public static class PathExtensions
    {
        public static string Combine(this string path, params string[] paths)
            => Path.Combine(new[] { path }.Concat(paths).ToArray());

        /// <summary>
        /// Creates the folder when it is missing; false tells the caller it could not be made.
        /// </summary>
        public static bool EnsureDirectory(this string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The full path with "." and ".." resolved; a folder also gets a trailing separator.
        /// </summary>
        public static string Canonicalize(this string path, bool isFolder)
        {
            var fullPath = Path.GetFullPath(path);
            return isFolder ? fullPath.AddBackslash() : fullPath;
        }

        public static string AddBackslash(this string path)
        {
            if (path.EndsWith("\\") || path.EndsWith("/"))
                return path;
            return path + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// The part of path below folder, e.g. "C:\root\" and "C:\root\a\b.xml" give "a\b.xml".
        /// A path outside folder is returned as it is.
        /// </summary>
        public static string MakeRelativePath(this string folder, string path)
        {
            var root = folder.AddBackslash();
            return path.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? path.Substring(root.Length) : path;
        }

        /// <summary>
        /// Deletes the file if it is there; a file in use or a bad path is left alone.
        /// </summary>
        public static void SafeDeleteFile(this string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                    File.Delete(filePath);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Replaces each character a file name may not hold with '_'.
        /// </summary>
        public static string ValidateFileName(this string fileName)
        {
            foreach (var c in Path.GetInvalidFileNameChars())
                fileName = fileName.Replace(c, '_');
            return fileName;
        }

        public static string CreateTimeStamppedFileName(this string fileName, string extension)
            => fileName.CreateTimeStamppedFileName(DateTime.Now, extension);

        /// <summary>
        /// E.g. "scan" and ".png" give "scan_20240131_154502.png"; a null extension adds none.
        /// </summary>
        public static string CreateTimeStamppedFileName(this string fileName, DateTime timestamp, string extension)
            => string.Format(CultureInfo.InvariantCulture, "{0}_{1:yyyyMMdd_HHmmss}{2}", fileName, timestamp, extension);

        public static string NormalizeFilePath(this string filePath)
            => Path.GetFullPath(filePath.Trim());

        public static string EnsureFileExtension(this string filePath, string extension)
            => filePath.EndsWith(extension, StringComparison.OrdinalIgnoreCase) ? filePath : filePath + extension;

        /// <summary>
        /// Checks the free space on the drives of two paths, e.g. a target file and a temp folder.
        /// </summary>
        public static Tuple<DiskSpaceState, DiskSpaceState> CheckDiskSpace(ulong requiredSpace1, ulong requiredSpace2, string path1, string path2)
            => Tuple.Create(CheckDiskSpace(requiredSpace1, path1), CheckDiskSpace(requiredSpace2, path2));

        private static DiskSpaceState CheckDiskSpace(ulong requiredSpace, string path)
        {
            try
            {
                var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path)));
                if (!drive.IsReady)
                    return DiskSpaceState.NoDisk;
                return (ulong)drive.AvailableFreeSpace < requiredSpace ? DiskSpaceState.NotEnoughSpace : DiskSpaceState.Ok;
            }
            catch (Exception)
            {
                return DiskSpaceState.NoDisk;
            }
        }

        /// <summary>
        /// E.g. 1536 gives "1.5 KB" in the current culture.
        /// </summary>
        public static string ByteSizeToString(this long size)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double value = size;
            var unit = 0;
            while (Math.Abs(value) >= 1024 && unit < units.Length - 1)
            {
                value /= 1024;
                ++unit;
            }
            return string.Format(CultureInfo.CurrentCulture, "{0:0.#} {1}", value, units[unit]);
        }
    }
}
