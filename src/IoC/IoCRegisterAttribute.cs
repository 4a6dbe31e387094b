/*
 * Marks a class for registration under one or more service types, with a lifetime and an optional
 * key. Each shorter constructor hands its values to the last one.
 */
using QUADATO.Harness.Common.IoC;
using System;

namespace QUADATO.Harness.Common.IoC
{
	//tento atribut slúži pre lepšiu správu automatickej registrácie.
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class IoCRegisterAttribute : Attribute
    {
        /// <summary>
        /// Types a class is registered as; an empty params call leaves this empty.
        /// </summary>
        public Type[] Types { get; private set; }
        public LifeDefinition Lifetime { get; private set; }
        /// <summary>
        /// Null when no key is given.
        /// </summary>
        public string Key { get; private set; }
        /// <summary>
        /// The argument order differs from the params overload: here the type comes first and the
        /// lifetime second.
        /// </summary>
        public IoCRegisterAttribute(Type type, LifeDefinition lifetime) : this(type, lifetime, null) { }
        public IoCRegisterAttribute(LifeDefinition lifetime, params Type[] types) : this(lifetime, null, types) { }
        /// <summary>
        /// [IoCRegister(typeof(IA), lifetime, "k")] gives Types {IA} and Key "k".
        /// </summary>
        public IoCRegisterAttribute(Type type, LifeDefinition lifetime, string key) : this(lifetime, key, new Type[] { type }) { }

        public IoCRegisterAttribute(LifeDefinition lifetime, string key, params Type[] types)
        {
            Types = types;
            Lifetime = lifetime;
            Key = key;
        }
    }
}
