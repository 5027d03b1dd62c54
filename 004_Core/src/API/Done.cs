/*
 * Data contract for one entry of a done list, read from the "to" key.
 */
using System.Runtime.Serialization;

namespace Core.API
{
    [DataContract]
    public class Done
    {
        [DataMember(Name = "to")]
        public string To { get; set; }
    }
}
