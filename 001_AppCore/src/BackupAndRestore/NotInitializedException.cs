using System;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// A remote or local backup model was used before its Load ran.
    /// </summary>
    [Serializable]
    public class NotInitializedException : Exception
    {
        public NotInitializedException() : base("The model is used before it was loaded.")
        {
        }
    }
}
