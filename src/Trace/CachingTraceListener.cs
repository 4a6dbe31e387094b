/*
 * Buffers trace output in memory. Write and WriteLine append to a queue while holding a lock on
 * the listener. Reading CurrentContent joins everything queued so far and empties the queue, so
 * each read returns only the text written since the previous read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace QUADATO.Harness.Common.Trace
{
    public class CachingTraceListener : TraceListener
    {
        private Queue< string > _msgs;

        public CachingTraceListener()
        {
            // 100 is only the initial capacity; the queue grows as needed.
            _msgs = new Queue< string >( 100 );
        }

        // Writes and reads lock the listener, as the trace classes do around a listener that is
        // not thread safe.
        public override void Write( string message )
        {
            lock ( this )
                _msgs.Enqueue( message );
        }

        public override void WriteLine( string message )
        {
            lock ( this )
                _msgs.Enqueue( message + Environment.NewLine );
        }

        public string CurrentContent
        {
            get { return PrepareText(); }
        }

        private string PrepareText()
        {
            var sb = new System.Text.StringBuilder();

            lock ( this )
            {
                foreach ( var o in _msgs )
                {
                    sb.Append( o );
                }

                // Clearing inside the same lock means no message can arrive between copying and
                // clearing and then be lost.
                _msgs.Clear();
            }
            return sb.ToString();
        }

        protected override void Dispose( bool disposing )
        {
            _msgs.Clear();
            _msgs = null;
            base.Dispose( disposing );
        }
    }
}
