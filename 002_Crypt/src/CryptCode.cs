/*
 * Names the integer status codes returned by the native crypt library. Zero means success, and
 * errors are negative, running from -1001 to -1016, with one more code apart at -1100.
 */
namespace Crypt
{
    public enum CryptCode
    {
        //OK
        HDCRYPT_OK = 0,

        //Errors
        HDCRYPT_E_MALLOC_FAILURE = -1001,
        HDCRYPT_E_PASSED_NULL_PARAM = -1002,
        HDCRYPT_E_INVALID_PARAM = -1003,
        HDCRYPT_E_BUFFER_SIZE = -1004,
        /// <summary>
        /// UserKeyImporter reports this code, when it comes back from key import, as an
        /// InvalidPasswordException.
        /// </summary>
        HDCRYPT_E_OPENSSL_ERROR = -1005,
        HDCRYPT_E_BAD_ENCODING = -1006,
        HDCRYPT_E_BAD_KEY_FILE_FORMAT = -1007,
        HDCRYPT_E_BAD_KEY_FILE_DECRYPT = -1008,
        HDCRYPT_E_PUBKEY_NO_DECRYPTION = -1009,
        HDCRYPT_E_SCRYPT_ERROR = -1010,
        HDCRYPT_E_NAME_LEN_EXCEEDED = -1011,
        HDCRYPT_E_INVALID_FILE_SIZE = -1012,
        HDCRYPT_E_DATA_ALIGNMENT = -1013,
        HDCRYPT_E_BAD_DATA_BLOCK = -1014,
        HDCRYPT_E_INVALID_PLAIN_NAME = -1015,
        HDCRYPT_E_INVALID_RAND_NAME = -1016,

        HDCRYPT_E_OVERFLOW_EXPECTED = -1100,

    }
}
