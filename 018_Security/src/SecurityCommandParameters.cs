/*
 * Builds the command-line parameter string that carries the client public key; for the key "AB" it
 * gives "--key:AB --prefix:###ClientKey".
 */
using App.Core.HubCommunication.Security;

namespace Security;

public class SecurityCommandParameters:ISecurityCommandParameters
{
	private static string KeyParameter => "--key";
	private static string PrefixParameter => "--prefix";
	public string Prefix => "###ClientKey";
		
	public string SecurityParameterString(string publicKey)
	{
		return $"{KeyParameter}:{publicKey}" +
		       $" {PrefixParameter}:{Prefix}";
	}
}
