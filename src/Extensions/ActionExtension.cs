/*
 * Extension helpers that call a generic Action or an Actions.Action only when it is not null;
 * otherwise the call does nothing.
 */
using System;
using QUADATO.Harness.Common.Actions;
using System.Diagnostics;

namespace QUADATO.Harness.Common.Extensions
{
    public static class ActionExtension
    {
        /// <summary>
        /// will invoke the action if not null
        /// </summary>
        [DebuggerStepThrough]
        public static void SmartInvoke<T>(this Action<T> action, T param)
        {
            if (action != null)
                action.Invoke(param);
        }

        [DebuggerStepThrough]
        public static void Invoke(this Actions.Action action, object sender, EventArgs args = null)
        {
            if (action != null)
            {
                // OnExec never receives null args, because a missing or null args is replaced with
                // EventArgs.Empty.
                action.OnExec(sender, args ?? EventArgs.Empty);
            }
        }
    }
}
