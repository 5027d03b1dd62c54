/*
 * Looks up the IState registered in the Autofac index under the given WebDavStates key.
 */
using Autofac.Features.Indexed;

namespace App.Core.WebDav.StateMachine
{
  public class StateResolver : IStateResolver
  {
    private readonly IIndex<WebDavStates, IState> _states;

    public StateResolver(IIndex<WebDavStates, IState> states)
    {
      _states = states;
    }

    public IState Create(WebDavStates state)
    {
      return _states[state];
    }
  }
}
