namespace QUADATO.Harness.Common.IoC
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using LrsSystem;

    /// <summary>
    /// Maps a (service type, contract) pair to a list of factories. A null contract and an empty
    /// contract share one key. Factories run on every resolve unless they cache their own result.
    /// </summary>
    class IoCResolver
    {
        private Dictionary<Tuple<Type, string>, List<Func<object>>> _registry;

        public IoCResolver() : this(null)
        { }

        protected IoCResolver(Dictionary<Tuple<Type, string>, List<Func<object>>> registry)
        {
            // Each factory list is copied, so later registrations on the copy don't reach the
            // source. The delegates themselves are shared, so a lazy singleton stays one instance
            // across both.
            _registry = registry != null ? registry.ToDictionary(k => k.Key, v => v.Value.ToList())
                                         : new Dictionary<Tuple<Type, string>, List<Func<object>>>();
        }

        /// <summary>
        /// Creates a registration for a given type using the factory method
        /// </summary>
        /// <param name="factory">The factory method the generates the type when required</param>
        /// <param name="serviceType">The type to map to</param>
        /// <param name="contract">The custom key if any</param>
        public void Register(Func<object> factory, Type serviceType, string contract = null)
        {
            // Registering the same key again appends instead of replacing. GetService returns the
            // newest factory's result, and GetServices returns all of them in registration order.
            var key = new Tuple<Type, string>(serviceType, contract ?? String.Empty);
            if (!_registry.ContainsKey(key))
            {
                _registry[key] = new List<Func<object>>();
            }
            _registry[key].Add(factory);
        }

        /// <summary>
        /// Resolves the  Service based upon the the registration and the constructor parameters
        /// </summary>
        /// <typeparam name="TService">The type to map to</typeparam>
        /// <param name="contract">The custom key if any</param>
        public TService GetService<TService>(string contract = null)
        {
            // If TService is a value type and nothing is registered, unboxing the null result
            // throws NullReferenceException.
            return (TService)GetService(typeof(TService), contract);
        }

        /// <summary>
        /// Resolves the  Service based upon the the registration and the constructor parameters
        /// </summary>
        /// <param name="serviceType">The type to map to</param>
        /// <param name="contract">The custom key if any</param>
        public object GetService(Type serviceType, string contract = null)
        {
            var key = new Tuple<Type, string>(serviceType, contract ?? String.Empty);

            // If nobody has been registered for this name, the return null
            if (!_registry.ContainsKey(key)) 
            {
                return null;
            }

            //bacha: vracia sa posledný registrovaný, nie prvý
            return _registry[key].Last().Invoke();
        }

        /// <summary>
        /// Resolves a type with the given key to multiple service implementations
        /// </summary>
        /// <param name="serviceType">The type to map to</param>
        /// <param name="contract">The custom key for the service you with to resolve</param>
        /// <returns>IEnumerable of objects that represent all items within the container created with the custom key</returns>
        public IEnumerable<object> GetServices(Type serviceType, string contract = null)
        {
            var key = new Tuple<Type, string>(serviceType, contract ?? String.Empty);

            //if the requested key is not in the registry, then return expty list, otherwise we return all
            // items registered
            if (!_registry.ContainsKey(key))
            {
                return Enumerable.Empty<object>();
            }

            // ToList runs every factory now, so transient registrations are created once per call,
            // not once per enumeration.
            return _registry[key].Select(x => x()).ToList();
        }

        /// <summary>
        /// Check if a particular service has been registered
        /// </summary>
        /// <param name="serviceType">The type to map to</param>
        /// <param name="contract">The custom key for the service you with to resolve</param>
        public bool IsRegistered(Type serviceType, string contract = null)
        {
            var key = new Tuple<Type, string>(serviceType, contract ?? String.Empty);
            return _registry.ContainsKey(key);
        }

        /// <summary>
        /// Removes a registration 
        /// </summary>
        public void DeRegister(Type serviceType, string contract = null)
        {
            var key = new Tuple<Type, string>(serviceType, contract ?? String.Empty);
            if (_registry.ContainsKey(key))
            {
                // Removes every factory under this key, not only the last one added.
                _registry.Remove(key);
            }
        }

        public IoCResolver Duplicate()
        {
            // Later registrations on either resolver don't show up in the other.
            return new IoCResolver(_registry);
        }

        public void Dispose()
        {
            // Any later call on this instance throws NullReferenceException, because the registry
            // is never recreated.
            _registry = null;
        }
    }
}
