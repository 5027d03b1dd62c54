namespace Sync.Crypt;

/// <summary>
/// Decrypts content keys from the local members of the main sync data store.
/// </summary>
public interface IMasterContentKeyDecryptorService : IBaseContentKeyDecryptorService
{
}
