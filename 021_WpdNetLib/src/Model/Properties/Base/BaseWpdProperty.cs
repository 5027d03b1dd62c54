/*
 * Typed property wrapper. FormatId and PositionId form its key and Value holds what was read.
 * ToString gives UnknownString when Value is null.
 */
using System;
using WpdNet.Lib.Misc;

namespace WpdNet.Lib.Model.Properties.Base
{
    public abstract class BaseWpdProperty<T> : IBaseWpdProperty
    {
        public Guid FormatId { get; set; }
        public uint PositionId { get; set; }
        public T Value { get; set; }

        public override string ToString()
        {
            return Value?.ToString() ?? Constants.UnknownString;
        }
    }
}
