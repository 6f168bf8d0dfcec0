using System;
using Talrotro.Api.FavoriteFieldsProxyService.Utils;
using Talrotro.Api.FavoriteFieldsProxyService.Async;

namespace Talrotro.Api.FavoriteFieldsProxyService
{
    public interface IAsyncAdapterService
    {
        /// <summary>
        /// Start Service (service can be synchronous or asynchronous - but in-process - based on the #defines used
        /// You can use BeginStart on the main thread without blocking your app since impls of this i/f always support that
        /// </summary>
        /// <returns></returns>
        bool Start();
        /// <summary>
        /// Begin start the service --- the service may or may not run asynchronously in the same AppDomain but service
        /// will be initialized *after* returned from this method.
        /// Asynch should not block - returns immediately
        /// </summary>
        /// <returns>true if initiated service start</returns>
        bool BeginStart();
        /// <summary>
        /// Stop (*also* blocks until it stops)
        /// </summary>
        void Stop();
    }

    /// <summary>
    /// This interface is one side of an async in-proc adapter - this object (IAsyncRequestProcessor)
    /// will receive queries *and* notification of the unique id to cancel if you are waiting on it.
    /// It can expire requests when they time out
    /// It must also call completed after all asynchronous processing for a given request has completed
    /// </summary>
    /// <typeparam name="TREQ"></typeparam>
    /// <typeparam name="TRSP"></typeparam>
    public interface IAsyncAdapterRequestProcessor<TREQ, TRSP> where TREQ : class where TRSP : class
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="clientRequest"></param>
        /// <param name="asyncCallback"></param>
        /// <param name="callerState"></param>
        /// <param name="uniqueRequestId"></param>
        /// <returns></returns>
        AsyncAdapterResult<TREQ, TRSP> BeginAsyncRequest(TREQ clientRequest, AsyncCallback asyncCallback, object callerState, UniqueId uniqueRequestId);

        /// <summary>
        /// 
        /// </summary>
        /// <param name="uniqueRequestId"></param>
        void CancelAsyncRequest(UniqueId uniqueRequestId);
    }
}
