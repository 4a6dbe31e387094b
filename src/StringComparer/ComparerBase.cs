/*
 * Base for the culture-aware comparers. It holds the culture used when parsing values, which is
 * the calling thread's current culture if none is passed in.
 */
using System.Security;
using System.Globalization;
using System.Threading;

namespace QUADATO.Harness.Common.StringComparer
{
	public abstract class ComparerBase
	{
		protected CultureInfo _culture;

		internal ComparerBase() : this(Thread.CurrentThread.CurrentCulture)
		{
		}

		internal ComparerBase(CultureInfo Culture)
		{
			_culture = Culture;
		}

		public CultureInfo Culture
		{
			get
			{
				return this._culture;
			}
			internal set
			{
				this._culture = value;
			}
		}
	}
}
