/*
 * Returns the version of the assembly that holds this class, which need not be the startup
 * program, as a dotted string, or empty if that throws.
 */
using System;
using System.Reflection;

namespace Common.Services
{
    public class AppVersionService : IAppVersionService
    {
        public string GetVersion()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            try
            {
                return assembly.GetName().Version.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
