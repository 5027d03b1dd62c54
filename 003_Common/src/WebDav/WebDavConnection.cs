/*
 * Holds the drive letter and alias of one mapped drive, as read back from its remote name.
 */
namespace Common.WebDav
{
    public class WebDavConnection
    {
        public char DriveLetter { get; set; }

        public string Alias { get; set; }
    }
}
