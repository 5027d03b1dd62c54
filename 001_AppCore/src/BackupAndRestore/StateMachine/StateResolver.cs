using Autofac.Features.Indexed;

namespace App.Core.BackupAndRestore.StateMachine
{
    /// <summary>
    /// Looks up the keyed IState registered for each BackupAndRestoreStates value; an unregistered
    /// key makes the Autofac index throw.
    /// </summary>
    public class StateResolver : IStateResolver
    {
        private readonly IIndex<BackupAndRestoreStates, IState> _states;

        public StateResolver(IIndex<BackupAndRestoreStates, IState> states)
        {
            _states = states;
        }

        public IState Create(BackupAndRestoreStates state)
        {
            return _states[state];
        }
    }
}
