/*
 * Exception with a fixed message for an App2Ui method name that has no IAppToUiMethods member.
 */
using System;

namespace Hub.Exceptions
{
    public class ResultMethodNotFound : Exception
    {
        public ResultMethodNotFound()
            : base("Method not found in IAppToUiMethods Interface. Please create an Interface Method with same name as in App2Ui.")
        {

        }
    }
}
