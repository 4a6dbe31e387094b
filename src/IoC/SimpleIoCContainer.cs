namespace QUADATO.Harness.Common.IoC
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Nový jednoducho použiteľný interný IoC kontajner pre harness. Vnútorne používa IoCResolver.
    /// </summary>
    public static class SimpleIoCContainer
    {
        /// <summary>
        /// One resolver for the whole process. The static constructor creates it before any member
        /// runs.
        /// </summary>
        private static readonly IoCResolver Resolver;

        static SimpleIoCContainer()
        {
            Resolver = new IoCResolver();
        }

        /// <summary>
        /// Registrácia nového typu typu.
        /// </summary>
        public static void Register(Type type, LifeDefinition lifetime, Func<object> factory, string key = null)
        {
            // Singleton wraps the factory in a Lazy so it runs once. Any other lifetime runs the
            // factory on every resolve.
            if (lifetime == LifeDefinition.Singleton)
            {
                Resolver.RegisterLazySingleton(factory, type, key);
                return;
            }

            Resolver.Register(factory, type, key);
        }

        public static void RegisterConstant(Type type, object constant, string key = null)
        {
            Resolver.RegisterConstant(constant, type, key);
        }

        /// <summary>
        /// Registrácia typu štýlom podľa atribútov. Je možnosť používania nielen stringového kľúča ale aj
        /// registrácie pre viac typov naraz.
        /// </summary>
        public static bool TryRegisterType(Type t)
        {
            var hasAtt = false;
            foreach (IoCRegisterAttribute att in t.GetCustomAttributes(typeof(IoCRegisterAttribute), false))
            {
                foreach (var type in att.Types)
                {
                    // Each type gets its own Lazy, so a Singleton registered for several types
                    // yields a different instance of t per service type. Activator needs a public
                    // parameterless constructor, and a missing one only fails at resolve time.
                    Register(type, att.Lifetime, () => Activator.CreateInstance(t), att.Key);
                    Log.WriteVerbose($"SimpleIoC: Registered {type.Name}, object {t.Name}");
                    hasAtt = true;
                }
            }
            // False when t has no attribute, or when its attributes list no types.
            return hasAtt;
        }

        /// <summary>
        /// Odstránenie typu / registrácie.
        /// </summary>
        public static void DeRegister(Type type, string key = null)
        {
            Resolver.DeRegister(type, key);
        }

        /// <summary>
        /// Či máme v IoC kontajneri typ registrovaný. Odporúča sa skôr vždy naregistrovať všetko v programe, než zaťažovať
        /// program validáciami, že je to registrované.
        /// </summary>
        public static bool HasInstance(Type type, string key = null)
        {
            return Resolver.IsRegistered(type, key);
        }

        /// <summary>
        /// Vráti inštanciu pre daný typ.
        /// </summary>
        public static T GetInstance<T>(string key = null)
        {
            return Resolver.GetService<T>(key);
        }

        /// <summary>
        /// Vráti inštanciu pre daný typ. Vráti null v prípade že daný typ nie je registrovaný.
        /// </summary>
        public static object GetInstance(Type type, string key = null)
        {
            return Resolver.GetService(type, key);
        }

        /// <summary>
        /// Získanie 0..* objektov daného typu. Vezme každé registrované T s daným kľúčom a vytvorí z neho objekt.
        /// Pokiaľ je T registrovaný ako singleton, vráti sa tá istá inštancia.
        /// </summary>
        public static IEnumerable<T> GetInstances<T>(string key = null)
        {
            // OfType drops null results and results not assignable to T.
            return Resolver.GetServices(typeof(T), key).OfType<T>();
        }
    }
}
