/*
 * The folder and database preparation calls take no arguments and return nothing. IsReinstall maps
 * a new-user flag to a bool, and HasValidDatabase answers with a bool.
 */
using Common.Enumerations;

namespace App.Core.Services
{
    public interface IAppInfrastructureService
    {
        void EnsureCommonAppDataFolders();

        void EnsureUserDbFolder();

        void EnsureLocalSyncFolderInfrastructure();

        bool IsReinstall(bool isNewUser);

        bool HasValidDatabase();
        
        void InitializeDbsForAccount();

        void PrepareUserDataFolderForResync();
    }
}
