/*
 * Designer serializer for Action that copies the manager's name for the component into Name before
 * the standard serialization runs, so the serialized Name matches it.
 */
using System.CodeDom;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;

namespace QUADATO.Harness.Common.Actions.Serializers
{
	//****************************************
	// 
	//  Serializer
	//  
	//###############
	public class ActionSerializer : BaseActionSerializer<Action>
	{
		protected override void SetPreserializeAction(IDesignerSerializationManager manager, Action value)
		{
			value.Name = manager.GetName(value);
		}
	}
}
