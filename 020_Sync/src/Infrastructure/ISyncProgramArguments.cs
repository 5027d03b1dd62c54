/*
 * Declares read-only account id, main process id and communication port values.
 */
using Common.Infrastructure;

namespace Sync.Infrastructure;

public interface ISyncProgramArguments
{
    string AccountId { get; }
    int MainProcessId { get; }

    int CommunicationPort { get; }
}
