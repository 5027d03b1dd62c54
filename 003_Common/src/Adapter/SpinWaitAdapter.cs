/*
 * Spins until the condition returns true or the timeout passes, returning false only on timeout.
 */
using System;
using System.Threading;

namespace Common.Adapter;

public class SpinWaitAdapter : ISpinWait
{
    public bool SpinUntil(Func<bool> condition, TimeSpan timeout) => SpinWait.SpinUntil(condition, timeout);
}
