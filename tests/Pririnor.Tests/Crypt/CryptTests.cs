/*
 * Tests the Crypt classes end to end. Content keys, names, chunked file content and user key pairs
 * must round-trip, and wrong keys, names or data must fail with a specific CryptCode. Name and
 * content cases work under one shared parent key. AssertFails checks both that a CryptException is
 * thrown and which error code it carries.
 */
using Crypt;
using Xunit;

namespace Pririnor.Tests.Crypt;

/// <summary>002_Crypt's classes over the native hdcrypt stand-in (stubs/hdcrypt).</summary>
public class CryptTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own freshly generated
    /// parent key.
    /// </summary>
    private readonly ContentKey _parentKey = new ContentKeyGenerator().Generate();

    /// <summary>
    /// ThrowsAny also accepts subclasses of CryptException. The code is then read from whichever
    /// exception was thrown.
    /// </summary>
    private static void AssertFails(CryptCode code, Action action) =>
        Assert.Equal(code, Assert.ThrowsAny<CryptException>(action).CryptErrorCode);

    [Fact]
    public void Content_key_is_wrapped_under_its_parent_and_name_and_unwrapped_only_with_both()
    {
        var generator = new ContentKeyGenerator();
        var key = generator.Generate();
        // Two keys from the same generator must differ.
        Assert.False(key.Equals(generator.Generate()));

        var encryptor = new ContentKeyEncryptor();
        // The key is wrapped under both the parent key and a name that contains a non-ASCII
        // character.
        var wrapped = encryptor.Encrypt(key, _parentKey, "Folder ä");

        Assert.True(key.Equals(encryptor.Decrypt(wrapped, _parentKey, "Folder ä")));
        // A wrong name alone is enough to make the unwrap fail.
        AssertFails(CryptCode.HDCRYPT_E_BAD_KEY_FILE_DECRYPT, () => encryptor.Decrypt(wrapped, _parentKey, "Other"));
        // A wrong parent key alone is enough to make the unwrap fail as well.
        AssertFails(CryptCode.HDCRYPT_E_BAD_KEY_FILE_DECRYPT, () => encryptor.Decrypt(wrapped, generator.Generate(), "Folder ä"));
    }

    [Fact]
    public void File_and_dir_names_decrypt_back_and_long_names_use_the_overflow_data()
    {
        var encryptor = new ContentNameEncryptor();
        var file = encryptor.EncryptFileName("report 2024.txt", _parentKey);
        var dir = encryptor.EncryptDirName("Photos", _parentKey);

        // An encrypted file name ends in ".0.d", and its key file name swaps those last four
        // characters for ".-.0.k".
        Assert.EndsWith(".0.d", file.EncryptedFileName);
        Assert.Equal(file.EncryptedFileName[..^4] + ".-.0.k", file.KeyFileName);
        // A short name needs no overflow data, so null is passed.
        Assert.Equal("report 2024.txt", encryptor.DecryptFileOrDirName(file.EncryptedFileName, null, _parentKey));
        Assert.Equal("Photos", encryptor.DecryptFileOrDirName(dir.DirectoryName, null, _parentKey));
        // Callers recompute a folder's key file name from its plain name, so it must not change.
        Assert.Equal(dir.KeyFileName, encryptor.EncryptDirName("Photos", _parentKey).KeyFileName);
        // A dir name decrypted under the wrong key fails as a bad data block.
        AssertFails(CryptCode.HDCRYPT_E_BAD_DATA_BLOCK,
            () => encryptor.DecryptFileOrDirName(dir.DirectoryName, null, new ContentKeyGenerator().Generate()));

        // The plain name is 204 characters: 200 'n' plus ".txt".
        var longName = new string('n', 200) + ".txt";
        var longFile = encryptor.EncryptFileName(longName, _parentKey);
        // The encrypted name of a long plain name is expected to be exactly 210 characters. It
        // decrypts only together with OverflowData.
        Assert.Equal(210, longFile.EncryptedFileName.Length);
        // The overflow file name replaces the last four characters of the encrypted name with
        // ".n".
        Assert.Equal(longFile.EncryptedFileName[..^4] + ".n", longFile.OverflowFileName);
        Assert.Equal(longName, encryptor.DecryptFileOrDirName(longFile.EncryptedFileName, longFile.OverflowData, _parentKey));
        // Without the overflow data, the long name is refused with its own error code.
        AssertFails(CryptCode.HDCRYPT_E_OVERFLOW_EXPECTED,
            () => encryptor.DecryptFileOrDirName(longFile.EncryptedFileName, null, _parentKey));
    }

    [Fact]
    public void Content_encrypted_in_chunks_reads_back_whole_and_from_an_offset()
    {
        var encryptor = new ContentEncryptor();
        // 3 × 4064 + 100 = 12292 bytes, which is three full 4064-byte plain blocks plus a 100-byte
        // tail.
        var plain = new byte[3 * 4064 + 100];
        new Random(1).NextBytes(plain);
        var size = plain.Length;

        // The content is encrypted in two calls, at plain offsets 0 and 4064, and both calls pass
        // the total plain size. Their outputs are joined in order.
        var crypt = encryptor.Encrypt(_parentKey, plain[..4064], 0, size)
            .Concat(encryptor.Encrypt(_parentKey, plain[4064..], 4064, size)).ToArray();

        Assert.Equal(encryptor.ToCryptByteSize((ulong)size), crypt.Length);
        Assert.Equal((ulong)size, encryptor.ToPlainByteSize((ulong)crypt.Length));
        Assert.Equal(plain, encryptor.Decrypt(_parentKey, crypt, 0, size));
        // Each 4064-byte plain block takes 4096 crypt bytes. So crypt offset 2 × 4096 matches
        // plain offset 2 × 4064, and decryption from there returns the last 4064 + 100 bytes.
        Assert.Equal(plain[(2 * 4064)..], encryptor.Decrypt(_parentKey, crypt[(2 * 4096)..], 2 * 4064, size));

        // Flipping one bit inside the second crypt block makes decryption of the whole content
        // fail.
        crypt[4096 + 40] ^= 1;
        AssertFails(CryptCode.HDCRYPT_E_BAD_DATA_BLOCK, () => encryptor.Decrypt(_parentKey, crypt, 0, size));
        // A write into the middle of a block needs the block's other bytes, which Encrypt never passes.
        AssertFails(CryptCode.HDCRYPT_E_DATA_ALIGNMENT, () => encryptor.Encrypt(_parentKey, new byte[10], 100, size));
    }

    [Fact]
    public void User_key_is_exported_and_imported_with_its_password_and_refused_with_a_wrong_one()
    {
        var userKey = new UserKeyGenerator().Generate();
        var exported = new UserKeyExporter().Export(userKey, "secret");
        var importer = new UserKeyImporter();

        var imported = importer.ImportKeyPair(exported, "secret");
        // A wrong password raises InvalidPasswordException rather than a CryptException.
        Assert.Throws<InvalidPasswordException>(() => importer.ImportKeyPair(exported, "wrong"));

        // The imported pair opens a container key wrapped for the original one.
        var containerKey = new ContentKeyGenerator().Generate();
        var randName = new ContainerNameGenerator().GetRandomDirectoryName();
        // The random top-level directory name is one character shorter than the size constant.
        Assert.Equal(Constants.HDCRYPT_RAND_TL_DIR_NAME_SIZE - 1, randName.Length);
        var containerEncryptor = new ContainerKeyEncryptor();
        // The container key and its name are wrapped for the original user key, bound to randName.
        var wrapped = containerEncryptor.Encrypt(userKey, containerKey, "My Container", randName);

        // Decrypting with the imported pair returns both the container key and its name.
        var result = containerEncryptor.Decrypt(imported, wrapped, randName);
        Assert.True(containerKey.Equals(result.Key));
        Assert.Equal("My Container", result.Name);
        // A user key that was never used for wrapping fails as a bad key file decrypt.
        AssertFails(CryptCode.HDCRYPT_E_BAD_KEY_FILE_DECRYPT,
            () => containerEncryptor.Decrypt(new UserKeyGenerator().Generate(), wrapped, randName));
    }
}
