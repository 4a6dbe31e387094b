/*
 * Designer serializer for ActionListProvider that clears Parent before the standard component
 * serialization, then appends a statement assigning the designed class to the provider's Parent,
 * so the generated code reattaches the provider to its form or control.
 */
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;

namespace QUADATO.Harness.Common.Actions.Serializers
{
	//****************************************
	// 
	//  Serializer
	//  
	//###############
	public class ActionListProviderSerializer : BaseActionSerializer<ActionListProvider>
	{
		protected override void SetPreserializeAction( IDesignerSerializationManager manager, ActionListProvider value )
		{
			value.Parent = null;
			IDesignerHost idh = (IDesignerHost)manager.GetService(typeof(IDesignerHost));
			ComponentCollection components = idh.Container.Components;
		}
		protected override void AddCodeObjects( IDesignerSerializationManager manager, ActionListProvider value, CodeStatementCollection statements )
		{
			statements.Add(AddParent(manager, value));
		}

		private CodeStatement AddParent(IDesignerSerializationManager manager, object value)
		{
			// Produces a statement of the form provider.Parent = this, with the provider reference
			// taken from SerializeToExpression.
			CodeAssignStatement res = new CodeAssignStatement(new CodeFieldReferenceExpression(SerializeToExpression(manager, value), "Parent"), new CodeThisReferenceExpression());
			return(res);
		}
	}
}
