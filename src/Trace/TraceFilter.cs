/*
 * Lets a filter decide on the typed activity info and entries instead of the framework's raw
 * arguments. The framework override decodes the data array through TraceListener.ParseTraceData
 * and forwards the result to the abstract typed ShouldTrace.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace QUADATO.Harness.Common.Trace
{
    public abstract class TraceFilter< TTraceInfo > : System.Diagnostics.TraceFilter
        where TTraceInfo : struct
    {
        public abstract bool ShouldTrace( System.Diagnostics.TraceEventCache cache, string source,
            System.Diagnostics.TraceEventType eventType, TTraceInfo? activityInfo, IEnumerable< TTraceInfo > infos );

        public override bool ShouldTrace( System.Diagnostics.TraceEventCache cache,
            string source,
            System.Diagnostics.TraceEventType eventType, int id, string formatOrMessage, object[] args, object data1,
            object[] data )
        {
            var activityInfo = default( TTraceInfo? );
            // If ParseTraceData leaves these untouched, the typed overload receives no activity
            // and an empty sequence, never null.
            IEnumerable< TTraceInfo > infos = new TTraceInfo[0];

            TraceListener< TTraceInfo >.ParseTraceData( data, ref activityInfo, ref infos );

            return ShouldTrace( cache, source, eventType, activityInfo, infos );
        }
    }
}
