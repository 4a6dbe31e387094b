using System;

namespace QUADATO.Harness.Common.Persistence
{
	/// <summary>
	/// Determination of the attribute of serialized enumerations.
	/// </summary>
	[AttributeUsage ( AttributeTargets.Enum )]
	public class SerializedClass : Attribute
	{
		/// <summary>
		/// AttributeUsage allows this attribute only on enums. The name given here is the one
		/// stored for the enum, for example "e_unit" on UNIT.
		/// </summary>
		public SerializedClass ( string name )
		{
			Name = name;
		}

		public string Name { get; set; }
	}
}
