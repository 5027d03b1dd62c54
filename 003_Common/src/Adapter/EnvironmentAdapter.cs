/*
 * Forwards process and environment queries to System.Environment so they can be faked.
 */
using System;

namespace Common.Adapter;

//This classes main purpose is to enable mock frameworks to create a Mock out of it
public class EnvironmentAdapter : IEnvironment
{
    public string MachineName => Environment.MachineName;

    public OperatingSystem OSVersion()
    {
        return Environment.OSVersion;
    }

    public void Exit(int exitCode)
    {
        // Ends the process; no code after the call runs.
        Environment.Exit(exitCode);
    }

    public string GetFolderPath(Environment.SpecialFolder specialFolder)
    {
        return Environment.GetFolderPath(specialFolder);
    }

    public int TickCount()
    {
        // Milliseconds since system start as an int; the value wraps to negative after about 24.9
        // days, so compare differences rather than raw values.
        return Environment.TickCount;
    }

    /// <summary>
    /// Reads the "public" environment variable; a missing or empty value, or any failure while
    /// reading it, gives an empty string.
    /// </summary>
    public string PublicFolderPath()
    {
        try
        {
            var result = Environment.GetEnvironmentVariable("public");
            return string.IsNullOrEmpty(result) ? string.Empty : result;
        }
        catch
        {
            return string.Empty;
        }
    }
}
