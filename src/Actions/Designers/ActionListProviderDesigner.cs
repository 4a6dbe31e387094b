/*
 * Gives ActionListProvider components a design-time smart-tag panel. The designer builds a fresh
 * action list on each ActionLists read, and that list holds one item that runs AddNewAction.
 * AddNewAction creates an Action, appends it to the provider's Actions, and adds it to the site's
 * container.
 */
using System;
using System.ComponentModel.Design;

namespace QUADATO.Harness.Common.Actions.Designers
{
    public class ActionDesignerActionList : DesignerActionList
    {
        public ActionDesignerActionList(System.ComponentModel.IComponent component)
            : base(component)
        {
            // AutoShow opens the smart-tag panel by itself as soon as the panel is created.
            AutoShow = true;
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            // The member name string must match AddNewAction exactly, because the item finds its
            // method by name; the final true also lists it as a designer verb.
            return new DesignerActionItemCollection {
                new DesignerActionMethodItem(this, "AddNewAction", "Add a new action", true)
            };
        }

        private ActionListProviderDesigner Designer
        {
            get { return (ActionListProviderDesigner)((IDesignerHost)Component.Site.Container).GetDesigner(Component); }
        }

        public void AddNewAction()
        {
            var action = new Action();
            ((ActionListProvider)Component).Actions.Add(action);
            // Adding the new Action to the container sites it on the design surface, as the
            // provider's own component.
            Component.Site.Container.Add(action);
        }
    }

    public class ActionListProviderDesigner : ComponentDesigner
    {
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                var list = new DesignerActionListCollection
                {
                    new ActionDesignerActionList(this.Component)
                };

                return list;

            }
        }
    }
}
