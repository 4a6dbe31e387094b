using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using QUADATO.Harness.Common.Extensions;

namespace QUADATO.Harness.Common.Reflection
{
    /// <summary>
    /// Caches the set of types matched by a list of rules. The set is rebuilt lazily after each
    /// Add.
    /// </summary>
    public class TypeComparerAccelerator : TypeComparerTypeHash, IEnumerable<TypeComparer>
    {
        private HashSet<Type> _typehash;
        private readonly List<TypeComparer> _rules;
        public TypeComparerAccelerator(TypeComparer comparer)
        {
            _rules = new List<TypeComparer>(1) { comparer };
        }

        public TypeComparerAccelerator(IEnumerable<TypeComparer> rules = null)
        {
            // A null rule list gives an empty accelerator that matches nothing.
            _rules = rules.EmptyIfNull().ToList();
        }

        protected override HashSet<Type> TypeHash
        {
            get
            {
                if (_typehash == null)
                    Load();
                return _typehash;
            }
        }

        public void Add(TypeComparer rule)
        {
            // Clears the cache so that the next TypeHash access includes the new rule.
            Reset();
            _rules.Add(rule);
        }
        /// <summary>
        /// Loads all the types that match the rule in the register
        /// </summary>
        public void Load()
        {
            _typehash = CreateHash(_rules);
        }
        /// <summary>
        /// WHen a new Type is added, we need to reload the matching types
        /// </summary>
        private void Reset()
        {
            _typehash = null;
        }
        private HashSet<Type> CreateHash(IEnumerable<TypeComparer> rules)
        {
            // The set is built once from derived types known at load time, so types from
            // assemblies loaded afterwards are not matched until a reload.
            return rules.SelectMany(GetMatchingTypes).Distinct().ToHashSet();
        }

        #region statics
        /// <summary>
        /// Gets the matching types
        /// </summary>
        /// <param name="comp"></param>
        /// <returns>A list containing the type define by the rule plus, if the MatchType option is set to true, his children types</returns>
        internal static IEnumerable<Type> GetMatchingTypes(TypeComparer comp)
        {
            // A null comparer or base type contributes no types, rather than throwing.
            if (comp == null || comp.BaseType == null)
                return Enumerable.Empty<Type>();
            else if (comp.MatchType == MatchType.ExactType)
                return new[] { comp.BaseType };
            else
                return comp.BaseType.GetDerivedTypes().Prepend(comp.BaseType);
        }


        public IEnumerator<TypeComparer> GetEnumerator()
        {
            return _rules.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
    /// <summary>
    /// Uses a hash to find a matching type instead of serial research
    /// </summary>
    public class TypeComparerTypeHash
    {
        /// <summary>
        /// for yield returns
        /// </summary>
        protected TypeComparerTypeHash() { }

        /// <summary>
        /// Builds a lookup set so that membership is a hash check instead of a walk over the
        /// hierarchy.
        /// </summary>
        public TypeComparerTypeHash(IEnumerable<Type> types)
        {
            TypeHash = types.ToHashSet();
        }

        protected virtual HashSet<Type> TypeHash { get; }

        /// <summary>
        /// A null type never matches.
        /// </summary>
        public bool Contains(Type objType) => objType != null && TypeHash.Contains(objType);

        public bool ObjectMatches(object obj) => obj != null && Contains(obj.GetType());
    }

    /// <summary>
    /// Tests if the value types match the type or inherit from it.
    /// Used for matching Type into the GetRegisters methods
    /// </summary>
    public class TypeComparer
    {
        private readonly Type _t;
        private TypeComparerTypeHash _accelerator;
        private readonly MatchType _matchType;
        public TypeComparer(Type t, MatchType matchType)
        {
            _t = t;
            _matchType = matchType;
        }

        public Type BaseType
        {
            get { return (_t); }
        }

        public MatchType MatchType
        {
            get { return (_matchType); }
        }

        public bool Match(Type type)
        {
            // The match uses the cached hash, so it only covers types known when the accelerator
            // was built.
            return MatchAccelerated(type);
        }

        /// <summary>
        /// A supplied hierarchy lets many comparers share one precomputed type scan. A comparer
        /// absent from it computes its own types.
        /// </summary>
        public void InitializeAccelerator(IDictionary<TypeComparer, List<Type>> typesHierarchy = null)
        {
            //if not supplied, generating from initial method
            if (typesHierarchy == null || !typesHierarchy.TryGetValue(this, out var types))
                types = TypeComparerAccelerator.GetMatchingTypes(this).ToList();
            _accelerator = new TypeComparerTypeHash(types);
        }

        private bool MatchLegacy(Type type)
        {
            if (_matchType == MatchType.ExactType) return (type == _t);
            return (type == _t || type.IsSubclassOf(_t) || type.GetInterfaces().Contains(_t));
        }

        private bool MatchAccelerated(Type type)
        {
            // Built lazily on the first match and never refreshed afterwards.
            if (_accelerator == null)
            {
                InitializeAccelerator();
            }
            return _accelerator.Contains(type);
        }
        public override string ToString()
        {
            return $"TypeComparer: {_t.Name} - {_matchType.ToString()}";
        }
    }
}
