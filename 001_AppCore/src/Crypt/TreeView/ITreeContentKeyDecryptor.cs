/*
 * Decrypts a folder's content key using its parent's plain content key.
 */
using Common.DB.Models.BaseModels;

namespace App.Core.Crypt.TreeView
{
    public interface ITreeContentKeyDecryptor
    {
        global::Crypt.ContentKey Decrypt(IReadonlyBaseMember folder, global::Crypt.ContentKey plainParentKey);
    }
}
