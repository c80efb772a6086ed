/*
 * Outcome codes for storage calls: one success and several failure kinds.
 */
namespace Ixrero.IO
{
    public enum IOResult
    {
        Succeeded,
        Failed_StorageDeviceLost,
        Failed_FileNotFound,
        Failed_MemoryCorrupted,
        Failed_NotSignedIn,
        Failed_UnkownError,
    }
}
