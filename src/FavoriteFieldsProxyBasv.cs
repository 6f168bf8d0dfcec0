/*
 * Adapts the favorite-fields proxy interface onto a BasvProxyConnector built from the supplied
 * service information. BeginRequest forwards each request with the timeout fixed at construction.
 * EndRequest hands the IAsyncResult back to the connector to collect the Response, and Dispose
 * releases the connector.
 */
using Talrotro.Api.FavoriteFieldsProxyService.Async;
using Talrotro.OfficeTools.DataModel.Basv;
using System;

namespace Talrotro.Api.FavoriteFieldsProxyService
{
    public sealed class FavoriteFieldsProxyBasv : IFavoriteFieldsServiceProxy
    {
        private readonly BasvProxyConnector<Request, Response> _basAdapter;
        private readonly int _requestTimeout = 15000;

        public FavoriteFieldsProxyBasv(IServiceInformation proxyConfig, int requestTimeout) 
        {
            _requestTimeout = requestTimeout;
            _basAdapter = new BasvProxyConnector<Request, Response>(proxyConfig);
        }

        public IAsyncResult BeginRequest(Request request, AsyncCallback callerCb, object callerState)
        {
            // The timeout is passed unchanged on every call and is not validated here.
            return _basAdapter.BeginAsyncRequest(request, _requestTimeout, callerCb, callerState);
        }

        public Response EndRequest(IAsyncResult ar)
        {
            return _basAdapter.EndAsyncRequest(ar);
        }

        public void Dispose()
        {
            if (_basAdapter != null)
            {
                _basAdapter.Dispose();
            }
        }    
    }
}
