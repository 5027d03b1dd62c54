using System;

namespace Common.Adapter;

// This class exists to enable mockability (i.e. can call NewGuid instead of an actual Guid class, which uses static methods)
public class GuidAdapter : IGuid
{
    /// <summary>
    /// Each call returns a new random Guid.
    /// </summary>
    public Guid NewGuid()
    {
        return Guid.NewGuid();
    }
}
