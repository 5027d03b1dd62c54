/*
 * Describes one failed sync item: its error code, its local and API paths, its name and the API
 * member involved. All of these are set once through init.
 */
using Common.DB.Models;
using Common.Enumerations;

namespace Core.Sync
{
    public class SyncErrorItem
    {
        public OperationExecutionError Error { get; init; }

        public string LocalPath { get; init; }

        public string ApiPath { get; init; }

        public string Name { get; init; }

        public ApiMember ApiMember { get; init; }
    }
}
