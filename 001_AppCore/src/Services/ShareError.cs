namespace App.Core.Services;

/// <summary>
/// Why a share request failed; the UI gets the name.
/// </summary>
public enum ShareError
{
    BadResourcePermissionsRead,
    BadResourcePermissionsWrite,
    ChangeDangling,
    DomainLookupFailure,
    MaxCount,
    MaxCount0,
    NoSuchFileOrDirectory,
    NotFound0,
    Other,
    PasswordDisabled,
    PasswordFormat,
    ShareLinkLimit,
    SharePasswordConflict,
    Ttl,
    Unknown,
}
