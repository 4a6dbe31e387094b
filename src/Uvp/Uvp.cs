/*
 * Defines two families of reflection metadata: Uvc attributes kept in a static registry keyed by
 * type, and Uvp attributes wrapped by UvpClassInfo and UvpPropertyInfo, which have their own
 * static list. For Uvc, AddClass reads a type's single class attribute, lets it scan the type's
 * writable marked properties, and stores it so later lookups by type or by attribute name find it.
 * For Uvp, AddUvpClass builds a UvpClassInfo, whose Initialize asks ReflectionUtilities for the
 * property wrappers, and appends it unless an equal entry is already listed; ClearUvpClasses
 * empties that list. UI names and descriptions are not stored resolved; they are looked up through
 * the LRS singleton each time they are read. Both registries are static and shared by every caller
 * in the process.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.LrsSystem;

namespace QUADATO.Harness.Common.Uvp
{
    /// <summary>
    /// Only classes registered through AddClass are known to the static lookups; applying the
    /// attribute to a class does not register it by itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public class UvcClassAttribute : Attribute
    {
        #region STATIC

        #region FIELDS
        /// <summary>
        /// Maps each marked type to the attribute instance that AddClass initialized for it; only
        /// AddClass adds entries, and no member here removes them.
        /// </summary>
        private static Dictionary<Type, UvcClassAttribute> _classes;
        #endregion

        #region CONSTRUCTORS
        static UvcClassAttribute()
        {
            _classes = new Dictionary<Type, UvcClassAttribute>();
        }
        #endregion

        #region METHODS

        /// <summary>
        /// Registers a type only when three things hold: it carries exactly one attribute of the
        /// type held in SharedObjects.UvcClassAttributeType, that attribute is a UvcClassAttribute,
        /// and the type is not yet present. Inherit is false, so attributes on base classes are
        /// ignored. A null type yields a null array and is skipped. Repeated calls for the same
        /// type do nothing.
        /// </summary>
        public static void AddClass(Type markedClass)
        {
            var attributes = markedClass?.GetCustomAttributes(SharedObjects.UvcClassAttributeType, false);
            if (attributes?.Length == 1 && attributes[0] is UvcClassAttribute attribute && !_classes.Keys.Contains(markedClass))
            {
                // The bool that Initialize returns is not checked, so the type is stored even if
                // the property scan threw and left the map partly filled.
                attribute.Initialize(markedClass);
                // Reflection creates new attribute objects on each GetCustomAttributes call, so
                // only this stored instance carries MarkedClass and the property map. Read it back
                // with GetUvcClassAttribute rather than from the type again.
                _classes.Add(markedClass, attribute);
            }
        }

        /// <summary>
        /// Answers true only for types added through AddClass, not for every type that merely
        /// carries the attribute.
        /// </summary>
        public static bool IsClassMarked(Type examinedClass)
        {
            if (Classes is null)
            {
                return false;
            }

            return _classes.ContainsKey(examinedClass);
        }

        /// <summary>
        /// Returns null both for a null type and for an unregistered one, because TryGetValue
        /// leaves its out value at default when the key is missing.
        /// </summary>
        public static UvcClassAttribute GetUvcClassAttribute(Type markedClass)
        {
            if (markedClass == default(Type))
            {
                return null;
            }

            _classes.TryGetValue(markedClass, out var result);
            return result;
        }

        public static Type GetTypeByUvcClassAttributeName(string classAttributeName)
        {
            // Linear scan using ordinal string equality on the attribute Name; returns null when
            // nothing matches. If several registered types share a name, which one is returned
            // depends on dictionary enumeration order.
            return _classes.Where(c => c.Value.Name == classAttributeName).Select(c => c.Key).FirstOrDefault();
        }

        #endregion

        #region PROPERTIES
        /// <summary>
        /// Both are live views over the registry, so they reflect later AddClass calls. Enumerating
        /// them while AddClass runs makes the enumerator throw.
        /// </summary>
        public static Dictionary<Type, UvcClassAttribute>.KeyCollection Classes => _classes.Keys;

        public static Dictionary<Type, UvcClassAttribute>.ValueCollection MarkedClassesAttributes => _classes.Values;

        #endregion
        #endregion

        #region FIELDS
        /// <summary>
        /// Maps each writable, marked property of MarkedClass to its single property attribute;
        /// Initialize fills it.
        /// </summary>
        private readonly Dictionary<PropertyInfo, UvcPropertyAttribute> _properties;
        private string _name;
        #endregion

        #region CONSTRUCTORS
        public UvcClassAttribute(string name)
        {
            _name = name;
            _properties = new Dictionary<PropertyInfo, UvcPropertyAttribute>();
        }

        #endregion

        #region METHODS
        /// <summary>
        /// Sets MarkedClass and then keeps only properties that pass three filters. The property is
        /// public (instance or static, per the default GetProperties flags). It has a public
        /// setter. It carries exactly one attribute of the type in
        /// SharedObjects.UvcPropertyAttributeType, and that attribute is a UvcPropertyAttribute. A
        /// property with a private setter, or with two such attributes, is left out. Returns false
        /// for a null type or when the scan throws; in the second case MarkedClass stays set.
        /// </summary>
        public bool Initialize(Type markedClass)
        {
            if (markedClass == default(Type))
            {
                return false;
            }
            MarkedClass = markedClass;
            try
            {
                // Each property is paired with its attribute array so the count can be checked
                // before the cast. The as-cast turns an attribute of another type into null, and
                // the next filter drops it.
                markedClass.GetProperties()
                          .Where(p => p.GetSetMethod() != default(MethodInfo))
                          .Select(p => Tuple.Create(p, p.GetCustomAttributes(SharedObjects.UvcPropertyAttributeType, false)))
                          .Where(t => t.Item2.Length == 1)
                          .Select(t => Tuple.Create(t.Item1, t.Item2.First() as UvcPropertyAttribute))
                          .Where(t => !(t.Item2 is null))
                          .ForEach(t => _properties.Add(t.Item1, t.Item2));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region PROPERTIES
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
            }
        }
        /// <summary>
        /// Live views of the property map; they stay empty until Initialize has run.
        /// </summary>
        public Dictionary<PropertyInfo, UvcPropertyAttribute>.ValueCollection PropertiesAttributes => _properties.Values;

        public Dictionary<PropertyInfo, UvcPropertyAttribute>.KeyCollection Properties => _properties.Keys;

        public Type MarkedClass { get; internal set; }

        #endregion
    }

    /// <summary>
    /// Two attributes are equal only when both have a MarkedClass and it is the same type, so an
    /// attribute that was never initialized is not equal even to itself.
    /// </summary>
    public class UvcClassAttributeEqualityComparer : IEqualityComparer<UvcClassAttribute>
    {
        public bool Equals(UvcClassAttribute x, UvcClassAttribute y)
        {
            return x.MarkedClass != default(Type) && y.MarkedClass != default(Type) && x.MarkedClass == y.MarkedClass;
        }

        public int GetHashCode(UvcClassAttribute obj)
        {
            return obj.GetHashCode();
        }
    }

    /// <summary>
    /// Marks a property so that UvcClassAttribute.Initialize collects it; the unit class is
    /// UNIT_CLASS.EMPTY unless a constructor argument or the setter gives another.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UvcPropertyAttribute : Attribute
    {
        #region FIELDS
        private string _name;
        private UNIT_CLASS _UnitClass;
        #endregion

        #region CONSTRUCTORS
        public UvcPropertyAttribute(string name)
        {
            _name = name;
            _UnitClass = UNIT_CLASS.EMPTY;
        }

        /// <summary>
        /// Chains to the name-only constructor, which first sets EMPTY, and then overwrites the
        /// unit class with the given one.
        /// </summary>
        public UvcPropertyAttribute(string Name, UNIT_CLASS UnitClass) : this(Name)
        {
            _UnitClass = UnitClass;
        }
        #endregion

        #region PROPERTIES
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
            }
        }

        public UNIT_CLASS UnitClass
        {
            get => _UnitClass;
            set
            {
                _UnitClass = value;
            }
        }

        #endregion
    }

    /// <summary>
    /// Common base for the Uvp attributes. It stores a key name, the raw UI name and description
    /// texts, and an optional LRS namespace, and resolves the UI texts through the LRS singleton on
    /// every read.
    /// </summary>
    public class UvpAttribute : Attribute
    {
        #region FIELDS
        protected string _Name;
        protected string _UiName;
        protected string _UiDescription;
        protected string _LrsNamespace;
        #endregion

        #region CONSTRUCTORS        
        /// <summary>
        /// Only derived attributes or code in the same assembly can call these constructors; the
        /// property setters below do not repeat their null-to-empty rule.
        /// </summary>
        protected internal UvpAttribute(string Name, string UiName, string UiDescription)
        {
            // Ensure we aren't setting any null values.
            _Name = Name ?? string.Empty;
            _UiName = UiName ?? string.Empty;
            _UiDescription = UiDescription ?? string.Empty;
            _LrsNamespace = string.Empty;
        }

        protected internal UvpAttribute(string Name, string UiName, string UiDescription, string LrsNamespace) : this(Name, UiName, UiDescription)
        {
            _LrsNamespace = LrsNamespace ?? string.Empty;
        }
        #endregion

        #region PROPERTIES
        public virtual string Name
        {
            get => _Name;
            set => _Name = value;
        }

        /// <summary>
        /// The stored text is not returned directly. It goes to the LRS indexer as both the key and
        /// the second argument, with the namespace in front when one is set. Only the namespaced
        /// path replaces newlines in the result with spaces, so a multi-line text without a
        /// namespace comes back unchanged.
        /// </summary>
        public virtual string UiName
        {
            get
            {
                if (!string.IsNullOrEmpty(_LrsNamespace))
                {
                    return Singleton<LRS>.Instance[_LrsNamespace, _UiName, _UiName].Replace(System.Environment.NewLine, " ");
                }
                else
                {
                    return Singleton<LRS>.Instance[_UiName, _UiName];
                }
            }
            set => _UiName = value;
        }

        /// <summary>
        /// Same lookup as UiName, but neither path replaces newlines, so a description can span
        /// lines.
        /// </summary>
        public virtual string UiDescription
        {
            get
            {
                if (!string.IsNullOrEmpty(_LrsNamespace))
                {
                    return Singleton<LRS>.Instance[_LrsNamespace, _UiDescription, _UiDescription];
                }
                else
                {
                    return Singleton<LRS>.Instance[_UiDescription, _UiDescription];
                }
            }
            set => _UiDescription = value;
        }

        /// <summary>
        /// An empty or null namespace selects the two-argument LRS lookup in UiName and
        /// UiDescription.
        /// </summary>
        public virtual string LrsNamespace
        {
            get => _LrsNamespace;
            set => _LrsNamespace = value;
        }
        #endregion
    }

    /// <summary>
    /// Property-level Uvp marker that adds a unit class and an environment to the base texts;
    /// UvpPropertyInfo reads it from a property when it is not given one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class UvpPropertyAttribute : UvpAttribute
    {
        #region FIELDS
        /// <summary>
        /// No constructor sets the environment, so it keeps the enum's default value unless the
        /// attribute usage assigns Environment as a named argument.
        /// </summary>
        protected UVPEnvironment _environment;
        protected UNIT_CLASS _unitClass;
        #endregion

        #region CONSTRUCTORS
        public UvpPropertyAttribute(string Name, string UiName, string UiDescription)
            : base(Name, UiName, UiDescription)
        {
            _unitClass = UNIT_CLASS.EMPTY;
        }

        public UvpPropertyAttribute(string Name, string UiName, string UiDescription, string LrsNamespace) : base(Name, UiName, UiDescription, LrsNamespace)
        {
            _unitClass = UNIT_CLASS.EMPTY;
        }

        /// <summary>
        /// Goes through the three-argument constructor, which sets EMPTY, and then replaces the
        /// unit class with the given one.
        /// </summary>
        public UvpPropertyAttribute(string Name, string UiName, string UiDescription, UNIT_CLASS UnitClass) : this(Name, UiName, UiDescription)
        {
            _unitClass = UnitClass;
        }

        public UvpPropertyAttribute(string Name, string UiName, string UiDescription, string LrsNamespace, UNIT_CLASS UnitClass) : base(Name, UiName, UiDescription, LrsNamespace)
        {
            _unitClass = UnitClass;
        }
        #endregion

        #region PROPERTIES
        public virtual UNIT_CLASS UnitClass
        {
            get => _unitClass;
            set => _unitClass = value;
        }

        public UVPEnvironment Environment
        {
            get => _environment;
            set => _environment = value;
        }
        #endregion
    }

    /// <summary>
    /// Class-level Uvp marker that UvpClassInfo pairs with the marked type; TreeNameEnvironment is
    /// UVPEnvironment.Unset when that argument is omitted.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
    public class UvpClassAttribute : UvpAttribute
    {
        public UvpClassAttribute(string Name, string UiName, string UiDescription, UVPEnvironment treeNameEnvironment = UVPEnvironment.Unset) : base(Name, UiName, UiDescription)
        {
            TreeNameEnvironment = treeNameEnvironment;
        }

        public UvpClassAttribute(string Name, string UiName, string UiDescription, string LrsNamespace, UVPEnvironment treeNameEnvironment = UVPEnvironment.Unset) : base(Name, UiName, UiDescription, LrsNamespace)
        {
            TreeNameEnvironment = treeNameEnvironment;
        }

        public UVPEnvironment TreeNameEnvironment { get; set; }
    }

    /// <summary>
    /// Pairs a Uvp-marked type with its class attribute and its list of property wrappers. It also
    /// keeps a static list of registered infos, which the lookup methods search linearly in
    /// insertion order.
    /// </summary>
    public class UvpClassInfo
    {
        #region STATIC
        #region FIELDS
        /// <summary>
        /// Shared registry created by the static constructor; only ClearUvpClasses and AddUvpClass
        /// change it.
        /// </summary>
        private static List<UvpClassInfo> _uvpMarkedClasses;
        private static ComparerByUiNameClass _comparerByUiName;
        #endregion /*FIELDS*/
        #region PROPERTIES
        /// <summary>
        /// Read-only wrapper around the live list: callers cannot add to it, but they do see later
        /// additions and clears.
        /// </summary>
        public static IList<UvpClassInfo> Classes => _uvpMarkedClasses.AsReadOnly();

        #endregion /*PROPERTIES*/
        #region METHODS
        public static UvpClassInfo GetClassByName(string name)
        {
            // Returns the first registered info whose attribute Name is equal by ordinal
            // comparison, or null.
            return _uvpMarkedClasses.FirstOrDefault(o => o.Name == name);
        }

        public static UvpClassInfo GetClassByType(System.Type type)
        {
            return _uvpMarkedClasses.FirstOrDefault(o => o.Type == type);
        }

        /// <summary>
        /// A null set of names gives an empty array. Otherwise the result keeps registry order, not
        /// the order of names: names B then A against registry A, B returns A, B. names is searched
        /// once per registered class, so a lazily built sequence is enumerated again each time.
        /// </summary>
        public static UvpClassInfo[] GetClassesByName(IEnumerable<string> names)
        {
            if (names == null)
            {
                return new UvpClassInfo[] { };
            }

            return _uvpMarkedClasses.Where(uvpClass => names.Contains(uvpClass.Name)).ToArray();
        }

        /// <summary>
        /// Wraps the constructors and turns any exception, such as a null type or a type without
        /// the class attribute, into null.
        /// </summary>
        public static UvpClassInfo CreateInstance(System.Type type)
        {
            try
            {
                return new UvpClassInfo(type);
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        public static UvpClassInfo CreateInstance(System.Type type, UvpClassAttribute uvpClassAttribute)
        {
            try
            {
                return new UvpClassInfo(type, uvpClassAttribute);
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Both branches return true. An existing list is reused rather than replaced, so wrappers
        /// obtained earlier from Classes see it become empty.
        /// </summary>
        public static bool ClearUvpClasses()
        {
            try
            {
                if (_uvpMarkedClasses is null)
                {
                    _uvpMarkedClasses = new List<UvpClassInfo>();
                }
                else
                {
                    _uvpMarkedClasses.Clear();
                }
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the info first, which runs the property scan, and appends it only if
        /// SharedObjects.UvpClassInfoEqualityComparer finds no equal entry. A duplicate still
        /// returns true, so true means the class is listed after the call, not that it was added.
        /// Null arguments make the constructor throw, and the method returns false.
        /// </summary>
        public static bool AddUvpClass(System.Type type, UvpClassAttribute uvpClassAttribute)
        {
            try
            {
                var uvpClassInfo = new UvpClassInfo(type, uvpClassAttribute);
                if (!_uvpMarkedClasses.Contains(uvpClassInfo, SharedObjects.UvpClassInfoEqualityComparer))
                {
                    _uvpMarkedClasses.Add(uvpClassInfo);
                }
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        #endregion /*METHODS*/
        #endregion /*STATIC*/

        #region CONSTANTS/FIELDS
        private System.Type _type;
        private UvpClassAttribute _uvpClassAttribute;
        private List<UvpPropertyInfo> _properties;
        #endregion



        #region CONSTRUCTORS
        static UvpClassInfo()
        {
            // Initialize static fields.
            _uvpMarkedClasses = new List<UvpClassInfo>();
            _comparerByUiName = new ComparerByUiNameClass();
        }

        /// <summary>
        /// Both other constructors chain here so the list is non-null even before Initialize
        /// replaces it.
        /// </summary>
        private UvpClassInfo()
        {
            _properties = new List<UvpPropertyInfo>();
        }

        /// <summary>
        /// Reads the class attribute from the type itself and throws when it is missing, so a type
        /// without the marker cannot produce an info.
        /// </summary>
        internal UvpClassInfo(System.Type type)
            : this()
        {
            // Validate parameters.
            if (type == null)
            {
                throw new ArgumentNullException("type", "Type of UvpClassAttribute marked class has not been specified.");
            }

            // Get the UvpClassAttribute which marks the class.
            var attribute = ReflectionUtilities.TypeGetCustomAttribute(type, SharedObjects.UvpClassAttributeType, true) as UvpClassAttribute;
            if (attribute != null)
            {
                Initialize(type, attribute);
            }
            else
                throw new ArgumentException("Supplied class is not marked with UvpClassAttribute", "type");
        }

        /// <summary>
        /// Takes the attribute from the caller instead of reading it, so nothing checks that this
        /// attribute is actually applied to the type.
        /// </summary>
        internal UvpClassInfo(System.Type type, UvpClassAttribute uvpClassAttribute)
            : this()
        {
            // Validate parameters.
            if (type is null || uvpClassAttribute is null)
            {
                // When both are null, the type error is thrown, because it is tested first.
                throw type is null ? new ArgumentNullException("type", "Type of UvpClassAttribute marked class has not been specified.") : new ArgumentNullException("uvpClassAttribute", "The UvpClassAttribute has not been passed.");
            }

            Initialize(type, uvpClassAttribute);
        }
        #endregion /*CONSTRUCTORS*/

        #region METHODS
        /// <summary>
        /// The fields are set before the helper runs because the helper is handed this instance, so
        /// the type and attribute are already available through it.
        /// </summary>
        private void Initialize(System.Type type, UvpClassAttribute uvpClassAttribute)
        {
            // Assign fields.
            _type = type;
            _uvpClassAttribute = uvpClassAttribute;

            // Initialize properties of this class.
            _properties = ReflectionUtilities.GetClassProperties(this, true);
            // A null result from the helper becomes an empty list, keeping _properties non-null
            // for the Properties getter.
            if (_properties == null)
            {
                _properties = new List<UvpPropertyInfo>();
            }
        }
        #endregion /*METHODS*/

        #region PROPERTIES
        /// <summary>
        /// Returns a read-only wrapper over the cached list. Only a null field makes it ask the
        /// helper again; if that also yields null, a new empty list is returned without being
        /// cached, so the next read retries.
        /// </summary>
        public IList<UvpPropertyInfo> Properties
        {
            get
            {
                if (_properties != null)
                {
                    return _properties.AsReadOnly();
                }
                _properties = ReflectionUtilities.GetClassProperties(this, true);
                if (_properties != null)
                {
                    return _properties.AsReadOnly();
                }
                return new List<UvpPropertyInfo>();
            }
        }

        public System.Type Type => _type;

        internal UvpClassAttribute UvpClassAttribute => _uvpClassAttribute;

        /// <summary>
        /// These delegate to the attribute on each access, so UiName and UiDescription repeat the
        /// LRS lookup on every read.
        /// </summary>
        public string Name => _uvpClassAttribute.Name;

        public string UiName => _uvpClassAttribute.UiName;

        public string UiDescription => _uvpClassAttribute.UiDescription;

        public UVPEnvironment TreeNameEnvironment => _uvpClassAttribute.TreeNameEnvironment;

        /// <summary>
        /// Shared comparer that sorts infos by their resolved UiName.
        /// </summary>
        public static IComparer<UvpClassInfo> ComparerByUiName => _comparerByUiName;
        #endregion /*PROPERTIES*/

        #region Custom comparers
        protected class ComparerByUiNameClass : IComparer<UvpClassInfo>
        {
            public int Compare(UvpClassInfo x, UvpClassInfo y)
            {
                // String.Compare with ignoreCase false compares case-sensitively under the current
                // culture; a null name sorts before any non-null one.
                return String.Compare(x.UiName, y.UiName, false);
            }
        }
        #endregion /*Custom comparers*/
    }

    /// <summary>
    /// Two infos are equal when both attribute Name and type match, so the same type registered
    /// under two attribute names counts as two entries.
    /// </summary>
    public class UvpClassInfoEqualityComparer : IEqualityComparer<UvpClassInfo>
    {
        private static UvpClassInfoEqualityComparer _instance;

        static UvpClassInfoEqualityComparer()
        {
            _instance = new UvpClassInfoEqualityComparer();
        }

        public bool Equals(UvpClassInfo x, UvpClassInfo y)
        {
            return x.Name == y.Name && x.Type == y.Type;
        }

        public int GetHashCode(UvpClassInfo obj)
        {
            return obj.GetHashCode();
        }

        public static UvpClassInfoEqualityComparer Instance => _instance;
    }

    /// <summary>
    /// Wraps one reflected property together with its Uvp property attribute and the UvpClassInfo
    /// it belongs to; the name properties and the comparers read through the attribute.
    /// </summary>
    public class UvpPropertyInfo
    {
        #region STATIC
        #region FIELDS
        private static ComparerByUiNameClass _comparerByUiName;
        #endregion /*FIELDS*/

        #region CONSTRUCTORS
        static UvpPropertyInfo()
        {
            // Initialize static fields.
            _comparerByUiName = new ComparerByUiNameClass();
        }
        #endregion /*CONSTRUCTORS*/

        #region PROPERTIES
        public static IComparer<UvpPropertyInfo> ComparerByUiName => _comparerByUiName;

        #endregion /*PROPERTIES*/
        #endregion /*STATIC*/

        #region FIELDS
        private PropertyInfo _property;
        private UvpPropertyAttribute _uvpAttribute;
        private UvpClassInfo _owningClass;
        #endregion /*FIELDS*/

        #region CONSTRUCTORS
        /// <summary>
        /// Reads the attribute from the property itself, after the null checks in SetFieldsOrThrow,
        /// and throws if the property carries none.
        /// </summary>
        internal UvpPropertyInfo(PropertyInfo property, UvpClassInfo owningClass)
        {
            // Validate parameters.
            // Assign fields.
            SetFieldsOrThrow(property, owningClass);

            // Get attribute.
            var attribute = ReflectionUtilities.PropertyGetCustomAttribute(property, SharedObjects.UvpPropertyAttributeType) as UvpPropertyAttribute;
            if (attribute is null)
                throw new ArgumentException("Supplied property is not marked with UvpAttribute", "property");
            _uvpAttribute = attribute;
        }

        /// <summary>
        /// Takes the attribute from the caller, so the property need not carry it; all three
        /// arguments must be non-null.
        /// </summary>
        internal UvpPropertyInfo(PropertyInfo property, UvpClassInfo owningClass, UvpPropertyAttribute uvpAttribute)
        {
            SetFieldsOrThrow(property, owningClass, uvpAttribute);
        }

        private void SetFieldsOrThrow(PropertyInfo property, UvpClassInfo owningClass)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property", "Property has not been specified.");
            }
            if (owningClass == null)
            {
                throw new ArgumentNullException("owningClass", "Class that the property is part of has not been specified.");
            }

            _property = property;
            _owningClass = owningClass;
        }

        private void SetFieldsOrThrow(PropertyInfo property, UvpClassInfo owningClass, UvpPropertyAttribute uvpAttribute)
        {
            SetFieldsOrThrow(property, owningClass);

            if (uvpAttribute is null)
            {
                throw new ArgumentNullException("uvpAttribute", "UvpPropertyAttribute has not been supplied.");
            }

            _uvpAttribute = uvpAttribute;
        }
        #endregion /*CONSTRUCTORS*/

        /// <summary>
        /// Passing a null attribute keeps the one read from the property.
        /// </summary>
        public static UvpPropertyInfo CreateInstance(PropertyInfo property)
        {
            return CreateInstance(property, null);
        }

        /// <summary>
        /// Builds a new UvpClassInfo for the property's ReflectedType instead of taking one from
        /// the static registry, so every call repeats the class property scan. Any failure becomes
        /// null: a null property, a class without UvpClassAttribute, or a property without
        /// UvpPropertyAttribute. A supplied attribute only replaces the one read from the property,
        /// so it cannot make an unmarked property succeed.
        /// </summary>
        public static UvpPropertyInfo CreateInstance(PropertyInfo property, UvpPropertyAttribute uvpAttribute)
        {
            try
            {
                // ReflectedType is the type the PropertyInfo was obtained from, which can be a
                // class derived from the declaring type.
                System.Type owningClass = property.ReflectedType;
                if (owningClass == null)
                {
                    return null;
                }

                var owningClassInfo = new UvpClassInfo(owningClass);
                var clsUvpPropInfo = new UvpPropertyInfo(property, owningClassInfo);
                if ((uvpAttribute != null))
                {
                    clsUvpPropInfo._uvpAttribute = uvpAttribute;
                }
                return clsUvpPropInfo;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        #region PROPERTIES
        public UvpClassInfo Class => _owningClass;

        public PropertyInfo Property => _property;

        public UvpPropertyAttribute UvpAttribute => _uvpAttribute;

        /// <summary>
        /// Falls back to Unset when no attribute is held instead of throwing.
        /// </summary>
        public UVPEnvironment UvpEnvironment => UvpAttribute is null ? UVPEnvironment.Unset : UvpAttribute.Environment;

        public string Name => _uvpAttribute.Name;

        public string UiName => _uvpAttribute.UiName;

        public string UiDescription => _uvpAttribute.UiDescription;

        /// <summary>
        /// GetGetMethod(true) also finds a non-public getter; a write-only property gives null.
        /// </summary>
        public System.Type ReturnType => Property.GetGetMethod(true)?.ReturnType;

        public System.Type ReturnTypeAsSingleType
        {
            get
            {
                System.Type returnType = ReturnType;
                // For a collection type this gives the element type, such as the item type of a
                // list; a null ReturnType for a property without a getter is passed to the helper
                // unchanged.
                if (ReflectionUtilities.IsEnumerable(returnType))
                {
                    returnType = ReflectionUtilities.GetEnumeratedType(returnType);
                }
                return returnType;
            }
        }
        #endregion /*PROPERTIES*/

        #region Custom comparers
        /// <summary>
        /// Null or empty names sort first, and a null wrapper sorts before a non-null one. For
        /// example, an unnamed property against one named Depth gives -1, and two unnamed
        /// properties give 0.
        /// </summary>
        protected class ComparerByUiNameClass : IComparer<UvpPropertyInfo>
        {
            public int Compare(UvpPropertyInfo x, UvpPropertyInfo y)
            {
                if (!(x is null) && !(y is null))
                {
                    string xName = x.UiName;
                    string yName = y.UiName;

                    if (!string.IsNullOrEmpty(xName) && !string.IsNullOrEmpty(yName))
                    {
                        return string.Compare(xName, yName, false);
                    }
                    else if (string.IsNullOrEmpty(xName) && string.IsNullOrEmpty(yName))
                    {
                        return 0;
                    }
                    else if (string.IsNullOrEmpty(xName))
                    {
                        return -1;
                    }
                    else
                    {
                        return 1;
                    }
                }

                if (x is null && y is null)
                {
                    return 0;
                }

                if (x is null)
                {
                    return -1;
                }

                return 1;
            }
        }
        #endregion /*Custom comparers*/
    }

    /// <summary>
    /// Equality compares the attribute Name and the declaring type of the underlying property. The
    /// shared instance comes from the static constructor, but the public constructor also allows
    /// further instances, each with its own lock.
    /// </summary>
    public class UvpPropertyInfoEqualityComparer : IEqualityComparer<UvpPropertyInfo>
    {
        private static UvpPropertyInfoEqualityComparer _instance;

        /// <summary>
        /// Per-instance lock: calls to Equals on one comparer run one at a time, while separate
        /// instances do not block each other.
        /// </summary>
        private object _locker;

        static UvpPropertyInfoEqualityComparer()
        {
            if (_instance is null)
            {
                _instance = new UvpPropertyInfoEqualityComparer();
            }
        }

        public UvpPropertyInfoEqualityComparer()
        {
            _locker = new object();
        }

        public bool Equals(UvpPropertyInfo x, UvpPropertyInfo y)
        {
            lock (_locker)
            {
                // If either argument is null the result is false, even when both are null, so a
                // null entry never matches. The non-short-circuit & evaluates both tests, which
                // has no side effects here.
                if (x != null & y != null)
                {
                    // Uses the declaring type rather than ReflectedType, so the same inherited
                    // property reached through two derived classes compares equal when the names
                    // match.
                    return x.Name == y.Name && x.Property.DeclaringType == y.Property.DeclaringType;
                }
                else
                {
                    return false;
                }
            }
        }

        public int GetHashCode(UvpPropertyInfo obj)
        {
            return obj.GetHashCode();
        }

        public static UvpPropertyInfoEqualityComparer Instance => _instance;
    }

    /// <summary>
    /// Carries a source type and a return type alongside the base texts. Neither this class nor its
    /// base declares AttributeUsage, so the default usage applies: any target, single use,
    /// inherited.
    /// </summary>
    public class UvpUvProcessorAttribute : UvpAttribute
    {
        #region CONSTANTS/FIELDS
        protected System.Type _SourceType;
        protected System.Type _ReturnType;
        #endregion

        #region CONSTRUCTORS
        public UvpUvProcessorAttribute(string Name, string UiName, string UiDescription, System.Type SourceType, System.Type ReturnType) : base(Name, UiName, UiDescription)
        {
            _SourceType = SourceType;
            _ReturnType = ReturnType;
        }

        public UvpUvProcessorAttribute(string Name, string UiName, string UiDescription, string LrsNamespace, System.Type SourceType, System.Type ReturnType) : base(Name, UiName, UiDescription, LrsNamespace)
        {
            _SourceType = SourceType;
            _ReturnType = ReturnType;
        }
        #endregion

        #region PROPERTIES
        public System.Type SourceType
        {
            get => _SourceType;
            set => _SourceType = value;
        }

        public System.Type ReturnType
        {
            get => _ReturnType;
            set => _ReturnType = value;
        }
        #endregion

    }

}
