/*
 * Declares a walker listener over local members that exposes a built API path.
 */
using Common.DB.Models;
using Sync.Synchronization;

namespace Sync.Crypt;

public interface IApiPathBuilder : IWalkerListener<LocalMember>
{
    string ApiPath { get; }
}
