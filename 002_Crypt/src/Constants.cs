/*
 * Holds the fixed sizes, name affixes and buffer limits shared by the interop wrappers, which use
 * them to size the byte arrays and StringBuilders handed to the native hdcrypt library.
 */
using System.ComponentModel.Design;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using Autofac;
using static Crypt.Constants;
using Crypt.Structs;

namespace Crypt;

public class Constants
{
    public const int HDCRYPT_MAX_DIRECTORY_KEY_NAME = 83;
    public const int HDCRYPT_MAX_DIRECTORY_NAME = 210;
    public const int HDCRYPT_NONCE_SIZE_AES = 16;
    public const int HDCRYPT_KEY_SIZE_AES256 = 32;
    public const int HDCRYPT_FILE_DIR_KEY_HEAD = 62;
    public const int HDCRYPT_MAX_EC_CRYPTOGRAM_SIZE = 497;
    /// <summary>
    /// The largest encrypted key blob is 62 + 497 = 559 bytes, and the wrappers here allocate
    /// hdcrypt_key_file data at exactly this length.
    /// </summary>
    public const int HDCRYPT_MAX_FILE_DIR_KEY_SIZE = HDCRYPT_FILE_DIR_KEY_HEAD +
                                                     HDCRYPT_MAX_EC_CRYPTOGRAM_SIZE;
    public const int HDCRYPT_RAND_TL_DIR_NAME_CHARS = 20;
    /// <summary>
    /// This must be static readonly rather than const because string.Length is not a compile-time
    /// constant. It evaluates to 9 + 20 + 2 + 1 = 32, which is the capacity ContainerNameGenerator
    /// passes to the native call.
    /// </summary>
    public static readonly int HDCRYPT_RAND_TL_DIR_NAME_SIZE = HDCRYPT_RAND_TL_DIR_NAME_PREFIX.Length +
                                                               HDCRYPT_RAND_TL_DIR_NAME_CHARS +
                                                               ContainerSuffix.Length + SizeOfNullTerminator;
    public const string HDCRYPT_RAND_TL_DIR_NAME_PREFIX = "D_HDTLRN_";
    public const string HDCRYPT_ENCRYPTED_NAME_SUFFIX = ".0.d";
    public const string HDCRYPT_KEY_NAME_SUFFIX = ".0.k";
    public const string HDCRYPT_CONTENT_KEY_NAME_SUFFIX = ".-.0.k";
    public const string HDCRYPT_OVERFLOW_NAME_SUFFIX = ".n";
    public const int HDCRYPT_MAX_FILE_KEY_NAME = 251;
    public const int HDCRYPT_MAX_EXPORTED_KEY_SIZE = 66;
    public const int HDCRYPT_MAX_NAME_LEN = 255;
    public const int HDCRYPT_MAX_OVERFLOW_FILE_NAME = 208;
    public const int HDCRYPT_MAX_OVERFLOW_FILE_SIZE = 115;
    public const int HDCRYPT_MAX_DATA_FILE_NAME = HDCRYPT_MAX_DIRECTORY_NAME;
    /// <summary>
    /// 256 / 8 = 32 bytes.
    /// </summary>
    public const int HDCRYPT_KEY_SIZE_BLOWFISH = 256 / 8;
    public const int HDCRYPT_IV_SIZE_BLOWFISH = 8;
    public const int HDCRYPT_MAX_ENC_NAME_LEN = 210;
    /// <summary>
    /// 1048576 bytes, i.e. 1 MiB.
    /// </summary>
    public const int EncryptionChunkSize = 1048576;
    public const string ContainerSuffix = ".c";
    public const string UserKeyFileName = "userkey.k";
    public const int SizeOfNullTerminator = 1;
}
