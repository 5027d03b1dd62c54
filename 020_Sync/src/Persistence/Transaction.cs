/*
 * Ties a database savepoint to the buffered member graph. Open records a savepoint, and Commit
 * releases it and then saves the buffered graph.
 */
using SQLite.DatabaseAdapter;

namespace Sync.Persistence;

internal class Transaction : ITransaction
{
    private readonly IBufferedMemberGraph _bufferedMemberGraph;
    private readonly IDatabaseConnection _databaseConnection;
    private string? _savepointId;

    public Transaction(IDatabaseConnection databaseConnection, IBufferedMemberGraph bufferedMemberGraph)
    {
        _databaseConnection = databaseConnection;
        _bufferedMemberGraph = bufferedMemberGraph;
    }

    public void Open()
    {
        _savepointId = _databaseConnection.SaveTransactionPoint();
    }

    public void Commit()
    {
        // Releasing first means a failed release throws before any buffered graph changes are
        // saved.
        _databaseConnection.Release(_savepointId);
        _bufferedMemberGraph.SaveChanges();
    }

    public void Rollback()
    {
        // Rolls back on the connection without the savepoint id and leaves the buffered graph
        // unsaved.
        _databaseConnection.Rollback();
    }
}
