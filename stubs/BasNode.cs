// Stand-in for the BAS message router's local node (router "Node") and the favorite fields service
// that it hosts as "flstrpaassvc" version 1.4. The real router and service are servers that can't
// be had here. This one keeps each user's favorite fields in memory and answers on another thread;
// a request for another router, service name or version is never answered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace Talrotro.OfficeTools.DataModel.Basv
{
    public static class BasNode
    {
        private const string HostedRouter = "Node";
        private const string HostedServiceName = "flstrpaassvc";
        private const byte HostedVersionMajor = 1;
        private const byte HostedVersionMinor = 4;

        private static readonly Dictionary<string, string[]> _favoriteFields = new Dictionary<string, string[]>();

        /// <summary>
        /// Hands a request's XML to the service at the given address; its reply's XML goes to reply on another thread
        /// </summary>
        public static void Send(string router, string serviceName, byte versionMajor, byte versionMinor, string requestXml, Action<string> reply)
        {
            if (router != HostedRouter || serviceName != HostedServiceName || versionMajor != HostedVersionMajor || versionMinor != HostedVersionMinor)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(delegate(object state) { reply(Answer(requestXml)); });
        }

        private static string Answer(string requestXml)
        {
            // The proxy's XML string starts with a byte-order-mark character.
            XElement request = XElement.Parse(requestXml.TrimStart('\uFEFF'));
            string userId = (string)request.Element("UserId");
            XElement fields = request.Element("Fields");
            string[] stored;
            lock (_favoriteFields)
            {
                if (fields != null)
                {
                    _favoriteFields[userId] = fields.Elements().Select(field => field.Value).ToArray();
                }
                if (!_favoriteFields.TryGetValue(userId, out stored))
                {
                    stored = new string[0];
                }
            }
            XElement response = new XElement("Response",
                                             new XElement("UserId", userId),
                                             new XElement("Fields", stored.Select(field => new XElement("string", field))));
            return response.ToString();
        }
    }
}
