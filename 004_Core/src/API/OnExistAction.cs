namespace Core.API
{
    /// <summary>
    /// Says what a copy does when the target name already exists.
    /// </summary>
    public enum OnExistAction
    {
        Nothing,     // do not copy
        Overwrite,   // if file already exists in target directory then overwrite
        Autoname     // autoname item to copy with regarding to existing items (example: 2_Imges);
    }
}
