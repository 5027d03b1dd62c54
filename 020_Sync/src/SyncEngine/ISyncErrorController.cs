/*
 * Collects sync operation errors by local path, API member, multifolder, local member or work
 * item. It answers queries over them: which errors to notify, whether fatal or non-fatal errors
 * are present, and whether a specific local or API path has a fatal error. ResetErrors resets the
 * collection.
 */
using MultifolderFeature.Common.Model;
using Sync.Services.SyncWorkerService;
using Sync.Synchronization;
using System.Collections.Generic;
using Core.Sync;
using Common.Enumerations;
using Common.DB.Models;

namespace Sync.SyncEngine
{
    public interface ISyncErrorController
    {
        /// <summary>
        /// Adds an error for the given local path
        /// </summary>
        /// <param name="error"></param>
        /// <param name="path"></param>
        void AddByLocalPath(OperationExecutionError error, string path);

        void AddByApiMember(OperationExecutionError error, ApiMember apiMember);

        void AddByMultifolder(OperationExecutionError error, IMultifolder multifolder);

        void AddByLocalMember(OperationExecutionError error, IReadonlyLocalMember localMember);

        void AddByLocalMemberAndLocalPath(OperationExecutionError error, LocalMember localMember, string localPath);

        void AddError(OperationExecutionError error, SyncPassWorkItem item);

        List<SyncErrorItem> GetErrorsToNotify();

        void ResetErrors();

        bool HasFatalErrors();

        bool HasFatalErrorsOnly();

        bool HasNonFatalErrors();

        bool HasNoErrors();

        /// <summary>
        /// Looks up by full local path, while the next method takes an API path instead.
        /// </summary>
        bool HasFatalErrorForMemberByFullLocalPath(string fullLocalPath);

        bool HasFatalErrorForMemberByApiPath(string path);
    }
}
