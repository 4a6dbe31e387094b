namespace QUADATO.Harness.Common.Extensions
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

	/// <summary>A disposable set.</summary>
	public class DisposableSet : IDisposable, IEnumerable<IDisposable>
    {
        private readonly IDisposable[] _disposables;

        /// <summary>Constructor.</summary>
        public DisposableSet(IEnumerable<IDisposable> disposables)
        {
            // The sequence is read once here, so later changes to the source don't affect what
            // gets disposed.
            _disposables = disposables.ToArray();
        }

        /// <summary>Dispose this object.</summary>
        public void Dispose()
        {
            foreach (var disposable in _disposables)
            {
                // Nulls are skipped. If one Dispose throws, the items after it are not disposed.
                disposable?.Dispose();
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public IEnumerator<IDisposable> GetEnumerator()
        {
            // OfType skips null entries, so enumerating can yield fewer items than Dispose visits.
            return _disposables.OfType<IDisposable>().GetEnumerator();
        }
    }

	/// <summary>A disposable extension.</summary>
	public static class IDisposableExtension
    {
        /// <summary>
        /// Creates a new IDisposable that when disposed will call Dispose on the current instance and that of disp.
        /// If the current instance is a set of disposables then it will not be further enumerated
        /// </summary>
        /// <param name="disp1">The first IDisposable instance</param>
        /// <param name="disp2">The second IDisposable instance</param>
        /// <returns>An instance of IDisposable</returns>
        public static IDisposable WithDisposable(this IDisposable disp1, IDisposable disp2)
        {
            // An argument that is already a sequence of disposables is spliced in rather than
            // wrapped, which keeps nesting flat.
            var seta = disp1 as IEnumerable<IDisposable> ?? disp1.Enumerate();
            var setb = disp2 as IEnumerable<IDisposable> ?? disp2.Enumerate();

            return new DisposableSet(seta.Concat(setb).WhereNotNull());
        }
    }
}
