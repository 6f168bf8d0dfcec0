using System;
using System.Threading;
using Talrotro.Api.FavoriteFieldsProxyService.Utils;

namespace Talrotro.Api.FavoriteFieldsProxyService.Async
{
    /// <summary>
    /// Object which can be marshaled across AppDomains to facilitate Asynch Service Call;
    /// Generic type decls allow for auto asyncronous query result type
    /// </summary>
    /// <typeparam name="TREQ"> Query Type </typeparam>
    /// <typeparam name="TRSP"> Response Type </typeparam>
    public sealed class AsyncAdapterResult<TREQ, TRSP> : IAsyncResult, IDisposable where TREQ : class where TRSP : class
    {
        #region Fields

        private int _isDisposed;
        private readonly UniqueId _requestId;
        private readonly AsyncCallback _asyncCallback;
        private readonly object _callerState;
        private readonly DateTime _dtStart;
        private readonly object _syncObj;
        private ManualResetEvent _waitHandle;
        private bool _completedSynchronously;
        private bool _isError;
        private bool _isCompleted;
        private Exception _ex;
        private readonly TREQ _request;
        private TRSP _response;

        #endregion

        #region Constructor

        public AsyncAdapterResult(TREQ clientRequest, AsyncCallback asyncCallback, object callerState, UniqueId uniqueRequestId)
        {
            _dtStart = DateTime.Now;

            _request = clientRequest;

            if (uniqueRequestId != null)
            {
                _requestId = uniqueRequestId;
            }
            else
            {
                // A missing id is replaced with a fresh GUID, so RequestId is never null and
                // Equals and GetHashCode are always safe to call.
                _requestId = new UniqueId();
            }

            _asyncCallback = asyncCallback;
            _callerState = callerState;
            _completedSynchronously = false;
            _isCompleted = false;
            _isDisposed = 0;
            _isError = false;
            _waitHandle = null;
            _syncObj = new Object();
        }

        #endregion

        #region Overrides
        public sealed override bool Equals(Object obj)
        {
            AsyncAdapterResult<TREQ, TRSP> a = obj as AsyncAdapterResult<TREQ, TRSP>;
            if (a == null)
            {
                return false;
            }
            // This uses UniqueId's == operator, which compares the underlying GUIDs rather than
            // references.
            return a.RequestId == this.RequestId;
        }

        public sealed override int GetHashCode()
        {
            return RequestId.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0}{1}{2}{3}",
                                    "<RequestID>" + (RequestId != null ? RequestId.ToString(): "Unknown") + "</RequestID>" + Environment.NewLine,
                                    "<TimeStarted>" + _dtStart.ToString() + "</TimeStarted>" + Environment.NewLine,
                                    "<RequestType>" + typeof(TREQ).FullName + "</RequestType>" + Environment.NewLine,
                                    "<ReplyType>" + typeof(TRSP).FullName + "</ReplyType>" + Environment.NewLine);
        }
        #endregion

        #region Properties

        /// <summary>
        /// QueryResult container property - container valid after IsCompleted returns true
        /// </summary>
        public TREQ Request {
            get { return _request; }
        }

        public TRSP Response
        {
            get { return _response; }
        }
        public UniqueId RequestId { get { return _requestId; } }

        public Exception Error
        {
            get { return _ex; }
        }
        /// <summary>
        /// Elapsed time from processing before RequestProcessingCompleted was called
        /// </summary>
        public TimeSpan ElapsedTime
        {
            get { return DateTime.Now.Subtract(_dtStart); }
        }
        /// <summary>
        /// True if IsCompleted and RequestProcessed returned a non-null exception value
        /// </summary>
        public bool IsError
        {
            get { return _isError; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Private shared impl for RequestComplete
        /// </summary>
        /// <param name="completedSynchronously"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        private bool RequestComplete(bool completedSynchronously, TRSP response)
        {
            return RequestComplete(completedSynchronously, response, null);
        }

        /// <summary>
        /// Adjust object semantics and invoke user callbacks - implementation wannabes are those 
        /// with the courage to call this method and deal with the ische that they may get called twice if they are wannabes ...
        /// Returns true if function executed succesfully - returns false if it is already complete which
        /// implies that someone has called this method before you - and you have just failed to live up to
        /// architecture astronaut design intent
        /// </summary>
        /// <param name="completedSynchronously"></param>
        /// <param name="ex"></param>
        /// <returns></returns>
        public bool RequestComplete(bool completedSynchronously, Exception ex)
        {
            return RequestComplete(completedSynchronously, null, ex);
        }

        public bool RequestComplete(bool completedSynchronously, TRSP response, Exception ex)
        {
            // At least one of response and ex must be non-null, because a completion with neither
            // would be indistinguishable from "not finished".
            if (response == null && ex == null)
            {
                throw new ArgumentException("Invalid (null) arguments passed to RequestComplete");
            }
            lock (_syncObj)
            {
                // Only the first call wins; later calls return false and change nothing, so the
                // callback and the event fire at most once.
                if (_isCompleted)
                {
                    return false;
                }
                _response = response;
                _ex = ex;
                _isError = (ex != null);
                _isCompleted = true;
                _completedSynchronously = completedSynchronously;
                // A synchronous completion creates the event already, so a waiter that arrives
                // later finds a handle and does not block.
                if (_completedSynchronously && _waitHandle == null)
                {
                    _waitHandle = new ManualResetEvent(false);
                }
            }
            // The callback is skipped for synchronous completion, because the caller is expected
            // to check CompletedSynchronously itself.
            if (!_completedSynchronously && _asyncCallback != null)
            {
                try
                {
                    _asyncCallback(this);
                }
                catch (Exception)
                {
                    // someone bit me - could have come from AREA - can morph this into
                    // AREA hell if we propogate exceptions written by others
                }
            }
            // The event is set after the callback has returned, so a waiter wakes only once the
            // callback has finished.
            if (_waitHandle != null)
            {
                try
                {
                    _waitHandle.Set();
                }
                catch (Exception)
                {
                    // the chance of an error here is zero (kernel object) - every good citizen writes code in this
                    // style in order to avoid the assaults of bozo users and noisy hackers
                }
            }
            return true;
        }
        #endregion

        #region IAsyncResult Members
        /// <summary>
        /// Implementation of IAsyncResult method
        /// </summary>
        public object AsyncState
        {
            get { return _callerState; }
        }
        /// <summary>
        /// Implementation of IAsyncResult method
        /// </summary>
        public bool CompletedSynchronously
        {
            get { return _completedSynchronously; }
        }
        /// <summary>
        /// Implementation of IAsyncResult method
        /// </summary>
        public WaitHandle AsyncWaitHandle
        {
            get
            {
                lock (_syncObj)
                {
                    if (_waitHandle == null)
                    {
                        // A handle created after completion starts signaled, so a late waiter
                        // never blocks.
                        _waitHandle = new ManualResetEvent(_isCompleted);
                    }
                }
                return _waitHandle;
            }
        }

        /// <summary>
        /// Implementation of IAsyncResult property
        /// </summary>
        public bool IsCompleted
        {
            get { return _isCompleted; }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// cleanup on way out
        /// </summary>
        public void Dispose()
        {
            // The CompareExchange lets only the first Dispose call close the handle. Any later
            // wait on AsyncWaitHandle then uses a closed handle.
            if (Interlocked.CompareExchange(ref _isDisposed, 1, 0) != 0)
            {
                return;
            }
            lock (_syncObj)
            {
                if (_waitHandle != null)
                {
                    _waitHandle.Close();
                }
            }
        }
        #endregion
    }
}
