/*
 * Stores Subscription rows in the sync database on top of PidRepository. It takes its lock from
 * ISyncDbLockerService, so its operations serialize with other code holding that same object. It
 * adds a lookup by LocalMemberId, deletion by lists of LocalMember ids and removal of rows whose
 * LocalMember no longer exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Adapter;
using Common.DB.Models;
using Common.Logging;

namespace Core.DB
{
    public sealed class SubscriptionRepository : PidRepository<Subscription>, ISubscriptionRepository
    {
        private readonly ISyncDbLockerService _syncDbLockerService;
        private readonly IFile _file;

        public SubscriptionRepository(ILogger logger, ISyncDbLockerService syncDbLockerService,
            ISyncDbConnectionManager syncDbConnectionManager, IFile file)
            : base(logger, syncDbConnectionManager)
        {
            _syncDbLockerService = syncDbLockerService;
            _file = file;
        }

        /// <summary>
        /// Returning the shared service's object rather than a private one makes this repository
        /// exclude every other holder of that lock.
        /// </summary>
        protected override object Locker
        {
            get { return _syncDbLockerService.Locker; }
        }

        [Obsolete("Tables for LocalMember, CloudMember and Subscription are initialized together in SyncDbContext.InitializeDatabase.")]
        public void InitializeDatabase()
        {
            // A failure is logged, the whole database file is deleted if present and the exception
            // is swallowed. No lock is taken here.
            try
            {
                var conn = DbConnectionManager.Connection();
                conn.CreateTable<Subscription>();
            }
            catch (Exception exception)
            {
                Log.Error("Create Database (subscription)sync.db fails", exception);

                if (File.Exists(DbConnectionManager.GetFullDbPath()))
                {
                    _file.Delete(DbConnectionManager.GetFullDbPath());
                }
            }
        }

        public Subscription GetByLocalMemberId(long localMemberId)
        {
            Subscription subscription = null;

            try
            {
                lock (Locker)
                {
                    var subscriptions =
                        DbConnectionManager.Connection().Table<Subscription>().Where(x => x.LocalMemberId == localMemberId);

                    // The throw for duplicate rows is caught just below, so duplicates and
                    // database errors both end in a log line and a null return.
                    if (subscriptions.Count() > 1)
                    {
                        throw new Exception($"Inconsistence in {DbName}. More then one entry for pid {localMemberId}");
                    }

                    subscription = subscriptions.FirstOrDefault();
                }
            }
            catch(Exception e)
            {
                Log.Error("Failed to find subscription by LocalMemberId: {0},", localMemberId, e);
            }
            return subscription;
        }

        public void RemoveChildrenSubs(List<long> localChildIds)
        {
            // Ids are boxed for the base helper, which deletes in a transaction. Ids [4, 9] give
            // "delete from Subscription where LocalMemberId in (4,9)".
            DeleteByKeys(localChildIds.Cast<object>().ToArray(), nameof(Subscription.LocalMemberId));
        }
        public void RemoveSubscriptionsOfDeletedLocalMembers()
        {
            lock(Locker)
            {
                // The subquery needs LocalMember in the same database. Exceptions are not caught
                // here and reach the caller.
                DbConnectionManager.Connection().Execute("DELETE FROM Subscription WHERE LocalMemberId NOT IN (SELECT LocalMember.Id FROM LocalMember)");
            }
        }
    }
}
