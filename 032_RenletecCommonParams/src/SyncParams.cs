/*
 * Holds a single sync setting: an unsigned media blob size of 100.
 */
namespace Renletec.Common.Params
{
    public static class SyncParams
    {
        public static readonly uint  MediaBlobSize = 100;
    }
}
