/*
 * Turns the downloaded marketing XML into MarketingMessage objects. GetMessageList fetches the
 * text, and ParseXmlResultToList returns an empty list for empty or non-XML text.
 * ParseAndAddMessages maps each child element of /configuration/messages to a message, and the
 * result then passes through the filter. Malformed message attributes are not caught here and
 * propagate to the caller.
 */
using App.Core.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace App.Core.Services
{
    public class MarketingMessageParserService : IMarketingMessageParserService
    {
        private readonly IMarketingMessageGetterService _marketingMessageGetterService;
        /// <summary>
        /// The field is static so the static parsing methods can reach it. Each construction
        /// overwrites it for all instances.
        /// </summary>
        private static IMarketingMessageFilter _marketingMessageFilter;

        public MarketingMessageParserService(IMarketingMessageGetterService marketingMessageGetterService, IMarketingMessageFilter marketingMessageFilter)
        {
            _marketingMessageGetterService = marketingMessageGetterService;
            _marketingMessageFilter = marketingMessageFilter;
        }

        public async Task<List<MarketingMessage>> GetMessageList()
        {
            var result = await _marketingMessageGetterService.GetConfigFromServer();

            return ParseXmlResultToList(result);
        }
      
        private static List<MarketingMessage> ParseXmlResultToList(string result)
        {         
            // Empty text is what the getter returns after a failed download.
            if (string.IsNullOrEmpty(result))
            {
                return new List<MarketingMessage>();
            }

            XDocument doc;
            try
            {
                doc = LoadWithoutDtd(result);
            }
            catch (XmlException)
            {
                // e.g. if a html site with text only is returned as result
                return new List<MarketingMessage>();
            }
            
            var messageList = ParseAndAddMessages(doc);

            return _marketingMessageFilter.Filter(messageList);
        }

        private static XDocument LoadWithoutDtd(string result)
        {
            // With DTD processing prohibited, a document carrying a DOCTYPE throws XmlException,
            // which the caller turns into an empty list.
            var xmlReaderSettings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit
            };
            return XDocument.Load(XmlReader.Create(new StringReader(result), xmlReaderSettings));
        }

        private static List<MarketingMessage> ParseAndAddMessages(XNode doc)
        {
            var getList = new List<MarketingMessage>();
            // Without this element, for example when the root is not configuration, the result is
            // empty.
            var docNode = doc.XPathSelectElement("/configuration/messages");
            if (docNode == null)
            {
                return getList;
            }
            // A message element with id 5, uri, width 300 and height 200 gives Id 5 with no
            // display window. A missing id, uri, width or height makes First throw. Numbers or
            // dates that cannot be parsed throw too, and dates are parsed with the current
            // culture.
            getList.AddRange(docNode.Elements()
                .Select(message => new
                {
                    message,
                    displayFrom = message.Attributes().FirstOrDefault(x => x.Name == "displayFrom")
                })
                .Select(a => new
                {
                    a,
                    displayTo = a.message.Attributes().FirstOrDefault(x => x.Name == "displayTo")
                })
                .Select(a => new MarketingMessage
                {
                    Id = long.Parse(a.a.message
                        .Attributes().First(x => x.Name == "id").Value),
                    Url = a.a.message.Attributes().First(x => x.Name == "uri").Value,
                    Width = int.Parse(a.a.message.Attributes().First(x => x.Name == "width").Value),
                    Height = int.Parse(a.a.message.Attributes().First(x => x.Name == "height").Value),
                    DisplayFrom = a.a.displayFrom == null
                        ? (DateTime?)null
                        : DateTime.Parse(a.a.displayFrom.Value),
                    DisplayTo = a.displayTo == null
                        ? (DateTime?)null
                        : DateTime.Parse(a.displayTo.Value)
                }));

            return getList;
        }
    }
}
