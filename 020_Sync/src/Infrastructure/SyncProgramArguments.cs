/*
 * Builds immutable startup arguments from a command-line array, reading the account id, main
 * process id and communication port by position; the struct compares and hashes by those three
 * values.
 */
using System;
using System.Collections.Generic;

namespace Sync.Infrastructure;

public readonly struct SyncProgramArguments : ISyncProgramArguments, IEquatable<SyncProgramArguments>
{
    public string AccountId { get; }

    public int MainProcessId { get; }

    public int CommunicationPort { get; }

    public static SyncProgramArguments Create(string[] args)
    {
        string accountId = ExtractArg(args, 0);
        int mainProcessId = int.Parse(ExtractArg(args, 1));
        int communicationPort = int.Parse(ExtractArg(args, 2));

        return new(accountId, mainProcessId, communicationPort);

        static string ExtractArg(IReadOnlyList<string> args, int index)
        {
            // A missing position yields an empty string, not an index error, so a missing account
            // id becomes empty, while a missing number reaches int.Parse as "" and throws
            // FormatException; with only one argument, parsing the process id fails.
            if (args.Count <= index)
            {
                return string.Empty;
            }

            return args[index];
        }
    }

    private SyncProgramArguments(string accountId, int mainProcessId, int communicationPort)
    {
        AccountId = accountId;
        MainProcessId = mainProcessId;
        CommunicationPort = communicationPort;
    }

    public bool Equals(SyncProgramArguments other)
    {
        return AccountId == other.AccountId &&
            MainProcessId == other.MainProcessId &&
            CommunicationPort == other.CommunicationPort;
    }

    public override bool Equals(object obj)
    {
        return obj is SyncProgramArguments other && Equals(other);
    }

    public override int GetHashCode()
    {
        // Only the id hash is multiplied by 397, so swapping the process id and port gives the
        // same hash, though Equals still tells them apart.
        return (AccountId != null ? AccountId.GetHashCode() : 0) * 397 ^ MainProcessId ^ CommunicationPort;
    }

    public static bool operator ==(SyncProgramArguments left, SyncProgramArguments right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(SyncProgramArguments left, SyncProgramArguments right)
    {
        return !(left == right);
    }
}
