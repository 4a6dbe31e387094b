/*
 * Base CodeDOM serializer that wraps the standard serializer for its component type. Serialize
 * rejects values that are not T, runs the SetPreserializeAction hook, serializes the value with
 * the serializer registered for its base type, then lets AddCodeObjects append statements to that
 * result; Deserialize hands everything to the Component serializer. Subclasses override only the
 * two hooks.
 */
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;

namespace QUADATO.Harness.Common.Actions.Serializers
{
	//****************************************
	// 
	//  Serializer
	//  
	//###############
	public class BaseActionSerializer<T> : CodeDomSerializer
	{
		public override object Deserialize(IDesignerSerializationManager manager, object codeDomObject)
		{
			return ((CodeDomSerializer)manager.GetSerializer(typeof(Component), typeof(CodeDomSerializer))).Deserialize(manager, codeDomObject);
		}

		public override object Serialize(IDesignerSerializationManager manager, object value)
		{
			if(value is T)
			{
				SetPreserializeAction(manager, (T)value);
			}
			else
			{
				throw new System.ArgumentException("ActionListSerializer not applied to ActionListProvider.");
			}
			// The base result is cast to CodeStatementCollection so AddCodeObjects appends to the
			// same statements the base serializer produced.
			object baseResult = ((CodeDomSerializer)manager.GetSerializer(value.GetType().BaseType, typeof(CodeDomSerializer))).Serialize(manager, value);
			AddCodeObjects( manager, (T)value, (CodeStatementCollection)baseResult );
			return baseResult;
		}

		protected virtual void SetPreserializeAction(IDesignerSerializationManager manager, T value)
		{
		}

		protected virtual void AddCodeObjects( IDesignerSerializationManager manager, T value, CodeStatementCollection statements )
		{
		}
	}
}
