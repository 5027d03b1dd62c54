/*
 * Untyped key view, so a values reader can accept any wrapper.
 */
using System;

namespace WpdNet.Lib.Model.Properties.Base
{
    public interface IBaseWpdProperty
    {
        Guid FormatId { get; set; }
        uint PositionId { get; set; }
    }
}
