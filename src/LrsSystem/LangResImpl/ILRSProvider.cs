using System.Collections.Generic;

namespace QUADATO.Harness.Common.LrsSystem.LangResImpl
{
	/// <summary>
	/// Language Res Provider data resource.
	/// </summary>
	public interface ILRSProvider
	{
		/// <summary>
		/// Lists the available resource namespaces, then loads the items of one namespace for one
		/// language.
		/// </summary>
		IEnumerable<string> GetNamespaces();
		IEnumerable<LRSItem> LoadNamespace(string ns, Language lng);
	}
}
