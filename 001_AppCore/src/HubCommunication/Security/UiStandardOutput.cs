/*
 * Reads a UI process's standard output until it finds the line that carries the client key, then
 * returns the text after the configured prefix. The missing-key exception marks the case where the
 * output ends without such a line.
 */
using Common.Adapter;
using System;
using System.IO.Pipes;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace App.Core.HubCommunication.Security
{
    public class KeyInUiStdOutputNotFound(string message) : Exception(message)
    {}

    public static class FakeUiKeyConfiguration
    {
        /// <summary>
        /// Always false.
        /// </summary>
        public static bool UseFakeKey => false;
    }

    public class UiStandardOutput(ISecurityCommandParameters securityCommandParameters) : IUiStandardOutput
    {
        private readonly ISecurityCommandParameters _securityCommandParameters = securityCommandParameters;

        public async Task<string> WaitForUiClientKeyAsync(IProcess process)
        {
            string key = "";

            // Lines without the prefix are skipped. A line that is exactly the prefix gives an
            // empty key, so the loop keeps reading.
            do
            {
                var lineRead = await process.ReadStandardOutputLineAsync();

                if (lineRead == null)
                {
                    // A null line means no more output, so the wait ends with this exception
                    // instead of looping forever.
                    throw new KeyInUiStdOutputNotFound("Error during UI Std Read.");
                }

                // Trimming first lets leading or trailing whitespace around the marker line still
                // match. If Prefix were "P=", the line " P=abc " would yield "abc".
                lineRead = lineRead.Trim();

                if (lineRead.StartsWith(_securityCommandParameters.Prefix))
                {
                    key = lineRead[_securityCommandParameters.Prefix.Length..];
                }
            }
            while (string.IsNullOrEmpty(key));

            return key;
        }
    }
}
