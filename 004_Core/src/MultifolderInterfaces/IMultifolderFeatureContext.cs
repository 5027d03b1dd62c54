/*
 * Declares the multifolder feature contract. Adding a local folder is split into an async
 * PrepareAdd and an async ConfirmAdd or ConfirmMerge, and only the confirm steps return a
 * MultifolderAddResult. Removal has several entry points: async Remove and
 * RemoveFromInitialSyncWithCrypt, and synchronous RemoveFromOnboarding and RemoveBySyncRequest.
 * Separate calls cover database setup and disposal, queries about existing multifolders,
 * unlocking, and export paths.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.MultifolderInterfaces
{
    /// <summary>
    /// Success is 0, so a default-initialized result reads as Success. Every other member is a
    /// distinct outcome, among them SuccessWithNeededCleanup, which is a success that still asks
    /// for cleanup.
    /// </summary>
    public enum MultifolderAddResult
    {
        Success,
        SuccessWithNeededCleanup,
        CryptConflict,
        FolderNotWritable,
        FolderNotOnLocalDrive,
        FolderOnFat32Drive,
        Failure,
        InsufficientStorage,
        FolderRelatedToMultifolder,
        ExistingName,
        ExistingFile
    }

    public interface IMultifolderFeatureContext
    {
        void InitializeDatabase();

        void DisposeConnection();

        Task PrepareAdd(string localPath);

        /// <summary>
        /// ConfirmAdd and ConfirmMerge share the result enum, so callers can handle both outcomes
        /// with one switch.
        /// </summary>
        Task<MultifolderAddResult> ConfirmAdd(string localPath);

        Task<MultifolderAddResult> ConfirmMerge(string localPath);

        Task Remove(string path);

        Task RemoveFromInitialSyncWithCrypt(string localPath);

        void RemoveFromOnboarding(string localPath);

        void RemoveBySyncRequest(string path);

        bool IsMultifolderByApiPath(string path);

        bool CanAddMultifolder(string path);

        bool CanRemoveMultifolder(string path);

        /// <summary>
        /// Luids come back as an IList, which can be indexed and counted. Names and paths come back
        /// only as IEnumerable.
        /// </summary>
        IList<string> GetMultifolderLuids();

        IEnumerable<string> GetMultifolderNames();

        IEnumerable<string> GetMultifolderPaths();

        IEnumerable<MultifolderRootInfo> UserRelevantMultifolderRootInfos();

        IEnumerable<MultifolderRootInfo> UserRelevantOnboardingMultifolderRootInfos();

        void InitializeMultifolder();

        bool HasAnyMultifolder();

        void InitializeMultifolderInfrastructure();

        void UnlockAllMultifolder();

        void UnlockSingleMultifolder(string folderPath);

        Task UnmarkAllMultifolder();

        string GetCryptExportPath(string sourcePath, string targetPath);
    }
}
