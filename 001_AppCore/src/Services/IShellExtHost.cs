/*
 * Builds a new ASP.NET Core WebApplication for the given shell-extensions pipe name.
 */
using Microsoft.AspNetCore.Builder;

namespace App.Core.Services;

public interface IShellExtHost
{
    WebApplication CreateNew(string shellExtensionsPipeName);
}
