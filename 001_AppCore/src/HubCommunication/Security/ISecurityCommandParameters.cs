/*
 * A string Prefix plus a method that builds a parameter string from a public key.
 */
namespace App.Core.HubCommunication.Security
{
    public interface ISecurityCommandParameters
    {
        string Prefix { get; }

        string SecurityParameterString(string publicKey);
    }
}
