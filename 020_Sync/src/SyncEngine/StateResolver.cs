/*
 * Maps a SyncState to the IState object that the Autofac keyed index holds for it, so the machine
 * can look up the handler for its next state.
 */
using Autofac.Features.Indexed;
using Core.Sync;
using Sync.Infrastructure;

namespace Sync.SyncEngine
{
    public class StateResolver : IStateResolver
    {
        private readonly IIndex<SyncState, IState> _states;

        public StateResolver(IIndex<SyncState, IState> states)
        {
            _states = states;
        }

        public IState Create(SyncState state)
        {
            return _states[state];
        }
    }
}
