/*
 * Loads and stores asymmetric keys as XML files. One method imports a key from a file, and the
 * other two write either the full key pair or only its public part. File.CreateText replaces any
 * existing file at the path.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Updater.Common.Services.Extensions
{
  static class AsymmetricAlgorithmExtension
  {
    internal static void FromKeyFile(this AsymmetricAlgorithm key, string keyFilePath)
    {
      if (keyFilePath == null) {
        throw new ArgumentNullException("keyFilePath");
      }

      using (var keyFile = new StreamReader(keyFilePath))
      {
        var keyString = keyFile.ReadToEnd();
        key.FromXmlString(keyString);
      }
    }

    internal static void ToKeyFile(this AsymmetricAlgorithm key, string keyFilePath)
    {
      if (keyFilePath == null)
      {
        throw new ArgumentNullException("keyFilePath");
      }

      using (StreamWriter keyFile = File.CreateText(keyFilePath))
      {
        // true includes the private parameters in the written file, so this file can sign.
        keyFile.Write(key.ToXmlString(true));
        keyFile.Close();
      }
    }

    internal static void ToPublicKeyFile(this AsymmetricAlgorithm key, string keyFilePath)
    {
      if (keyFilePath == null)
      {
        throw new ArgumentNullException("keyFilePath");
      }

      using (StreamWriter keyFile = File.CreateText(keyFilePath))
      {
        // false writes only the public parameters, so the file can verify but not sign.
        keyFile.Write(key.ToXmlString(false));
        keyFile.Close();
      }
    }
  }
}
