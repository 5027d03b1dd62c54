/*
 * Marks a local member as a Checked subscription, both now and as its pending type. It keeps one
 * subscription row per member Pid: an existing row is updated and a missing one is inserted.
 */
using Common.DB.Models;
using Common.Enumerations;
using Core.DB;

namespace Sync.Services
{
    public class InsertCheckedSubscriptionCommand : IInsertCheckedSubscriptionCommand
    {
        private readonly ISubscriptionRepository _subscriptionRepository;

        public InsertCheckedSubscriptionCommand(ISubscriptionRepository subscriptionRepository)
        {
            _subscriptionRepository = subscriptionRepository;
        }

        public void Handle(IReadonlyLocalMember member)
        {
            Subscription subscription = new Subscription
            {
                SubType = SubscriptionType.Checked,
                NewSubType = SubscriptionType.Checked,
                LocalMemberId = member.Id,
                Pid = member.Pid
            };

            // The lookup goes by Pid, not by local member id, so a row already stored under this
            // Pid is overwritten rather than duplicated.
            if (SubscriptionExistsAlready(member.Pid))
            {
                _subscriptionRepository.Update(subscription);
            }
            else
            {
                _subscriptionRepository.Insert(subscription);
            }
        }

        private bool SubscriptionExistsAlready(string pid)
        {
            return _subscriptionRepository.GetByPid(pid) != null;
        }
    }
}
