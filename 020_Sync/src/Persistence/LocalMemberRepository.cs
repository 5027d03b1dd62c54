/*
 * Reads and writes LocalMember rows through the injected database connection. Inserts and updates
 * go through the adapter's object helpers. Deletes and queries use SQL text that names the table
 * after the LocalMember type. Numeric ids are written into that text directly, while Luid values
 * are passed as "?" parameters.
 */
using System.Collections.Generic;
using System.Linq;
using Common.DB.Models;
using SQLite.DatabaseAdapter;

namespace Sync.Persistence
{
    public class LocalMemberRepository : ILocalMemberRepository
    {
        private readonly IDatabaseConnection _databaseConnection;

        public LocalMemberRepository(IDatabaseConnection databaseConnection)
        {
            _databaseConnection = databaseConnection;
        }

        public void DeleteById(long localMemberId)
        {
            var sql = $"delete from {nameof(LocalMember)} where Id = {localMemberId}";
            _databaseConnection.Execute(sql);
        }

        public void Update(LocalMember localMember)
        {
            _databaseConnection.Update(localMember);
        }

        public void DeleteByIds(long[] localMemberIds)
        {
            // The ids are joined into a comma list, so {3, 7} becomes "where Id in (3,7)".
            var ids = string.Join(",", localMemberIds);
            var sql = $"delete from {nameof(LocalMember)} where Id in ({ids})";
            _databaseConnection.Execute(sql);
        }
        
        public long Insert(LocalMember member)
        {
            // The returned value is whatever Id the member object holds after the adapter's Insert
            // call.
            _databaseConnection.Insert(member);
            return member.Id;
        }

        public void UpdateAll(List<LocalMember> models)
        {
            _databaseConnection.UpdateAll(models);
        }

        public List<LocalMember> GetAllOrderedByParentId()
        {
            var query =
                $"select * from {nameof(LocalMember)} order by ParentId";

            return _databaseConnection.Query<LocalMember>(query).ToList();
        }

        public IList<long> GetAllCryptMemberIds()
        {
            // SQLite treats a nonzero column value as true, so this matches rows whose IsCrypt is
            // set. Only Id is populated on the mapped objects.
            var query =
                $"select id from {nameof(LocalMember)} where {nameof(LocalMember.IsCrypt)}";

            return _databaseConnection.Query<LocalMember>(query).Select(lm => lm.Id).ToList();
        }

        public long GetLastUsedId()
        {
            // sqlite_sequence stores the last AUTOINCREMENT value handed out for each table.
            var sql = @"select seq from sqlite_sequence where name = 'LocalMember'";
            return _databaseConnection.ExecuteScalar<long>(sql);
        }

        public LocalMember? FindByLuid(string luid)
        {
            var query = $"select * from {nameof(LocalMember)} where {nameof(LocalMember.Luid)} = ?";
            return _databaseConnection.Query<LocalMember>(query, luid).FirstOrDefault();
        }

        public IList<LocalMember> FindAllByLuids(IEnumerable<string> luidsToCheck)
        {
            // Each luid is boxed to object so it binds to its own placeholder. Three luids produce
            // "in (?,?,?)".
            var luids = luidsToCheck.Cast<object>().ToArray();
            var placeholders = string.Join(",", luids.Select(p => "?"));
            var sql =
                $"select * from {nameof(LocalMember)} where {nameof(LocalMember.Luid)} in ({placeholders})";
        
            return _databaseConnection.Query<LocalMember>(sql, luids);
        }
    }
}
