/*
 * Returns a System.Globalization.CultureInfo and has a separate parameterless void apply call.
 */
using System.Globalization;

namespace App.Core.Services
{
    public interface ICultureService
    {
        CultureInfo GetCultureInfo();

        void ApplyCultureInfo();
    }
}
