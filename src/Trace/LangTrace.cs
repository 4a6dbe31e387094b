/*
 * A MultiThreadTrace singleton whose entries carry a language namespace, a key, default text,
 * optional format arguments and an optional exception, instead of a finished string. Each
 * TraceEvent overload packs its arguments into a TraceInfo and converts eventType to
 * System.Diagnostics.TraceEventType by numeric value. TraceActivity brackets an action with Start
 * and Stop events. No text is produced until a listener calls TraceInfo.ToString. That call looks
 * the text up through Singleton<LRS>.Instance and formats it with args when args are present.
 */
using System;
using QUADATO.Harness.Common.LrsSystem;

namespace QUADATO.Harness.Common.Trace
{
    public class LangTrace : MultiThreadTrace<LangTrace, LangTrace.TraceInfo>
    {
        /// <summary>
        /// Protected, so outside code cannot create it with new.
        /// </summary>
        protected LangTrace() { }

        public void TraceEvent(TraceEventType eventType, string langNS, string key, string defaultMessage)
        {
            // The cast keeps the numeric value, so it relies on both enums using the same numbers.
            this.TraceEvent( (System.Diagnostics.TraceEventType)eventType,
                new TraceInfo
                {
                    langNS = langNS,
                    key = key,
                    defaultMessageOrFormat = defaultMessage
                } );
        }

        public void TraceEvent(TraceEventType eventType, string langNS, string key, string defaultFormat, params object[] args)
        {
            this.TraceEvent( (System.Diagnostics.TraceEventType)eventType,
                new TraceInfo
                {
                    langNS = langNS,
                    key = key,
                    defaultMessageOrFormat = defaultFormat,
                    args = args
                } );
        }

        public void TraceEvent(TraceEventType eventType, Exception detail, string langNS, string key, string defaultMessage)
        {
            this.TraceEvent( (System.Diagnostics.TraceEventType)eventType,
                new TraceInfo
                {
                    langNS = langNS,
                    key = key,
                    defaultMessageOrFormat = defaultMessage,
                    detail = detail
                } );
        }

        public void TraceEvent(TraceEventType eventType, Exception detail, string langNS, string key, string defaultFormat, params object[] args)
        {
            this.TraceEvent( (System.Diagnostics.TraceEventType)eventType,
                new TraceInfo
                {
                    langNS = langNS,
                    key = key,
                    defaultMessageOrFormat = defaultFormat,
                    args = args,
                    detail = detail
                } );
        }

        public void TraceActivity(Action activity, string langNS, string key, string defaultMessage)
        {
            this.TraceActivity( activity, new TraceInfo
            {
                langNS = langNS,
                key = key,
                defaultMessageOrFormat = defaultMessage
            } );
        }

        public struct TraceInfo
        {
            /// <summary>
            /// These are public fields of a struct, so each TraceInfo is copied by value into the
            /// listeners' info arrays.
            /// </summary>
            public string langNS, key, defaultMessageOrFormat;
            public object[] args;
            public Exception detail;
            /// <summary>
            /// detail is not part of the produced text; a listener must read it from the field.
            /// </summary>
            public override string ToString()
            {
                // The lookup runs on every ToString call, so the text reflects the LRS state at
                // write time, not at trace time. When args is set, the text is used as a format
                // string, and placeholders that do not match args make String.Format throw
                // FormatException.
                var lang = Singleton<LRS>.Instance[langNS, key, defaultMessageOrFormat];
                if ( args != null )
                    return String.Format( lang, args );
                return lang;
            }
        }
    }
}
