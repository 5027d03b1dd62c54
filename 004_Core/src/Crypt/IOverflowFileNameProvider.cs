/*
 * Maps a BaseMember to the file name used for its overflow entry.
 */
using Common.DB.Models.BaseModels;

namespace Core.Crypt
{
    public interface IOverflowFileNameProvider
    {
        string GetOverflowFileName(BaseMember member);
    }
}
