namespace Sync.Synchronization;

/// <summary>
/// A value type, so copies are independent; default is zero steps of zero bytes.
/// </summary>
public struct NumStepAndSize
{
    /// <summary>
    /// Number of blocks to move in each operation of synchronization of a particular file.
    /// </summary>
    public int NumSteps { get; set; }

    /// <summary>
    /// Number of bytes in each block.
    /// </summary>
    public ulong StepSize { get; set; }

    
    #region Equality Members

    public bool Equals(NumStepAndSize other)
    {
        return NumSteps == other.NumSteps && StepSize == other.StepSize;
    }

    public override bool Equals(object obj)
    {
        return obj is NumStepAndSize other && Equals(other);
    }

    public override int GetHashCode()
    {
        // Overflow wraps instead of throwing; the 397 multiplier keeps NumSteps from cancelling an
        // equal StepSize hash.
        unchecked { return (NumSteps * 397) ^ StepSize.GetHashCode(); }
    }

    public static bool operator ==(NumStepAndSize left, NumStepAndSize right) => left.Equals(right);
    public static bool operator !=(NumStepAndSize left, NumStepAndSize right) => !left.Equals(right);
    
    #endregion
}
