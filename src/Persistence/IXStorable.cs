using System.Xml.Linq;

namespace QUADATO.Harness.Common.Persistence
{
	/// <summary>
	/// Interface IXStorable.
	/// </summary>
	public interface IXStorable
	{
		/// <summary>
		/// Creates an XML element, containing data to be restored by the call to <see cref="XRestore" />
		/// </summary>
		/// <returns>The properties of serialized object. The top level element includes the name of the class. </returns>
		XElement XStore();

		/// <summary>
		/// Restores the data from the specified XML element.
		/// </summary>
		///  <param name="sourceElement"> Element, which contains the properties of the serialized object.</param>
		/// <remarks>It is assumed that the top-level element contains the name (xml:)  of the class. </remarks> 
		void XRestore(XElement sourceElement);
	}
}
