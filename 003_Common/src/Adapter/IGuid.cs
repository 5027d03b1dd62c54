/*
 * Wraps GUID creation so callers obtain new Guid values through NewGuid.
 */
using System;

namespace Common.Adapter
{
    public interface IGuid
    {
        Guid NewGuid();
    }
}
