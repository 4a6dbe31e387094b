using System;

namespace QUADATO.Harness.Common
{
	/// <summary>
	/// One shared instance of T, created on first use through its parameterless constructor, which
	/// may be non-public.
	/// </summary>
	public abstract class Singleton<T> where T : class
	{
		private static readonly Lazy<T> _instance = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));

		public static T Instance => _instance.Value;
	}
}
