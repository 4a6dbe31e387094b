using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Common.Trace
{
    public abstract partial class TraceListener< TTraceInfo >
    {
        /// <summary>
        /// Takes apart data laid out as MultiThreadTrace hands it to its listeners: the activity
        /// info (null outside an activity) first, then the entries, each alone or as a sequence. A
        /// ref is left as it is when the data holds nothing of its kind.
        /// </summary>
        internal static void ParseTraceData( object[] data, ref TTraceInfo? activityInfo, ref IEnumerable< TTraceInfo > infos )
        {
            if ( data == null || data.Length == 0 )
                return;

            if ( data[ 0 ] is TTraceInfo activity )
                activityInfo = activity;

            var entries = data.Skip( 1 )
                .SelectMany( d => d is TTraceInfo info ? new[] { info } : d as IEnumerable< TTraceInfo > ?? Enumerable.Empty< TTraceInfo >() )
                .ToArray();
            if ( entries.Length > 0 )
                infos = entries;
        }
    }
}
