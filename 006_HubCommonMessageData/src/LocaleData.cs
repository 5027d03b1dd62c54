/*
 * One locale name as text, in a single Locale field.
 */
namespace Hub.Common.MessageData
{
    public class LocaleData : IHubMessageData
    {
        public string Locale { get; set; }
    }
}
