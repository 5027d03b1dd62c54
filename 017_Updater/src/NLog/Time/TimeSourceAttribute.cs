using System;
using NLog.Config;

namespace NLog.Time
{
    /// <summary>
    /// Maps a class to a named time source.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TimeSourceAttribute : NameBaseAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimeSourceAttribute"/> class.
        /// </summary>
        /// <param name="name">The name of the time source.</param>
        public TimeSourceAttribute(string name)
            : base(name)
        {
        }
    }
}
