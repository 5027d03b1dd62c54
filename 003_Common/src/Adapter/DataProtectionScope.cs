namespace Common.Adapter
{
    /// <summary>
    /// Common.Adapter.DataProtectionScope mimics the System.Security.Cryptography.DataProtectionScope enum.
    /// It is needed for Moq to be able to Verify that a ProtectedData.Protect or ProtectedData.Unprotect method was called.
    /// </summary>
    public enum DataProtectionScope
    {
        /// <summary>
        /// Members are declared in the same order as the framework enum, so both start at zero and
        /// share the same values.
        /// </summary>
        CurrentUser,
        LocalMachine
    }
}
