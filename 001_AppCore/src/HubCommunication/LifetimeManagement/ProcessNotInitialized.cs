/*
 * Declares an exception type that adds nothing beyond Exception itself.
 */
using System;

namespace App.Core.HubCommunication.LifetimeManagement
{
    public class ProcessNotInitialized : Exception
    {
    }
}
