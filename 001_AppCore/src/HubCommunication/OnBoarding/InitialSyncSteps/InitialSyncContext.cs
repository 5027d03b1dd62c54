/*
 * Holds the state shared by all initial-sync steps for one setup request, together with the
 * response that is sent back. It merges the stored user (the old path and the team-folder and
 * crypt flags) with the request (nodes, new path, selective-sync and resync flags).
 */
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.UserManagement;
using Hub.Common.MessageData;
using System.Collections.Generic;

namespace App.Core.HubCommunication.OnBoarding.InitialSyncSteps
{
    public class InitialSyncContext
    {
        public IInitialSyncStepFactory Factory { get; }
        /// <summary>
        /// The setter is private; ReplaceSelectiveSyncNodes is the only way to change this list
        /// after construction.
        /// </summary>
        public List<TreeViewNode> FinalSelectiveSyncNodes { get; private set; }
        public string OldSyncFolderPath { get; }
        public string NewSyncFolderPath { get; }
        public bool IsSelectiveSyncActive { get; }
        public bool IsFolderErrorResync { get; }
        public bool IsTeamFolderSyncEnabled { get; }
        public bool HasCryptEnabled { get; }
        /// <summary>
        /// Starts at 0. SetUpInitialSyncAction shows a notification only when this is above 0 after
        /// the steps have run.
        /// </summary>
        public int RemovedMultifolders { get; set; }
        public SetUpInitialSyncResponseData Response { get; }

        public InitialSyncContext(HubActionChannel channel, InMemoryUser user, IInitialSyncStepFactory factory)
        {
            var inputData = channel.GetMessageData<SetUpInitialSyncRequestData>();
            OldSyncFolderPath = user.SyncFolderPath;
            IsTeamFolderSyncEnabled = user.IsTeamFolderSyncEnabled;
            HasCryptEnabled = user.HasCryptEnabled;
            FinalSelectiveSyncNodes = inputData.Nodes;
            NewSyncFolderPath = inputData.SyncFolderPath;
            IsSelectiveSyncActive = inputData.IsActive;
            IsFolderErrorResync = inputData.IsResync;
            Factory = factory;
            // The response starts optimistic. Only SetValidationErrorData turns
            // CanStartInitialSync off.
            Response = new SetUpInitialSyncResponseData
            {
                CanStartInitialSync = true,
                NewSyncFolderPath = NewSyncFolderPath
            };
        }

        /// <summary>
        /// Swaps in a whole new list. The request's original list is not modified.
        /// </summary>
        public void ReplaceSelectiveSyncNodes(List<TreeViewNode> replacementNodes)
        {
            FinalSelectiveSyncNodes = replacementNodes;
        }

        public void SetValidationErrorData(ValidationErrorData errorData)
        {
            Response.ValidationErrorData = errorData;
            Response.CanStartInitialSync = false;
        }

        /// <summary>
        /// Attaches the move outcome only. CanStartInitialSync stays as it was, so a failed move
        /// does not by itself block the start.
        /// </summary>
        public void SetSyncFolderMoveResult(SyncFolderMoveResult moveResult)
        {
            Response.SyncFolderMoveResult = moveResult;
        }
    }
}
