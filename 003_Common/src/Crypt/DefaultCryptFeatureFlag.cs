namespace Common.Crypt
{
    /// <summary>
    /// The encryption feature is on; whether a user may use it is decided per user elsewhere.
    /// </summary>
    public class DefaultCryptFeatureFlag : ICryptFeatureFlag
    {
        public bool IsEnabled => true;
    }
}
