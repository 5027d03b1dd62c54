namespace Common.WebDav
{
    /// <summary>
    /// Codes are explicit, so an int result casts straight to a member.
    /// </summary>
    public enum WNetError
    {
        NoError = 0,
        BadNetName = 67,
        AlreadyAssigned = 85,
        NoMoreItems = 259,
        BadDevice = 1200,
        NotAuthenticated = 1244
    }
}
