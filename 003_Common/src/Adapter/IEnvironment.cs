/*
 * Wraps process environment queries: machine name, OS version, special and public folder paths,
 * tick count, and process exit.
 */
using System;

namespace Common.Adapter
{
    public interface IEnvironment
    {
        string MachineName { get; }

        OperatingSystem OSVersion();

        void Exit(int exitCode);

        string GetFolderPath(Environment.SpecialFolder specialFolder);

        int TickCount();

        string PublicFolderPath();
    }
}
