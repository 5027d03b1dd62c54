namespace Hub.Common.MessageData
{
    /// <summary>
    /// Marks a type that travels as the data of a hub message between the app and the UI.
    /// </summary>
    public interface IHubMessageData
    {
    }
}
