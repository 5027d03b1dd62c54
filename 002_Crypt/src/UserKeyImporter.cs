/*
 * Imports a user key pair by passing the exported bytes and the password to the native
 * hdcrypt.dll. It then maps the returned status code either to a UserKey built from the filled
 * struct or to an exception.
 */
using Crypt.Structs;
using System;
using System.Runtime.InteropServices;

namespace Crypt
{
    public class UserKeyImporter : IUserKeyImporter
    {
        #region Import function

        /// <summary>
        /// Cdecl P/Invoke. The byte array is marshalled as a pointer whose element count comes from
        /// buf_size (SizeParamIndex 0), the password as an ANSI null-terminated string, and the key
        /// pair struct is written back as an out value.
        /// </summary>
        [DllImport("hdcrypt.dll",
                   CallingConvention = CallingConvention.Cdecl)]
        private static extern int hdcrypt_import_key_pair([In] [MarshalAs(UnmanagedType.U4)] UInt32 buf_size, 
                                                          [In] [MarshalAs(UnmanagedType.LPArray,
                                                                          ArraySubType = UnmanagedType.U1,
                                                                          SizeParamIndex = 0)] byte[] buf, 
                                                          [In] [MarshalAs(UnmanagedType.LPStr)] string password,
                                                           out hdcrypt_key_pair key_pair);

        #endregion Import function

        public UserKey ImportKeyPair(byte[] userKeyBytes, string password)
        {
            // The native int is cast directly to CryptCode. An undefined value still differs from
            // HDCRYPT_OK and so ends up as a CryptException. A null userKeyBytes throws
            // NullReferenceException on Length before the call.
            CryptCode result = (CryptCode)hdcrypt_import_key_pair((UInt32)userKeyBytes.Length, 
                                                                 userKeyBytes,
                                                                 password,
                                                                 out hdcrypt_key_pair keyPairStruct);

            // This check runs before the general failure check so an OpenSSL error becomes
            // InvalidPasswordException. Reversing the order would report it as a plain
            // CryptException.
            if (result == CryptCode.HDCRYPT_E_OPENSSL_ERROR)
            {
                throw new InvalidPasswordException(result);
            }

            if (result != CryptCode.HDCRYPT_OK)
            {
                throw new CryptException(result);
            }

            // This line is reached only on HDCRYPT_OK.
            return new UserKey(keyPairStruct);
        }
    }
}
