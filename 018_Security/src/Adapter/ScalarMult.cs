/*
 * Puts Sodium's scalar multiplication and its size constants behind IScalarMult; Crypto derives
 * the session key with Mult and checks the peer key's length against Bytes.
 */
using Sodium;

namespace Security.Adapter;

public interface IScalarMult
{
	int ScalarBytes { get; }
	int Bytes { get; }
	byte[] Mult(byte[] privateKey, byte[] publicKey);
}

public class ScalarMultAdapter: IScalarMult
{
	public int ScalarBytes => ScalarMult.ScalarBytes;
	public int Bytes => ScalarMult.Bytes;

	public byte[] Mult(byte[] privateKey, byte[] publicKey)
	{
		return ScalarMult.Mult(privateKey, publicKey); 
	}
}
