/*
 * Base for singleton trace sources that send structured TTraceInfo values, rather than strings, to
 * typed listeners, and that can be used from several threads. Activities are tracked through
 * Trace.CorrelationManager.ActivityId. TraceActivity gives the running action a new id and maps
 * that id to its info, so events traced inside the action report that info as the current
 * activity. Registration is deferred: RegisterListener and UnregisterListener only queue a change.
 * The next GetActiveListeners applies unregistrations, then registrations, and returns an array
 * snapshot. TraceEvent therefore iterates a copy that later changes cannot disturb.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace QUADATO.Harness.Common.Trace
{
    public abstract class MultiThreadTrace<TInstance, TTraceInfo> : Singleton< TInstance >
        where TInstance : class
        where TTraceInfo : struct
    {
        /// <summary>
        /// Entries live only while their TraceActivity call runs. A concurrent dictionary is used
        /// because several threads may run activities at once.
        /// </summary>
        private readonly ConcurrentDictionary< Guid, TTraceInfo > _actInfoByGuid =
            new ConcurrentDictionary< Guid, TTraceInfo >();

        private List< TraceListener< TTraceInfo > > listeners = new List< TraceListener< TTraceInfo > >();
        /// <summary>
        /// This lock guards the listener list and both queues.
        /// </summary>
        private ReaderWriterLockSlim listenerLocker = new ReaderWriterLockSlim();
        private Queue< TraceListener< TTraceInfo > > listenersToRegister = new Queue< TraceListener< TTraceInfo > >();
        private Queue< TraceListener< TTraceInfo > > listenersToUnregister = new Queue< TraceListener< TTraceInfo > >();

        public MultiThreadTrace( string sourceName )
        {
            this.SourceName = sourceName;
        }

        /// <summary>
        /// The default source name is the current process name.
        /// </summary>
        protected MultiThreadTrace()
            : this( Process.GetCurrentProcess().ProcessName )
        {
        }

        public string SourceName { get; private set; }

        /// <summary>
        /// Null when the current ActivityId has no entry, for example outside any TraceActivity,
        /// where the id is Guid.Empty.
        /// </summary>
        protected TTraceInfo?  CurrentActivityInfo
        {
            get
            {
                return _actInfoByGuid
                    .TryGetValue( System.Diagnostics.Trace.CorrelationManager.ActivityId, out var 
                        x ) ? x : ( TTraceInfo? ) null;
            }
        }


        protected void TraceActivity(Action activity, TTraceInfo info)
        {
            // Start is traced before the id changes, so it reports the enclosing activity, not the
            // new one. Stop is likewise traced after the outer id is restored.
            TraceEvent( System.Diagnostics.TraceEventType.Start, info );

            // ActivityId belongs to the current logical call context, so each nested or concurrent
            // activity restores its own outer id.
            var oldActivityId = System.Diagnostics.Trace.CorrelationManager.ActivityId;
            var newActivityId = Guid.NewGuid();
            System.Diagnostics.Trace.CorrelationManager.ActivityId = newActivityId;
            _actInfoByGuid[ newActivityId ] = info;
            // The outer activity comes back, and Stop is traced, also when activity() throws.
            try
            {
                activity();
            }
            finally
            {
                System.Diagnostics.Trace.CorrelationManager.ActivityId = oldActivityId;
                _actInfoByGuid.TryRemove( newActivityId, out _ );

                TraceEvent( System.Diagnostics.TraceEventType.Stop, info );
            }
        }

        protected void TraceEvent( System.Diagnostics.TraceEventType eventType, params TTraceInfo[] infos )
        {
            foreach ( var listener in this.GetActiveListeners() )
            {
                // Each listener gets a fresh event cache and the same infos array.
                listener.TraceInfo( new System.Diagnostics.TraceEventCache(), this.SourceName, this.CurrentActivityInfo, eventType, infos );
            }
        }


        public TraceListener< TTraceInfo >[] GetActiveListeners()
        {
            // Only one thread at a time can hold the upgradeable lock. While holding it, that
            // thread can take the write lock in ProcessListenerQueues without first releasing it.
            listenerLocker.EnterUpgradeableReadLock();
            try
            {
                if ( listenersToRegister.Count > 0 || listenersToUnregister.Count > 0 )
                {
                    ProcessListenerQueues();
                }

                // ToArray gives a copy, so callers iterate without holding the lock.
                return listeners.ToArray();
            }
            finally
            {
                listenerLocker.ExitUpgradeableReadLock();
            }
        }

        private void ProcessListenerQueues()
        {
            listenerLocker.EnterWriteLock();
            try
            {
                // Unregistrations run before registrations. For example, a listener that is
                // registered and then unregistered before any event is first removed, which does
                // nothing, and then added, so it stays active. List.Remove drops only one
                // occurrence of a listener that was added twice.
                while ( listenersToUnregister.Count > 0 )
                {
                    listeners.Remove( listenersToUnregister.Dequeue() );
                }

                while ( listenersToRegister.Count > 0 )
                {
                    listeners.Add( listenersToRegister.Dequeue() );
                }
            }
            finally
            {
                listenerLocker.ExitWriteLock();
            }
        }

        public void RegisterListener( TraceListener< TTraceInfo > listener )
        {
            listenerLocker.EnterWriteLock();
            try
            {
                // The write lock waits for any GetActiveListeners call in progress, so a queue is
                // never changed while it is being drained.
                listenersToRegister.Enqueue( listener );
            }
            finally
            {
                listenerLocker.ExitWriteLock();
            }
        }

        public void UnregisterListener( TraceListener< TTraceInfo > listener )
        {
            listenerLocker.EnterWriteLock();
            try
            {
                listenersToUnregister.Enqueue( listener );
            }
            finally
            {
                listenerLocker.ExitWriteLock();
            }
        }


        /// <summary>
        /// Extends the framework event cache with an OriginDateTime that is fixed by whoever
        /// creates it.
        /// </summary>
        public class TraceEventCache : System.Diagnostics.TraceEventCache
        {
            public TraceEventCache( DateTime originDateTime )
            {
                this.OriginDateTime = originDateTime;
            }

            public DateTime OriginDateTime { get; private set; }
        }
    }
}
