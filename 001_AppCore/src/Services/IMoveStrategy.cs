/*
 * Takes a ChangeTeamFolderStateContext and returns nothing.
 */
namespace App.Core.Services
{
    public interface IMoveStrategy
    {
        void Move(ChangeTeamFolderStateContext stateContext);
    }
}
