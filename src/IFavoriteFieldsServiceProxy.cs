/*
 * Contract for the favorite-fields proxy: asynchronous Begin/End request pairs plus disposal.
 */
using System;

namespace Talrotro.Api.FavoriteFieldsProxyService
{
    public interface IFavoriteFieldsServiceProxy : IDisposable
    {
        IAsyncResult BeginRequest(Request request, AsyncCallback callerCb, object callerState);

        Response EndRequest(IAsyncResult ar);
    }
}
