/*
 * Declares the reverse WCF contract, which the sync process calls on the app process to hand over
 * a port, push sync state changes and raise user-facing notifications. As with the opposite
 * contract, arguments cross the process boundary serialized. Most operations are one-way in effect
 * and return void. UpdateAllUsersSpaceInformation is the only one that answers with a bool.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Core.Sync;

namespace Core.IPC
{
    /// <summary>
    /// Communication contract for Sync Service to Server
    /// </summary>
    [ServiceContract]
    [ContractBehavior]
    public interface ISyncToAppCommunicationContract
    {
        [OperationContract]
        void StartAppToSyncClient(int port);

        [OperationContract]
        bool UpdateAllUsersSpaceInformation();

        /// <summary>
        /// Sends both the previous and the next state, so the receiver can react to the transition
        /// itself. This is the same pair that the OnSyncStateChanged delegate carries.
        /// </summary>
        [OperationContract]
        void PushSyncStateInformationToApp(SyncStateInformation oldState, SyncStateInformation nextState);

        [OperationContract]
        void OnRaiseLogout(string message);

        [OperationContract]
        void OnRaiseSslUntrustedError();

        [OperationContract]
        void OnRaiseNoInternetConnectionEvent();

        [OperationContract]
        void OnRaiseApiNotAvailableEvent();

        [OperationContract]
        void OnRaiseShowFailedToAddMountingPoint();

        /// <summary>
        /// Takes the expiry time of the last token, the same argument that
        /// IAccessTokenProvider.RenewAccessToken takes.
        /// </summary>
        [OperationContract]
        void RenewAccessToken(DateTime previousAccessTokenExpirationTime);

        [OperationContract]
        void NotifyUserCannotDeleteTeamFolderLocally();

        [OperationContract]
        void Restart();

        [OperationContract]
        void NotifyUserMustNotDeleteSyncFolder();

        [OperationContract]
        void SetSelectiveSyncActive();

        [OperationContract]
        void UnlockSingleMultifolder(string folderPath);

        [OperationContract]
        void RemoveSingleMultifolder(string folderPath);

        [OperationContract]
        void RemoveMultipleMultifolder(List<string> folderPaths);
    }
}
