namespace Common.WebDav
{
    /// <summary>
    /// Persistence scope numbered 1 to 3, so the default 0 has no name.
    /// </summary>
    public enum PersistenceType
    {
        Session = 1,
        LocalComputer = 2,
        Enterprise = 3
    }
}
