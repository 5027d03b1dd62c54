using Common.DB.Models.BaseModels;

namespace Core.Crypt
{
    /// <summary>
    /// Classifies members that belong to encrypted containers, and maps their names between local
    /// and API form.
    /// </summary>
    public interface ICryptMemberAnalyzer
    {
        /// <summary>
        /// Returns true if api has a different length limitation than local.
        /// </summary>
        bool RequiresOverflow(IReadonlyBaseMember member);
        /// <summary>
        /// Returns true if the member is crypt entry (Cryy_id | Crypt_luid | key | overflow).
        /// </summary>
        bool IsCryptMember(IReadonlyBaseMember member);
        /// <summary>
        /// Converts a member's name between its local form and its API form.
        /// </summary>
        string GetLocalNameFrom(IReadonlyBaseMember member);
        string GetApiNameFrom(IReadonlyBaseMember member);
        bool IsContainer(IReadonlyBaseMember member);
    }
}
