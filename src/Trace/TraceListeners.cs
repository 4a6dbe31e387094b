/*
 * Typed base listener. A framework TraceData call is decoded by ParseTraceData and routed to
 * TraceInfo. TraceData is sealed, so subclasses change output by overriding TraceInfo.
 * MultiThreadTrace calls TraceInfo directly. The default TraceInfo writes one line for each info.
 */
using System.Collections.Generic;

namespace QUADATO.Harness.Common.Trace
{
    public abstract partial class TraceListener< TTraceInfo > : System.Diagnostics.TraceListener
        where TTraceInfo : struct
    {
        public sealed override void TraceData(
            System.Diagnostics.TraceEventCache eventCache,
            string source, System.Diagnostics.TraceEventType eventType, int id, params object[] data )
        {
            var activityInfo = default( TTraceInfo? );
            // Unlike in TraceFilter, infos starts as null here, and TraceInfo returns without
            // output if it stays null.
            IEnumerable< TTraceInfo > infos = null;

            ParseTraceData( data, ref activityInfo, ref infos );

            this.TraceInfo( eventCache, source, activityInfo, eventType, infos );
        }

        public virtual void TraceInfo(
            System.Diagnostics.TraceEventCache eventCache,
            string source, TTraceInfo? activityInfo, System.Diagnostics.TraceEventType eventType,
            IEnumerable<TTraceInfo> infos )
        {
            if (infos == null)
                return;

            foreach ( var traceInfo in infos )
            {
                // Each line holds the cache time, the activity, the event type and the info text.
                // A null activityInfo prints as an empty string, leaving two spaces between the
                // time and the event type.
                WriteLine( eventCache.DateTime.ToString() + " " + activityInfo.ToString() + " " + eventType.ToString() + " " + traceInfo.ToString() );
            }
        }
    }
}
