/*
 * Checks AsyncAdapterResult's completion rules on their own, without a connector. The first valid
 * RequestComplete wins and later calls return false. An asynchronous completion runs the callback
 * before it sets the wait handle. A synchronous completion skips the callback.
 */
using System;
using System.Threading;
using Talrotro.Api.FavoriteFieldsProxyService.Async;
using Xunit;

namespace Talrotro.Api.FavoriteFieldsProxyService.Tests
{
    public class AsyncAdapterResultTests
    {
        [Fact]
        public void AsynchronousCompletionRunsTheCallbackOnceBeforeSignaling()
        {
            int callbacks = 0;
            // Starts true, so the later assertion can only pass if the callback ran and saw the
            // handle unset.
            bool signaledInCallback = true;
            WaitHandle handle = null;
            AsyncAdapterResult<Request, Response> result = new AsyncAdapterResult<Request, Response>(new Request(), delegate(IAsyncResult ar)
            {
                callbacks++;
                // WaitOne(0) polls without blocking. Here false means the handle is not yet set
                // while the callback runs.
                signaledInCallback = handle.WaitOne(0);
            }, "state", null);
            handle = result.AsyncWaitHandle;
            Response response = new Response();

            Assert.True(result.RequestComplete(false, response, null));
            // A later completion, here with an error, is refused and leaves the first response and
            // the null error in place.
            Assert.False(result.RequestComplete(false, new Exception("late")));

            Assert.Equal(1, callbacks);
            Assert.False(signaledInCallback);
            Assert.True(handle.WaitOne(0));
            Assert.Same(response, result.Response);
            Assert.Null(result.Error);
        }

        [Fact]
        public void SynchronousCompletionSkipsTheCallbackAndCarriesTheError()
        {
            bool called = false;
            AsyncAdapterResult<Request, Response> result = new AsyncAdapterResult<Request, Response>(new Request(), delegate(IAsyncResult ar) { called = true; }, null, null);
            Exception error = new Exception("failed");

            // Completing with neither a response nor an error throws ArgumentException and does
            // not count as completion, since the next call still succeeds.
            Assert.Throws<ArgumentException>(() => result.RequestComplete(false, null, null));
            // A synchronous completion does not run the callback, but it still sets the handle.
            Assert.True(result.RequestComplete(true, error));

            Assert.False(called);
            Assert.True(result.CompletedSynchronously);
            Assert.True(result.AsyncWaitHandle.WaitOne(0));
            Assert.Same(error, result.Error);
            Assert.True(result.IsError);
        }
    }
}
