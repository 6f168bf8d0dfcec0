using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Talrotro.Api.FavoriteFieldsProxyService
{
    /// <summary>
    /// A dictionary-based container of in-process asynchronous requestst that expire after a certain amount of time
    /// This class is used internally and should not be directly used by consumers if the proxy dll
    /// It is public so it can be shared among friends (the proxy DLL in this case). This class is thread-safe
    /// Both the timer callback and all the public methods lock on the cache object (_synchObj) before doing their business.
    /// This mechanism ensures that items are only added and removed after having grabbed the synch object
    /// This way only one thread or the other will be in the the critical section at any time.
    /// One other sticky issue is that the timer callback can take a long time to complete if there are lots
    /// of items in the cache to time out.
    /// This (the possibility of a long lock interval) is dealt with in the most obvious way - by shortening the critical section
    /// It is important to note that that the Expired delegates are collected in the callback while a lock is held
    /// then they are all invoked at the end of the callback once the lock has been released - to shorten interval during which the synch object is locked.
    /// This facility is intended to be used as a template for all talrotro XXXProxyDotNet dlls.
    /// </summary>
    public sealed class ExpiringCache<K,T>: IDisposable
    {
        /// <summary>
        /// Contains deletate called to notify container that item should be expired (removed from the cache)
        /// </summary>
        /// <param name="state"></param>
        public delegate void ExpiredHandler(T state);
        /// <summary>
        /// Contains enough info about items stored in HashTable so that they can be individually timed out and collectively
        /// enumerated for cancellation
        /// </summary>
        private class AsyncStateManagedItem<KMI,TMI>
        {
            /// <summary>
            /// The deadline is taken from the UTC clock when the item is added, so a daylight-saving
            /// switch does not move when items expire; a change to the system clock still does.
            /// </summary>
            public readonly DateTime Deadline;
            public readonly TMI CallerState;
            public readonly KMI UniqueId;
            public readonly ExpiredHandler Expired;
            /// <summary>
            /// Items marked for removal are hidden from GetItem and GetAllItems, and the timer
            /// purges them on its next pass.
            /// </summary>
            public bool RemoveItem;
            public bool IsTimeout;

            public AsyncStateManagedItem(KMI uniqueId, TMI callerState, int timeoutMilliseconds, ExpiredHandler expired)
            {
                CallerState = callerState;
                UniqueId = uniqueId;
                // A timeout of 0 or less gives a deadline that has already passed, so the next
                // timer pass expires the item.
                Deadline = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
                Expired = expired;
                RemoveItem = false;
                IsTimeout = false;
            }
        }
        /// <summary>
        /// Number of milliseconds to wait before next the timer callback - after initial time-out occurs
        /// 0 minimizes number of times timer callback needs to grab lock and is the best strictegy if cleanup of 
        /// a handful of missed EndAsync calls is OK.
        /// Be careful with the cookie here: if the containing object (the proxy class) has a finalizer (i.e.,it does not fully implement IDisposable)
        /// and the timer callback delegate references the containing object then the finalizer will *not* run
        /// This will cause all sorts of intermittent problems
        /// </summary>
        private const int _lazyCleanupInterval =  0;

        // Hash table so managed item can stored asynchronously
        private readonly Dictionary<K,AsyncStateManagedItem<K,T>> _requestsInProcess;
        // Syncroization object
        private readonly object _synchObj;
        // Object used to synchronize timer callback only
        private readonly object _timerSynchObj = new Object();
        // called when item expires
        private readonly ExpiredHandler _defaultExpiredHandler;

        // Delegate called to expire items from _requestsInProcess
        private readonly Timer _timer;
        // Boolean flag to indicate shutdown situation
        private bool _doShutdown;

        /// <summary>
        /// Default constructor
        /// Creates a container for all outstanding async requests
        /// </summary>
        public ExpiringCache()
        {
            _doShutdown = false;
            _synchObj = new Object();
            _requestsInProcess = new Dictionary<K,AsyncStateManagedItem<K,T>>();
            // The timer starts disabled because of the Infinite due time; the first AddItem arms
            // it.
            _timer = new Timer(this.TimerElapsed, this,Timeout.Infinite,_lazyCleanupInterval);
        }

        /// <summary>
        /// This constructor creates a container with a default delegate used for expiring items
        /// </summary>
        /// <param name="defaultExpiredHandler">Delegate to be called when an item expires</param>
        public ExpiringCache(ExpiredHandler defaultExpiredHandler)
        {
            _defaultExpiredHandler = defaultExpiredHandler;
            _doShutdown = false;
            _synchObj = new Object();
            _requestsInProcess = new Dictionary<K,AsyncStateManagedItem<K,T>>();
            _timer = new Timer(this.TimerElapsed, this,Timeout.Infinite,_lazyCleanupInterval);
        }
        public void AddItem(K uniqueId, T state, int timeoutMilliseconds) 
        {
            AddItem(uniqueId,state,timeoutMilliseconds,_defaultExpiredHandler);
        }

        public void AddItem(K uniqueId, T state, int timeoutMilliseconds, ExpiredHandler Expired)
        {
            // grab default expired handler if handler supplied
            if (Expired == null) 
            {
                Expired = _defaultExpiredHandler;
            }
            if (state == null)
            {
                throw new ArgumentNullException("state", "null passed to AddItem");
            }
            if (uniqueId == null)
            {
                throw new ArgumentNullException("uniqueId", "null passed to AddItem");
            }
            if (Expired == null)
            {
                throw new ArgumentNullException("Expired", "null passed to AddItem");
            }

            lock (_synchObj)
            {
                // #2 Scenario
                // if (_doShutdown) then the cache has been closed - the container's timer delegate has been
                // fully disposed so cannot be invoked - let us be very careful indeed - Item will not be added after container is disposed
                // Err on the side of caution - return and do not add if shutdown has occured
                if (_doShutdown) 
                {
                    return;
                }
                // Add managed item to dictionary
                _requestsInProcess.Add(uniqueId, new AsyncStateManagedItem<K,T>(uniqueId,state, timeoutMilliseconds, Expired));
                // Inform timer callback that dictionary has been updated
                // #2 Scenario
                // Dispose disposes the timer while it holds this lock, so re-arming the timer
                // inside the lock keeps Dispose from running between the add and the Change.
                // We must also set _doShutdown = true when shutting down the container to avoid a flush scenario
                _timer.Change(_lazyCleanupInterval,_lazyCleanupInterval);
            }
        }
        
        /// <summary>
        /// Get and remove an item from the cache given its unique id
        /// </summary>
        /// <param name="uniqueId">a string which was used to add the item</param>
        /// <param name="fRemove">make true to remove the item from the cache as well as get it</param>
        /// <returns>the item or null if uniqueId is not found</returns>
        public T GetItem(K uniqueId, Boolean fRemove)
        {
            T  ret = default(T);
            if (uniqueId == null)
            {
                throw new ArgumentNullException("uniqueId", "Argument to RemoveItem must be non-null");
            }

            lock (_synchObj)
            {
                // no need to remove expired async requests
                // this is the only place a request can migrate from Async -> Sync
                // Granted: the request may have timed out - but no harm in getting the value
                // the caller will then call EndAsync and go into a wait
                // But PR -6205 demands that we remove it prevent GetAll from retrieving item later.
                if (!_doShutdown)
                {
                    AsyncStateManagedItem<K,T> p = null;

                    if (_requestsInProcess.TryGetValue(uniqueId, out p))
                    {
                        if (p != null && !p.RemoveItem)
                        {
                            ret = p.CallerState;
                            if (fRemove) 
                            {
                                // Removing the item here means the timer never expires it, so its
                                // Expired handler is never invoked.
                                _requestsInProcess.Remove(uniqueId);
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns a list of all the unexpired queries in the list.
        /// </summary>
        /// <param name="fRemove">make true to remove the item from the cache as well as get it</param>
        /// <returns>array of T or null if none exist</returns>
        public T[] GetAllItems(Boolean fRemove)
        {
            T[] ret = null;

            // ensure that there are no *unexpired* async responses in the queue
            lock (_synchObj)
            {
                if (!_doShutdown && _requestsInProcess.Count > 0)
                {
                    // no expired async requests
                    ArrayList unexpired = new ArrayList();
                    // Matches are gathered into a separate list before any removal, because
                    // removing entries while enumerating the dictionary would throw.
                    foreach (AsyncStateManagedItem<K,T> p in _requestsInProcess.Values)
                    {
                        if (!p.RemoveItem)
                        {
                            unexpired.Add(p);
                        }
                    }
                    if (unexpired.Count > 0)
                    {
                        ret = new T[unexpired.Count];
                        int i = 0;
                        foreach (AsyncStateManagedItem<K,T> p in unexpired)
                        {
                            ret[i++] = p.CallerState;
                            if (fRemove)
                            {
                                _requestsInProcess.Remove(p.UniqueId);
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Get and remove an item from the cache given its unique id
        /// </summary>
        /// <param name="uniqueId">a string which was originatlly used to add the item</param>
        /// <returns>false if uniqueId is not found in the cache</returns>
        public bool Remove(K uniqueId)
        {
            // For a value-type T, default(T) boxed is never null, so the key is looked up first.
            lock (_synchObj)
            {
                return _requestsInProcess.ContainsKey(uniqueId) && GetItem(uniqueId, true) != null;
            }
        }

        #region IDisposable Implementation

        /// <summary>
        /// Clean up all references - this method is very well behaved regardless of state of
        /// cache or effort expended to make it so
        /// </summary>
        public void Dispose()
        {
            // gouge eyes out if this method is being executed
            // in one thread and called again in another.
            // atomically swap objects
            bool sd = _doShutdown;
            _doShutdown = true;

            // once we get here we are on our own.
            // dispose or loose our head
            if (!sd)
            {
                bool isSynchObjLocked = false;
                bool isTimerSynchObjLocked = false;
                try
                {
                    // take care to avoid deadlock - all classes locking ...
                    // on _synchObj should be on "instance" basis.
                    isSynchObjLocked = Monitor.TryEnter(_synchObj, 1000);
                    if (isSynchObjLocked)
                    {
                        isTimerSynchObjLocked = Monitor.TryEnter(_timerSynchObj, 1000);
                        if (isTimerSynchObjLocked)
                        {
                            _timer.Dispose();
                            _requestsInProcess.Clear();
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (isTimerSynchObjLocked) 
                    { 
                        Monitor.Exit(_timerSynchObj); 
                    }
                    if (isSynchObjLocked) 
                    { 
                        Monitor.Exit(_synchObj); 
                    }
                }
            }
        }

        #endregion


        #region Timer Callback
        /// <summary>
        /// Method called on timer callback.
        /// The first line of all IXXXQueryService methods is (lock (_synchObj)). 
        /// The timer callback also locks the synch object - to ensure atomcic edits
        /// The only thing during which the lock is held is the enumeration of the hashtable.
        /// This means that all other public methods wait until the timer callback completes before running.
        /// This is not a big deal, but to make this method *as fast as possible*, this method goes to great
        /// lengths (a separate delegate pair, thread_safe state, semaphone usage) to ensure that it
        /// enters the lock a small amount and does its business very quickly
        /// </summary>
        /// <param name="dtStart"></param>
        private int ProcessAllWaiters(DateTime dtStart)
        {
            ArrayList timedOut = null;
            int nextCallbackMilliseconds = -1;
            DateTime nextDeadline = DateTime.MaxValue;

            lock (_synchObj)
            {
                if (_requestsInProcess.Count > 0)
                {
                    timedOut = new ArrayList();

                    // collect all timed out requests
                    foreach (AsyncStateManagedItem<K,T> managedItem in _requestsInProcess.Values)
                    {
                        if (managedItem.RemoveItem)
                        {
                            timedOut.Add(managedItem);
                        }
                        else if (managedItem.Deadline.Ticks <= dtStart.Ticks)
                        {
                            timedOut.Add(managedItem);
                        }
                        else if (managedItem.Deadline.Ticks < nextDeadline.Ticks)
                        {
                            nextDeadline = managedItem.Deadline;
                        }
                    }

                    // remove all timed out instances    
                    foreach (AsyncStateManagedItem<K,T> managedItem in timedOut)
                    {
                        _requestsInProcess.Remove(managedItem.UniqueId);
                    }

                    // Recalibrate timer if there is still some requests left
                    if (_requestsInProcess.Count > 0)
                    {
                        // Only the millisecond parts (0-999) of the two times are compared. For a
                        // deadline at 10:00:05.200 and a pass at 10:00:01.700, 200 is not greater
                        // than 700, so the delay stays -1 and the floor below sets it to 100 ms.
                        if (nextDeadline.Millisecond > dtStart.Millisecond)
                        {
                            nextCallbackMilliseconds = nextDeadline.Millisecond - dtStart.Millisecond;
                        }
                        // better safe than sorry
                        if (nextCallbackMilliseconds < 100)
                        {
                            nextCallbackMilliseconds = 100;
                        }
                    }
                }
            }
            // always safe to call Expired delegate outside lock
            if (timedOut != null && timedOut.Count > 0)
            {
                foreach (AsyncStateManagedItem<K,T> managedItem in timedOut)
                {
                    if (managedItem.Expired != null)
                    {
                        try
                        {
                            managedItem.Expired(managedItem.CallerState);
                        }
                        catch (Exception)
                        {
                            // hmm - haze the impact of some boneheaded request
                        }
                    }
                }
            }
            // A return of -1 means the dictionary is empty, which disables the timer until the
            // next AddItem.
            return nextCallbackMilliseconds;
        }

        private void TimerElapsed(object state)
        {
            bool isTimerSynchObjLocked = false;
            int nextCallbackMilliseconds = -1;
            try
            {
                // If another callback holds the timer lock after 100 ms, this pass is skipped and
                // retried 100 ms later.
                isTimerSynchObjLocked = Monitor.TryEnter(_timerSynchObj, 100);
                if (isTimerSynchObjLocked)
                {
                    try
                    {
                        if (!_doShutdown)
                        {
                            nextCallbackMilliseconds = ProcessAllWaiters(DateTime.UtcNow);
                        }
                    }
                    catch (Exception)
                    {
                        // bit me
                    }
                }
            }
            finally
            {
                // The lock is released before the timer is re-armed, and no re-arm happens after
                // shutdown. Dispose may still dispose the timer after the shutdown check.
                if (isTimerSynchObjLocked) Monitor.Exit(_timerSynchObj);
                try
                {
                    if (!_doShutdown)
                    {
                        if (isTimerSynchObjLocked)
                        {
                            _timer.Change(nextCallbackMilliseconds, _lazyCleanupInterval);
                        }
                        else  // callback collision
                        {
                            _timer.Change(100, _lazyCleanupInterval);
                        }
                    }
                }
                catch (ObjectDisposedException)
                {
                    // disposed between the shutdown check and the re-arm
                }
            }
        }
        #endregion
    }
}
