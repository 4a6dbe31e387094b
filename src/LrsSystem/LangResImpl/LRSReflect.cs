/*
 * Copies localized values onto object properties through reflection, driven by a Recipe. Each Step
 * whose ClassName matches one of the object's type names supplies definitions that are dotted
 * paths such as Panel.Text, Items[] or Columns[Name]. LoadProperty splits a path into PathItem
 * segments and walks them over a list of ReflectionItem entries. Every segment except the last
 * only navigates and drops objects the LangRes marks to skip. The last segment looks up the built
 * path in the LRSItem and writes the converted value back through the property, list slot or
 * indexer.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Linq;
using System.Text;
using QUADATO.Harness.Common.Utils;

namespace QUADATO.Harness.Common.LrsSystem.LangResImpl
{
    // Language resource (LRS) newmode reflection file backend
    internal static class LRSReflect
    {
        #region [ LRS data exchange ]

        public const string DEFAULT_PROPERTY = "Text";
        public const string ITEM_PROPERTY = "Item";
        /// <summary>
        /// An empty type array makes GetProperty match only non-indexed properties.
        /// </summary>
        private static readonly Type[] TYPE_INDEX_EMPTY = new Type[0];
        private const string INDEX_STRING_BEGIN = "\"";
        private const string INDEX_STRING_END = "\"";
        private const string PATH_SEP = ".";
        private const string PATH_BEGIN = "[";
        private const string PATH_END = "]";
        private const string PATH_ITEM_SEP = ";";

        /// <summary>
        /// One dotted segment of a definition path. It holds a Name, an optional bracketed list of
        /// index property names, and the text after the closing bracket, which names a child
        /// collection to recurse into.
        /// </summary>
        private struct PathItem
        {
            public string Name;
            public IEnumerable<string> SubPaths;
            public string RecurseName;

            /// <summary>
            /// Parses Name[a;b]Rest into Name, the sub paths a and b, and Rest. Empty brackets give
            /// an empty, not null, SubPaths, which selects positional IList indexing. A segment
            /// without a complete bracket pair is all Name, with null SubPaths.
            /// </summary>
            public PathItem(string itemString)
            {
                int begin = itemString.IndexOf(PATH_BEGIN);
                if (begin >= 0)
                {
                    int end = itemString.IndexOf(PATH_END, begin);
                    if (end >= 0)
                    {
                        Name = itemString.Substring(0, begin);
                        begin += PATH_BEGIN.Length;
                        SubPaths = IterateSubPaths(itemString.Substring(begin, end - begin));
                        end += PATH_END.Length;
                        RecurseName = itemString.Substring(end);
                        return;
                    }
                }
                Name = itemString;
                SubPaths = null;
                RecurseName = null;
            }

            public PathItem(string name, IEnumerable<string> subPaths, string recurseName)
            {
                Name = name;
                SubPaths = subPaths;
                RecurseName = recurseName;
            }

            /// <summary>
            /// Rebuilds the text form, so an item named Items with the sub path 0 prints as
            /// Items[0]; BuildPath joins these strings into the key used in the LRSItem.
            /// </summary>
            public override string ToString()
            {
                if (SubPaths == null)
                    return Name;

                StringBuilder sb = new StringBuilder(Name);
                sb.Append(PATH_BEGIN);
                foreach (string subPath in SubPaths)
                {
                    sb.Append(subPath);
                    sb.Append(PATH_ITEM_SEP);
                }
                // Drops the trailing ';', which an empty SubPaths list did not add.
                if (SubPaths.Any())
                    sb.Remove(sb.Length - PATH_ITEM_SEP.Length, PATH_ITEM_SEP.Length);
                sb.Append(PATH_END);
                sb.Append(RecurseName);
                return sb.ToString();
            }

            public static Converter<PathItem, string> StringConverter = delegate(PathItem item)
            {
                return item.ToString();
            };
        }

        /// <summary>
        /// Working state for one object reached while walking a path: PropPath is the path so far,
        /// PropObject is the object owning the current property, and ValueObject is the value read
        /// from it.
        /// </summary>
        private class ReflectionItem
        {
            public List<PathItem> PropPath;
            public object PropObject;
            public object ValueObject;

            public ReflectionItem(List<PathItem> propPath, object propObject, object valueObject)
            {
                // The path list is copied so that branches made from one entry, such as list
                // elements, can each change their last segment independently.
                PropPath = (propPath == null) ? new List<PathItem>() : new List<PathItem>(propPath);
                PropObject = propObject;
                ValueObject = valueObject;
            }

            public ReflectionItem(object obj)
                : this(null, null, obj)
            {
            }

            public ReflectionItem(ReflectionItem ri)
                : this(ri.PropPath, ri.PropObject, ri.ValueObject)
            {
            }

            /// <summary>
            /// Replaces the last segment's index part, turning Items with the index 2 into
            /// Items[2].
            /// </summary>
            public void SetLastSubPaths(IEnumerable<string> subPaths)
            {
                PropPath[PropPath.Count - 1] = new PathItem(PropPath[PropPath.Count - 1].Name, subPaths, PropPath[PropPath.Count - 1].RecurseName);
            }
        }

        private static readonly Converter<Type, string> CONV_TYPE_NAME = delegate(Type t)
        {
            return t.FullName;
        };

        private static readonly Converter<object, string> CONV_STRING = delegate(object obj)
        {
            return obj.ToString();
        };

        internal static void LoadProperties(object obj, LRSItem item, Recipe recipe, LangRes langRes)
        {
            if (recipe.Step == null)
                return;

            // Sorted with the default string comparer, which is the same order the BinarySearch
            // below relies on.
            string[] types = Array.ConvertAll<Type, string>(ReflectionUtils.GetTypes(obj), CONV_TYPE_NAME);
            Array.Sort(types);

            foreach (Step step in recipe.Step)
            {
                if (Array.BinarySearch(types, step.ClassName) >= 0)
                    LoadProperties(obj, item, step.Definition, langRes);
            }
        }

        private static void LoadProperties(object obj, LRSItem item, IEnumerable<DefinitionString> propDefs, LangRes langRes)
        {
            if (obj == null || item == null || propDefs == null)
                return;

            foreach (DefinitionString propPathDef in propDefs)
            {
                LoadProperty(obj, item, propPathDef, langRes);
            }
        }

        private static void LoadProperty(object obj, LRSItem destItem, DefinitionString propPathDef, LangRes langRes)
        {
            // Starts with one entry whose value is the root object; each segment then rewrites
            // this list.
            List<ReflectionItem> properties = new List<ReflectionItem>();
            properties.Add(new ReflectionItem(obj));

            List<PathItem> pathItems = new List<PathItem>(IteratePath(propPathDef.Value));
            int i = 0;
            // All segments except the last run without a destination item, so they only navigate.
            // The last one receives destItem and the definition's SkipEmpty flag and actually
            // writes; a definition like Text is a single segment and writes at once.
            for (; i < pathItems.Count - 1; i++)
                ProcessDefItem(pathItems[i], ref properties, null, langRes, false);

            ProcessDefItem(pathItems[i], ref properties, destItem, langRes, propPathDef.SkipEmpty);
        }

        private static void ProcessDefItem(PathItem defItem, ref List<ReflectionItem> properties, LRSItem destItem, LangRes langRes, bool skipEmpty)
        {
            // With brackets, the named property only navigates and the indexed elements receive
            // the values; without brackets, the named property itself is the target.
            ProcessDefItemName(defItem, properties, defItem.SubPaths == null ? destItem : null, langRes, skipEmpty);
            ProcessDefSubitems(defItem, ref properties, destItem, langRes, skipEmpty);
        }

        private static void ProcessDefItemName(PathItem defItem, List<ReflectionItem> properties, LRSItem destItem, LangRes langRes, bool skipEmpty)
        {
            if (string.IsNullOrEmpty(defItem.Name))
                return;

            // Walks backwards because failing or skipped entries are removed by index during the
            // loop.
            for (int j = properties.Count - 1; j >= 0; j--)
            {
                ReflectionItem ri = properties[j];
                ri.PropPath.Add(new PathItem(defItem.Name, null, null));
                // The previous value becomes the owner whose property is looked up next.
                ri.PropObject = ri.ValueObject;

                string errMsg;
                // Write access is required only on the segment that assigns values.
                PropertyInfo propInfo = GetProperty(ri.PropObject, defItem.Name, true, (destItem != null), out errMsg);
                if (errMsg == null)
                {
                    ri.ValueObject = propInfo.GetValue(ri.PropObject, null);

                    if (destItem == null)
                    {
                        // Objects the LangRes marks as not localizable are dropped here, so deeper
                        // segments never visit them.
                        if (!IsLRSable(ri.ValueObject, langRes))
                            properties.RemoveAt(j);
                    }
                    else
                    {
                        object objToView = GetObjectToView(destItem, defItem, ri, skipEmpty);
                        // A null result means the property is left as it is.
                        if (objToView != null)
                            SetValueToPropInfo(propInfo, ri.PropObject, objToView, null);
                    }
                }
                else
                {
                    LogWarn(errMsg, defItem, ri);
                    properties.RemoveAt(j);
                }
            }
        }

        private static void ProcessDefSubitems(PathItem defItem, ref List<ReflectionItem> properties, LRSItem destItem, LangRes langRes, bool skipEmpty)
        {
            if (defItem.SubPaths == null)
                return;

            List<string> subPaths = new List<string>(defItem.SubPaths);
            List<ReflectionItem> newProps = new List<ReflectionItem>();
            foreach (ReflectionItem ri in properties)
            {
                if (subPaths.Count == 0)
                    ProcessEmptyIndex(ri, defItem, newProps, destItem, langRes, skipEmpty);
                else
                    ProcessIndex(ri, subPaths, defItem, newProps, destItem, langRes, skipEmpty);
            }
            // The list is replaced by the elements found under the indexed property, so later
            // segments work on those elements. Entries whose value is not indexable drop out here.
            properties = newProps;
        }

        /// <summary>
        /// Handles empty brackets, where elements are addressed by position: Items[] on a list of
        /// three yields the paths Items[0] to Items[2].
        /// </summary>
        private static void ProcessEmptyIndex(ReflectionItem ri, PathItem defItem, List<ReflectionItem> newProps, LRSItem destItem, LangRes langRes, bool skipEmpty)
        {
            if (ri.ValueObject.GetType().GetInterface(typeof(IList).FullName) == null)
            {
                LogWarn("Property cannot be indexed because it doesn't implement IList interface.", defItem, ri);
                return;
            }

            IList list = (IList)ri.ValueObject;

            // A read-only list can still be navigated, but it is skipped with a warning when
            // values must be written.
            if ((destItem != null) && list.IsReadOnly)
            {
                LogWarn("Cannot set the IList values because the IList is read-only.", defItem, ri);
                return;
            }

            for (int k = 0; k < list.Count; k++)
            {
                ReflectionItem newRi = new ReflectionItem(ri.PropPath, ri.ValueObject, list[k]);
                newRi.SetLastSubPaths(new string[] { k.ToString() });

                // In the final segment, elements are written back through the list indexer and are
                // not kept for further segments.
                if (destItem == null)
                {
                    if (IsLRSable(newRi.ValueObject, langRes))
                        newProps.Add(newRi);
                }
                else
                {
                    object objToView = GetObjectToView(destItem, defItem, newRi, skipEmpty);
                    if (objToView != null)
                        list[k] = objToView;
                }
            }
        }

        /// <summary>
        /// Handles named index properties: for each element, the values of those properties form
        /// both the path key and the indexer arguments. With Columns[Name] and an element whose
        /// Name is colA, the path becomes Columns[colA], and the value is later set through the
        /// owner's Item indexer with that string.
        /// </summary>
        private static void ProcessIndex(ReflectionItem ri, List<string> defIndex, PathItem defItem, List<ReflectionItem> newProps, LRSItem destItem, LangRes langRes, bool skipEmpty)
        {
            if (ri.ValueObject.GetType().GetInterface(typeof(IEnumerable).FullName) == null)
            {
                LogWarn("Property cannot be indexed because it doesn't implement IEnumerable interface.", defItem, ri);
                return;
            }

            int k = 0;
            // A snapshot is walked, because setting an item through the indexer changes the list.
            foreach (object subObj in ((IEnumerable)ri.ValueObject).Cast<object>().ToArray())
            {
                object[] subIndex = new object[defIndex.Count];

                string errMessage = null;
                int m = 0;
                for (; m < defIndex.Count; m++)
                {
                    PropertyInfo subIndexInfo = GetProperty(subObj, defIndex[m], true, false, out errMessage);
                    if (errMessage != null)
                        break;
                    subIndex[m] = subIndexInfo.GetValue(subObj, null);
                    // An element without an index value, such as an unset Tag, cannot be keyed.
                    if (subIndex[m] == null)
                    {
                        errMessage = "The index value is null.";
                        break;
                    }
                }
                if (errMessage != null)
                {
                    // An element whose index cannot be read is logged and skipped; k still
                    // advances, so item numbers in later messages match positions.
                    LogWarn(
                        string.Format("Cannot create index by property '{0}' on item #{1}. {2}", defIndex[m], k, errMessage),
                        defItem, ri);
                    k++;
                    continue;
                }

                ReflectionItem newRi = new ReflectionItem(ri.PropPath, ri.ValueObject, subObj);
                newRi.SetLastSubPaths(Array.ConvertAll<object, string>(subIndex, CONV_STRING));

                if (destItem != null)
                {
                    // The indexer is chosen by the runtime types of the index values, so a string
                    // Name needs an Item indexer that takes a string.
                    Type[] indexTypeCodes = Type.GetTypeArray(subIndex);
                    PropertyInfo propInfo = GetProperty(newRi.PropObject, ITEM_PROPERTY, indexTypeCodes, false, true, out errMessage);
                    if (errMessage == null)
                    {
                        object objToView = GetObjectToView(destItem, defItem, newRi, skipEmpty);
                        if (objToView != null)
                            SetValueToPropInfo(propInfo, newRi.PropObject, objToView, subIndex);
                    }
                }
                // Localizable elements are collected in the final segment too, while an indexer
                // failure is only logged.
                if (errMessage != null)
                {
                    LogWarn(string.Format("Cannot set property value on item #{0}. {1}", k, errMessage), defItem, ri);
                }
                else if (IsLRSable(newRi.ValueObject, langRes))
                {
                    newProps.Add(newRi);
                }
                // Text after the closing bracket names a child collection of each element. That
                // collection is walked with the same index properties and the same recursion name,
                // to any depth: Items[Name]DropDownItems visits Items, their DropDownItems, those
                // items' DropDownItems and so on.
                if ((defItem.RecurseName != null) && (defItem.RecurseName.Length > 0))
                {
                    if (IsLRSrecurse(newRi.ValueObject, langRes))
                    {
                        List<ReflectionItem> subProps = new List<ReflectionItem>();
                        subProps.Add(new ReflectionItem(newRi));
                        // The recursive pass works on a copy so newRi is left untouched, and the
                        // elements it finds join this level's results.
                        ProcessDefItem(new PathItem(defItem.RecurseName, defItem.SubPaths, defItem.RecurseName),
                            ref subProps, destItem, langRes, skipEmpty);
                        newProps.AddRange(subProps);
                    }
                }

                k++;
            }
        }

        private static void SetValueToPropInfo(PropertyInfo propInfo, object o, object value, object[] index)
        {
            // In test mode inside a form, string values become a dot or gain a trailing star
            // depending on the mode. The Longest mode and non-string values pass through
            // unchanged.
            if (LRS._TestMode && LRS._TestModeInForm)
            {
                object testVal = value;
                switch (LRS._TestModeInfo.Mode)
                {
                    case LrsSystem.TestMode.eTestMode.Dot: 
                        if (value is String)
                            testVal = ".";
                        break;
                    case LrsSystem.TestMode.eTestMode.Star:
                        if (value is String)
                            testVal = value + "*";
                        break;
                    case LrsSystem.TestMode.eTestMode.Longest: break;
                }
                propInfo.SetValue(o, testVal, index);
            }
            else
            {
                // Outside test mode, an empty or whitespace string is replaced by what
                // LRS.GetDefaultValue returns for the Empty purpose.
                if (value is String && string.IsNullOrWhiteSpace((String)value))
                    propInfo.SetValue(o, LRS.GetDefaultValue(LRS.DefaultPurpose.Empty, (String)value), index);
                else
                    propInfo.SetValue(o, value, index);
            }
        }

        private static bool IsLRSable(object obj, LangRes langRes)
        {
            // With no LangRes, everything is localizable. Otherwise the PrimitiveBreak bit is
            // masked off and the rest must equal Yes exactly; non-components reach IsLrsable as
            // null.
            return (langRes == null) || ((langRes.IsLrsable(obj as IComponent) & ~LRSOption.PrimitiveBreak) == LRSOption.Yes);
        }

        private static bool IsLRSrecurse(object obj, LangRes langRes)
        {
            // Recursion is allowed unless all Break bits are set.
            return (langRes == null) || ((langRes.IsLrsable(obj as IComponent) & LRSOption.Break) != LRSOption.Break);
        }

        /// <summary>
        /// When the plain lookup finds several matches, for example a property hidden by one
        /// declared with new, the search is limited to members declared on the runtime type itself,
        /// public or not. The error reports the first of these that applies: not found, not
        /// readable when checkRead, not writable when checkWrite.
        /// </summary>
        private static PropertyInfo GetProperty(object obj, string name, Type[] paramTypes, bool checkRead, bool checkWrite, out string errMsg)
        {
            PropertyInfo propInfo = null;
            try
            {
                propInfo = obj.GetType().GetProperty(name, paramTypes);
            }
            catch (AmbiguousMatchException)
            {
                propInfo = obj.GetType().GetProperty(name,
                    BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                    null, null, paramTypes, null);
            }

            errMsg = (propInfo == null)
                ? "Property cannot be found or its index types do not match."
                : (checkRead && !propInfo.CanRead)
                    ? "Cannot get the property value - read access is required."
                    : (checkWrite && !propInfo.CanWrite)
                        ? "Cannot set the property value - write access is required."
                        : null;

            return propInfo;
        }

        private static PropertyInfo GetProperty(object obj, string name, bool checkRead, bool checkWrite, out string errMsg)
        {
            return GetProperty(obj, name, TYPE_INDEX_EMPTY, checkRead, checkWrite, out errMsg);
        }

        /// <summary>
        /// Finds the value to assign: the stored translation converted to the property's current
        /// type, a marked not-found string, or null to leave the property alone.
        /// </summary>
        private static object GetObjectToView(LRSItem item, PathItem defItem, ReflectionItem ri, bool skipEmpty)
        {
            // A null value is treated as an empty string, so it passes the IConvertible test and
            // is typed as string.
            if (ri.ValueObject == null)
                ri.ValueObject = string.Empty;

            if (ri.ValueObject.GetType().GetInterface(typeof(IConvertible).FullName) == null)
            {
                LogWarn("Cannot set the value - it doesn't implement IConvertible interface.", defItem, ri);
                return null;
            }

            // The key is the dotted path, such as Columns[colA].HeaderText, which matches the
            // property keys in the LRSItem.
            string path = BuildPath(ri.PropPath);

            // In debug save mode, the current value is recorded without overwriting an existing
            // one, with strings given the save-mode prefix; SkipEmpty leaves empty values out.
            if (CommonFlags.DEBUG && Singleton<LRS>.Instance.SAVEMODE)
            {
                string objStr = ((IConvertible)ri.ValueObject).ToString(CultureInfo.InvariantCulture);
                if (!skipEmpty || !string.IsNullOrEmpty(objStr))
                    item.SetValue(path, (ri.ValueObject is string ? LRS.SAVEMODE_PREFIX : "") + objStr, false);
            }

            string itemValue = item.GetValue(path);
            if (itemValue != null)
            {
                // Conversion uses the invariant culture; stored text that does not parse as the
                // property's type throws here.
                return Convert.ChangeType(itemValue, ri.ValueObject.GetType(), CultureInfo.InvariantCulture);
            }
            else
            {
                // An untranslated string gets the not-found prefix only once, because the
                // StartsWith test stops repeated loads from stacking prefixes.
                if (!skipEmpty && (ri.ValueObject is string) && !((string)ri.ValueObject).StartsWith(LRS.NOTFOUND))
                {
                    return LRS.NOTFOUND + (string)ri.ValueObject;
                }
            }
            return null;
        }

        private static void LogWarn(string message, PathItem defItem, ReflectionItem ri)
        {
            Log.Warn("{0}\nProperty '{1}' at '{2}'.", message, defItem.ToString(), BuildPath(ri.PropPath));
        }

        private static string BuildPath(List<PathItem> pathItems)
        {
            return string.Join(PATH_SEP, Array.ConvertAll<PathItem, string>(pathItems.ToArray(), PathItem.StringConverter));
        }

        private static IEnumerable<PathItem> IteratePath(string path)
        {
            // The split on the dot ignores brackets, so a dot inside brackets would split the
            // segment.
            foreach (string itemString in Iterator.IterateSubStrings(path, PATH_SEP))
                yield return new PathItem(itemString);
        }

        private static IEnumerable<string> IterateSubPaths(string paths)
        {
            // Empty brackets yield no sub paths, which callers read as positional indexing.
            if (string.IsNullOrEmpty(paths))
                yield break;

            foreach (string path in Iterator.IterateSubStrings(paths, PATH_ITEM_SEP))
                yield return path;
        }
        #endregion
    }
}
