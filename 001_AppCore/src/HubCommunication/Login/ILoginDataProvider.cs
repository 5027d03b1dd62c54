/*
 * Builds a GetLoginInfoResponseData with no input.
 */
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Login
{
    public interface ILoginDataProvider
    {
        GetLoginInfoResponseData CreateLoginInfoResponseData();
    }
}
