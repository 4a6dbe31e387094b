namespace QUADATO.Harness.Common.IoC
{
    using System;
    using System.Threading;

	/// <summary>An IoC addon.</summary>
	static class IoCAddon
    {
        /// <summary>Registers the constant described by value.</summary>
        public static void RegisterConstant(this IoCResolver This, object value, Type serviceType, string contract = null)
        {
            This.Register(() => value, serviceType, contract);
        }

        /// <summary>Registers the lazy singleton described by valueFactory.</summary>
        public static void RegisterLazySingleton(this IoCResolver This, Func<object> valueFactory, Type serviceType, string contract = null)
        {
            // ExecutionAndPublication lets only one thread run the factory. An exception it throws
            // is cached and rethrown on every later resolve.
            Lazy<object> singletonCache = new Lazy<object>(valueFactory, LazyThreadSafetyMode.ExecutionAndPublication);
            // Every resolve reads the same Lazy, so all callers share one instance.
            This.Register(() => singletonCache.Value, serviceType, contract);
        }
    }
}
