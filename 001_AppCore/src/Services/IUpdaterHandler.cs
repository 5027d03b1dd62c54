/*
 * Initializes the updater through a single parameterless call.
 */
using Common.Infrastructure;

namespace App.Core.Services;

public interface IUpdaterHandler
{
    void InitializeUpdater();
}
