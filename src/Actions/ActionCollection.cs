/*
 * Holds the actions of one provider: adding an action through either collection type stamps it
 * with that collection's provider, which is what lets the action push its display changes.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace QUADATO.Harness.Common.Actions
{

	public class ActionAlreadyExistsException : ArgumentException
	{
		public ActionAlreadyExistsException()
		{
			
		}
	}
	public class ActionCollection : System.Collections.CollectionBase
	{
		private ActionListProvider FProvider;

		internal ActionListProvider Provider
		{
			get { return FProvider; }
			set { FProvider = value; }
		}

		/// <summary>
		/// The provider is stamped after insertion and max counts each Add; Remove neither lowers
		/// max nor clears the action's provider.
		/// </summary>
		public Action Add(Action act)
		{
			InnerList.Add(act);
			act._provider = this.FProvider;
			max++;
			return act;
		}
		internal int max;
		public void Remove(Action Act)
		{
			InnerList.Remove(Act);
		}

		public Action this[int i] { get { return (Action)InnerList[i]; } }
	}

	public class ActionList : List<Action>
	{
		internal ActionListProvider Provider { get; set; }

		/// <summary>
		/// Hides List.Add, so the provider is stamped only when called through an ActionList
		/// reference.
		/// </summary>
		public new Action Add(Action act)
		{
			base.Add(act);
			act._provider = this.Provider;
			return act;
		}
	}
}
