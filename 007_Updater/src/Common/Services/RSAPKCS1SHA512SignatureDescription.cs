using System;
using System.Security.Cryptography;
using Updater.Common.Adapter;

namespace Updater.Common.Services
{
	/// <summary>
	/// Signature description for RSA PKCS#1 signatures using
	/// the RSACryptoServiceProvider with SHA512 as digest algorithm.
	/// </summary>
	public sealed class RSAPKCS1SHA512SignatureDescription : SignatureDescription
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public RSAPKCS1SHA512SignatureDescription()
		{
			// Names the provider types so this description can be registered under a signature
			// method name and used by XML signature checks.
			KeyAlgorithm = typeof(RSACryptoServiceProvider).FullName;
			DigestAlgorithm = typeof(SHA512CryptoServiceProvider).FullName;
			FormatterAlgorithm = typeof(RSAPKCS1SignatureFormatter).FullName;
			DeformatterAlgorithm = typeof(RSAPKCS1SignatureDeformatter).FullName;
		}

		/// <summary>
		/// Returns a new deformatter instance.
		/// </summary>
		public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key)
		{
			if (key == null)
			    throw new ArgumentNullException(nameof(key));
			var deformatter = new RSAPKCS1SignatureDeformatter(key);
			// Both sides force SHA-512 so a signature is checked with the same digest it was
			// created with.
			deformatter.SetHashAlgorithm("SHA512");
			return deformatter;
		}

		/// <summary>
		/// Returns a new formatter instance.
		/// </summary>
		public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key)
		{
			if (key == null)
			    throw new ArgumentNullException(nameof(key));
			var formatter = new RSAPKCS1SignatureFormatter(key);
			formatter.SetHashAlgorithm("SHA512");
			return formatter;
		}
	}
}
