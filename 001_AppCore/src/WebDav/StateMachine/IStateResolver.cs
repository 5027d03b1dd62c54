/*
 * Creates the IState object for a given WebDavStates value.
 */
namespace App.Core.WebDav.StateMachine;

public interface IStateResolver
{
    IState Create(WebDavStates state);
}
