/*
 * Data contract for an invite result: a message and a numeric code, plus lists of Done and Failed
 * entries read from the "done" and "failed" keys.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.API
{
    [DataContract]
    public class GetInviteResponse
    {
        [DataMember(Name = "msg")]
        public string Message { get; set; }

        [DataMember(Name = "code")]
        public int Code { get; set; }

        [DataMember(Name = "done")]
        public List<Done> Done { get; set; }

        [DataMember(Name = "failed")]
        public List<Failed> Failed { get; set; }
    }
}
