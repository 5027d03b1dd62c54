/*
 * Declares creating fresh successor providers for walking up and for walking down over members.
 */
using Common.DB.Models.BaseModels;

namespace Sync.MemberTraversal;

public interface IWalkerSuccessorProviderFactory<T> where T : BaseMember
{
    IWalkerSuccessorProvider<T> NewWalkUpSuccessorProvider();
    IWalkerSuccessorProvider<T> NewWalkDownSuccessorProvider();
}
