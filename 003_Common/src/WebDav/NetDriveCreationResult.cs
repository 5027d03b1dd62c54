/*
 * Holds the return code of one drive-mapping call, plus an exception set only on failure.
 */
namespace Common.WebDav
{
    public class NetDriveCreationResult
    {
        public WNetError ReturnCode { get; set; }

        public WNetException Exception { get; set; }
    }
}
