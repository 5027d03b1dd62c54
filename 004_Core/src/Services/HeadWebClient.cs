/*
 * A WebClient whose requests all use the HEAD verb, so a check fetches response headers without
 * the body.
 */
using System;
using System.ComponentModel;
using System.Net;

namespace Core.Services
{
    [DesignerCategory("Code")]
    public class HeadWebClient : WebClient
    {
        public string Method { get; set; }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest req = base.GetWebRequest(address);

            if (req != null)
            {
                req.Method = "HEAD";
            }

            return req;
        }
    }
}
