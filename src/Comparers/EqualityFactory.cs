/*
 * Turns a pair of delegates into an IEqualityComparer<T>, so code such as LINQ Distinct or a
 * Dictionary can use a custom equality without a dedicated comparer class.
 */
namespace QUADATO.Harness.Common.Comparers
{
  using System;
  using System.Collections.Generic;

  public class EqualityFactory
  {
    public static IEqualityComparer<T> Create<T>(Func<T, T, bool> compare, Func<T, int> getHashCodeFunc = null)
    {
      return new Impl<T>(compare, getHashCodeFunc);
    }

    private sealed class Impl<T> : IEqualityComparer<T>
    {
      private Func<T, T, bool> _compareFunc;
      private Func<T, int> _getHashCodeFunc;

      public Impl(Func<T, T, bool> compareFunc, Func<T, int> getHashCodeFunc = null)
      {
        _compareFunc = compareFunc;
        // Without a hash delegate the type's default hash is used. Values that compare deems equal
        // must then still hash alike, or hash-based collections will not match them.
        _getHashCodeFunc = getHashCodeFunc ?? EqualityComparer<T>.Default.GetHashCode;
      }

      public bool Equals(T left, T right)
      {
        return _compareFunc(left, right);
      }

      public int GetHashCode(T value)
      {
        return _getHashCodeFunc(value);
      }
    }
  }
}
