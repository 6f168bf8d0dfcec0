using System;
using System.Diagnostics;
using Talrotro.Api.FavoriteFieldsProxyService;
using Talrotro.Api.FavoriteFieldsProxyService.Async;
using Talrotro.Api.FavoriteFieldsProxyService.Utils;

namespace Talrotro.OfficeTools.DataModel.Basv
{
    /// <summary>
    /// Sends requests as XML to a BAS service and completes each request's AsyncAdapterResult with
    /// the service's reply, or with a FavoriteFieldsProxyException when no reply comes within the timeout
    /// </summary>
    /// <typeparam name="TREQ"> Request Type </typeparam>
    /// <typeparam name="TRSP"> Response Type </typeparam>
    public sealed class BasvProxyConnector<TREQ, TRSP> : IDisposable where TREQ : class where TRSP : class
    {
        private readonly IServiceInformation _serviceInformation;
        // requests waiting for their reply, each for its timeout
        private readonly ExpiringCache<UniqueId, AsyncAdapterResult<TREQ, TRSP>> _requestsInProcess;

        public BasvProxyConnector(IServiceInformation serviceInformation)
        {
            _serviceInformation = serviceInformation;
            _requestsInProcess = new ExpiringCache<UniqueId, AsyncAdapterResult<TREQ, TRSP>>(RequestExpired);
        }

        public IAsyncResult BeginAsyncRequest(TREQ request, int timeoutMilliseconds, AsyncCallback callback, object state)
        {
            AsyncAdapterResult<TREQ, TRSP> result = new AsyncAdapterResult<TREQ, TRSP>(request, callback, state, new UniqueId());
            UniqueId requestId = result.RequestId;
            _requestsInProcess.AddItem(requestId, result, timeoutMilliseconds);
            string requestXml = XmlSerialization.ObjectToXmlString(request);
            BasNode.Send(_serviceInformation.Router.ToString(), _serviceInformation.ServiceName, _serviceInformation.VersionMajor,
                         _serviceInformation.VersionMinor, requestXml, delegate(string replyXml) { ReplyReceived(requestId, replyXml); });
            return result;
        }

        public TRSP EndAsyncRequest(IAsyncResult ar)
        {
            AsyncAdapterResult<TREQ, TRSP> result = (AsyncAdapterResult<TREQ, TRSP>)ar;
            // The result sets its event only after the callback returns, so a callback that ends
            // its own request must not wait.
            if (!result.IsCompleted)
            {
                result.AsyncWaitHandle.WaitOne();
            }
            if (result.Error != null)
            {
                throw result.Error;
            }
            return result.Response;
        }

        public void Dispose()
        {
            _requestsInProcess.Dispose();
        }

        private void ReplyReceived(UniqueId requestId, string replyXml)
        {
            // A reply that comes after its request expired finds nothing here.
            AsyncAdapterResult<TREQ, TRSP> result = _requestsInProcess.GetItem(requestId, true);
            if (result != null)
            {
                result.RequestComplete(false, (TRSP)XmlSerialization.XmlStringToObject(replyXml, typeof(TRSP)), null);
            }
        }

        private void RequestExpired(AsyncAdapterResult<TREQ, TRSP> result)
        {
            result.RequestComplete(false, new FavoriteFieldsProxyException(TraceLevel.Error,
                string.Format("No reply from BAS service {0} {1}.{2} on router {3} within the request timeout",
                              _serviceInformation.ServiceName, _serviceInformation.VersionMajor, _serviceInformation.VersionMinor, _serviceInformation.Router)));
        }
    }
}
