/*
 * Event data carrying the new SessionStateValue; State is set through the constructor or from
 * inside the assembly.
 */
using System;
using Common.Enumerations;

namespace App.Core.Services
{
    public class SessionStateChangedEventArgs : EventArgs
    {
        public SessionStateValue State { get; internal set; }

        public SessionStateChangedEventArgs() { }

        public SessionStateChangedEventArgs(SessionStateValue state) : this()
        {
            State = state;
        }
    }
}
