/*
 * Keeps an in-memory map from Pid to ApiMember so members can be found by Pid. Reset swaps in a
 * fresh empty map, AddOrReplace lets the last member stored under a Pid win, and a Pid change
 * drops the old key before adding the new one.
 */
using System.Collections.Generic;
using Common.DB.Models;

namespace Sync.SyncEngine
{
    public class ApiMemberCollector : IApiMemberCollector
    {
        private Dictionary<string, ApiMember> _apiMemberCollection = new();

        public void Reset() => _apiMemberCollection = new Dictionary<string, ApiMember>();

        public void AddOrReplace(ApiMember apiMember)
        {
            if (_apiMemberCollection.ContainsKey(apiMember.Pid))
            {
                _apiMemberCollection[apiMember.Pid] = apiMember;
            }
            else
            {
                _apiMemberCollection.Add(apiMember.Pid, apiMember);
            }
        }

        public ApiMember? Get(string pid)
            => _apiMemberCollection.ContainsKey(pid) ? _apiMemberCollection[pid] : null;

        /// <summary>
        /// The old key is removed first, so a member whose Pid is unchanged can be stored again.
        /// Dictionary.Add still throws ArgumentException if the new Pid is already a key of another
        /// entry.
        /// </summary>
        public void UpdateApiMemberWithChangedPid(string oldPid, ApiMember apiMemberAfterMove)
        {
            if (_apiMemberCollection.ContainsKey(oldPid))
            {
                _apiMemberCollection.Remove(oldPid);
            }

            _apiMemberCollection.Add(apiMemberAfterMove.Pid, apiMemberAfterMove);
        }
    }
}
