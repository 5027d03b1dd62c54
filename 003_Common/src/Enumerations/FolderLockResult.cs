/*
 * Three-way lock result; Failed is 0, so an unset value reads as Failed.
 */
namespace Common.Enumerations
{
    public enum FolderLockResult
    {
        Failed,
        Locked,
        Unlocked
    }
}
