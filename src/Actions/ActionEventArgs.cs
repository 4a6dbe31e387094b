/*
 * Event arguments carrying a SetFocus flag, true unless a caller passes false.
 */
using System;

namespace QUADATO.Harness.Common.Actions
{
	public class ActionEventArgs : EventArgs
	{
		public ActionEventArgs():
			this(true)
		{
			
		}
		public ActionEventArgs(bool focus)
		{
			this.SetFocus = focus;
		}

		public bool SetFocus { get; set; }
	}
}
