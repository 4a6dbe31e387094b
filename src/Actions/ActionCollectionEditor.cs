/*
 * Collection editor for a provider's actions that, after the base editor stores the edited items,
 * points every item at the collection's provider so new or edited actions push their updates.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;


namespace QUADATO.Harness.Common.Actions
{
	internal class ActionCollectionEditor:System.ComponentModel.Design.CollectionEditor
	{
		public ActionCollectionEditor(Type type) : base(type)
		{
		}
		protected override object SetItems(object editValue, object[] value)
		{
			ActionCollection coll = (ActionCollection)editValue;
			object res = base.SetItems(editValue, value);
			foreach(Action act in value)
			{
				act._provider = coll.Provider;
			}
			return res;
		}
	}
}
