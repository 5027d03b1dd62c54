/*
 * Lock or unlock, written into the warnings logged when a folder check fails.
 */
namespace MultifolderFeature.FolderLocking;

internal enum FolderLockerOperation
{
    Lock,
    Unlock
}
