/*
 * Plain-string counterpart of LangTrace. The overloads wrap a message, or a format string with
 * arguments, into a TraceInfo, convert the event type by numeric value, and pass the result to
 * MultiThreadTrace. The text is built only when a listener calls ToString.
 */
using System;

namespace QUADATO.Harness.Common.Trace
{
    public class Trace : MultiThreadTrace<Trace, Trace.TraceInfo>
    {
        /// <summary>
        /// Protected, so outside code cannot create it with new.
        /// </summary>
        protected Trace() { }
        public void TraceEvent(TraceEventType eventType, string message)
        {
            this.TraceEvent( (System.Diagnostics.TraceEventType)eventType, new TraceInfo{messageOrFormat = message} );
        }

        public void TraceEvent(TraceEventType eventType, string format, params object[] args)
        {
            this.TraceEvent((System.Diagnostics.TraceEventType)eventType, new TraceInfo {messageOrFormat = format,args = args} );
        }


        public void TraceActivity(Action activity, string message)
        {
            this.TraceActivity( activity, new TraceInfo {messageOrFormat = message} );
        }

        public struct TraceInfo
        {
            public string messageOrFormat;
            public object[] args;
            public override string ToString()
            {
                // Any non-null args array, even an empty one, makes messageOrFormat a format
                // string, so literal braces must then be doubled or String.Format throws
                // FormatException.
                if ( args != null )
                    return String.Format(messageOrFormat, args);
                return messageOrFormat;
            }
        }
    }
}
