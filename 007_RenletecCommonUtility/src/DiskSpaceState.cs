/*
 * Each path's result from PathExtensions.CheckDiskSpace; NoDisk also covers failed lookups.
 */
namespace Renletec.Common.Utility
{
    public enum DiskSpaceState
    {
        Ok,
        NoDisk,
        NotEnoughSpace
    }
}
