using System.IO;
using App.Core.Services;

namespace Pririnor.App.Migrations;

/// <summary>
/// Gives the .NET temp subfolder this client uses.
/// </summary>
public class PririnorTempFolderPathProvider : ITempFolderPathProvider
{
    /// <summary>
    /// Resolves to Temp\.net\Pririnor.Hub on Windows.
    /// </summary>
    public string DotNetTempFolderSubPath => Path.Combine("Temp", ".net", "Pririnor.Hub");
}
