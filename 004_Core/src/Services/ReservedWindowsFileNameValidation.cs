using System;
using System.Linq;

namespace Core.Services
{
    /// <summary>
    /// Windows refuses the device names (CON, PRN, AUX, NUL, COM1-9, LPT1-9) as file names, also
    /// with an extension and in any case.
    /// </summary>
    public class ReservedWindowsFileNameValidation
    {
        private static readonly string[] ReservedNames = new[] { "CON", "PRN", "AUX", "NUL" }
            .Concat(Enumerable.Range(1, 9).SelectMany(i => new[] { "COM" + i, "LPT" + i })).ToArray();

        /// <summary>
        /// True when the name is not a reserved device name.
        /// </summary>
        protected bool ValidateName(string name)
        {
            var baseName = (name ?? string.Empty).Split('.')[0].TrimEnd(' ');
            return !ReservedNames.Contains(baseName, StringComparer.OrdinalIgnoreCase);
        }
    }
}
