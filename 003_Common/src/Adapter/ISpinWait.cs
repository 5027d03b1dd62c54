using System;

namespace Common.Adapter
{
    /// <summary>
    /// Mimic the System.Threading.SpinWait type. Needed for Moq to be able to Verify that a SpinWait method was called.
    /// </summary>
    public interface ISpinWait
    {

        /// <summary>
        /// Returns false when the timeout passes before the condition becomes true.
        /// </summary>
        bool SpinUntil(Func<bool> condition, TimeSpan timeout);
    }
}
