/*
 * Hands out an IShellDisplayController, a type marked as needing no IoC registration.
 */
using Common.Infrastructure;

namespace App.Core.Services;

public interface IShellDisplayControllerFactory
{
    IShellDisplayController Controller();
}
