using Common.Infrastructure;
using Hub.Common.Factory;

namespace App.Core.Services;

public interface IShellDisplayControllerFactory
{
    IShellDisplayController Controller();
}
