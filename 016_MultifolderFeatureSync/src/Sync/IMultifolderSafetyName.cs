/*
 * Contract that maps a source string to a path string.
 */
namespace MultifolderFeature.Sync.Sync
{
    public interface IMultifolderSafetyName
    {
        public string Path(string source);
    }
}
