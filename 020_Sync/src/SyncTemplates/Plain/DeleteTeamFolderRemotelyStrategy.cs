/*
 * Refuses to delete a team folder on the server. It logs the case, asks the app side to notify the
 * user, and requests another sync pass. No remote call is made, and the returned task is already
 * complete.
 */
using System.Threading.Tasks;
using Common.DB.Models;
using Common.Logging;
using Sync.IPC;
using Sync.SyncEngine;

namespace Sync.SyncTemplates.Plain
{
    public class DeleteTeamFolderRemotelyStrategy : IDeleteRemotelyStrategy
    {
        private readonly ILogger _logger;
        private readonly ISyncStateMachine _syncStateMachine;
        private readonly ISyncToAppCommunicator _syncToAppCommunicator;

        public DeleteTeamFolderRemotelyStrategy(
            ILogger logger,
            ISyncToAppCommunicator syncToAppCommunicator,
            ISyncStateMachine syncStateMachine)
        {
            _logger = logger;
            _syncToAppCommunicator = syncToAppCommunicator;
            _syncStateMachine = syncStateMachine;
        }

        public Task Delete(ApiMember apiMember)
        {
            _logger.Info(
                "L2RDelete TeamFolder' " +
                apiMember.Name + "'. This use-case is not supported and it will not be deleted"
            );

            _syncToAppCommunicator.NotifyUserCannotDeleteTeamFolderLocally();
            // A new pass is requested even though nothing was deleted on the server.
            _syncStateMachine.RunAgain();
            return Task.FromResult(0);
        }
    }
}
