/*
 * Declares a check whether cleaning is due and the clean-or-fix operation itself.
 */
namespace Sync.Crypt;

public interface IPostsyncContainerIniCleaner
{
    bool ShouldClean();
    void CleanOrFixInis();
}
