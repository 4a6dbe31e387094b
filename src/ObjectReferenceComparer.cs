/*
 * Compares by reference identity and hashes by object identity, ignoring any Equals or GetHashCode
 * overrides of T.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace QUADATO.Harness.Common
{
	public class ObjectReferenceComparer<T> : Singleton<ObjectReferenceComparer<T>>, IEqualityComparer<T>
	{
		public bool Equals(T x, T y)
		{
			return ReferenceEquals(x, y);
		}

		public int GetHashCode(T obj)
		{
			return RuntimeHelpers.GetHashCode(obj);
		}
	}
}
