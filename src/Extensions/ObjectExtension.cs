/*
 * Extension methods on any object for null guards, numeric and type checks, wrapping a value in a
 * sequence or array, building a readable identifier string from optional interfaces, cloning with
 * a cast, and forwarding lifecycle and call events to Log. Several of them accept a null receiver
 * and return a fixed value such as "NULL", false or null instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Linq;
using QUADATO.Harness.Common.Interfaces;

namespace QUADATO.Harness.Common.Extensions
{
    public static class ObjectExtension
    {
        /// <summary>
        /// Unlike calling ToString directly, a null receiver yields nullValue, "NULL" by default,
        /// instead of throwing.
        /// </summary>
        public static string ToStringEx(this object inputObject, string nullValue = "NULL")
        {
            return inputObject != null ? inputObject.ToString() : nullValue;
        }

        /// <summary>
        /// Throws ArgumentNullException without a parameter name; the overload below names the
        /// argument.
        /// </summary>
        public static void ThrowIfNull(this object inputObject)
        {
            // ReSharper disable once LocalVariableHidesMember
            if (inputObject == null)
            {
                throw new ArgumentNullException();
            }
        }

        public static void ThrowIfNull(this object inputObject, string objectName)
        {
            // ReSharper disable once LocalVariableHidesMember
            if (inputObject == null)
            {
                throw new ArgumentNullException(objectName);
            }
        }

        public static T AssertNotNull<T>(this T obj, string message = "Object is unexpectedly NULL") where T : class
        {
            return obj;
        }

        /// <summary>
        /// Boxed short, int, long, decimal, float and double count as numeric at once; any other
        /// non-null value, e.g. a byte or the string "12", counts only if its ToString text parses
        /// as a double in the current culture.
        /// </summary>
        public static bool IsNumeric(this object inputObject)
        {
            // DateTime is rejected before the parse attempt is ever made.
            if (inputObject == null || inputObject is DateTime)
            {
                return false;
            }

            if (inputObject is short || inputObject is int || inputObject is long || inputObject is decimal ||
                inputObject is float || inputObject is double)
            {
                return true;
            }

            // The parse result is discarded; only whether it throws matters, so "abc" lands in the
            // catch and returns false.
            try
            {
                // ReSharper disable once ReturnValueOfPureMethodIsNotUsed
                double.Parse(inputObject.ToString());
                return true;
                // ReSharper disable once EmptyGeneralCatchClause
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Yields no items for null and one item otherwise; being an iterator, the null check runs
        /// only when the result is enumerated.
        /// </summary>
        public static IEnumerable<TObject> Enumerate<TObject>(this TObject inputObject)
        {
            // ReSharper disable once LocalVariableHidesMember
            if (inputObject == null)
            {
                yield break;
            }

            yield return inputObject;
        }

        /// <summary>
        /// Returns a new deferred iterator over seq rather than seq itself, so the result cannot be
        /// cast back to the source's type; each enumeration walks seq again.
        /// </summary>
        public static IEnumerable<T> ReEnumerate<T>(this IEnumerable<T> seq)
        {
            foreach (T item in seq)
            {
                yield return item;
            }
        }

        /// <summary>
        /// Always a one-element array, even when item is null.
        /// </summary>
        public static T[] ToOneItemArray<T>(this T item)
        {
            return new[] { item };
        }

        ///<summary>
        /// Returns true if object is of the specified type
        ///</summary>
        public static bool IsOfType<T>(this object occ)
        {
            // False for null, since the is operator never matches null.
            return occ is T;
        }

        ///<summary>
        /// Returns true if object is of the specified type and it miwht be verified by the predicate
        ///</summary>
        public static bool IsOfType<T>(this object occ, Predicate<T> predicate)
        {
            // The && short-circuits, so predicate runs only on values that are T and the cast
            // cannot fail.
            return occ.IsOfType<T>() && predicate((T)occ);
        }

        ///<summary>
        /// Returns true if object is of the specified type and only this types (exact match)
        ///</summary>
        public static bool OfTypeExact<T>(this object occ)
        {
            // ReSharper disable once IsExpressionAlwaysTrue
            return (occ != null) && (occ.GetType() == typeof(T));
        }

        ///<summary>
        /// Returns true if object is of the specified type and only this types and it miwht be verified by the predicate
        ///</summary>
        public static bool OfTypeExact<T>(this object occ, Predicate<T> predicate)
        {
            // Matches only the exact runtime type: an instance of a class derived from T returns
            // false here but true from IsOfType.
            return occ.OfTypeExact<T>() && predicate((T)occ);
        }

        public static string GetTypeName(this object obj)
        {
            // Short type name without namespace; GetObjectIdentifier uses the full name instead.
            return obj == null ? "NULL" : obj.GetType().Name;
        }

        /// <summary>
        /// Builds a tab-separated description: the full type name first, then name, string ID, Guid
        /// ID and debugger text, each only if subject implements the matching interface, always in
        /// that order; e.g. a nameable object gives "Type: 'Ns.Cls'", a tab, then "Name: 'n'".
        /// </summary>
        public static string GetObjectIdentifier(this object subject)
        {
            if (subject == null)
            {
                return "NULL";
            }

            var idBuilder = new StringBuilder();

            idBuilder.Append("Type: '{0}'".FormatMe(subject.GetType().FullName));

            var named = subject as INameable;
            if (named != null)
            {
                idBuilder.Append("\t");
                idBuilder.Append("Name: '{0}'".FormatMe(named.Name));
            }

            var identifiable = subject as IIDentifiable;
            if (identifiable != null)
            {
                idBuilder.Append("\t");
                idBuilder.Append("ID: '{0}'".FormatMe(identifiable.ID));
            }

            var identifiableGuid = subject as IIdentifiableG;
            if (identifiableGuid != null)
            {
                idBuilder.Append("\t");
                // The "N" format writes the Guid as 32 hex digits without hyphens; this segment
                // also starts with a space after its tab.
                idBuilder.Append(" ID (guid): '{0}'".FormatMe(identifiableGuid.ID.ToString("N")));
            }

            var dbgDisplayble = subject as IDebuggerDisplayable;
            if (dbgDisplayble != null)
            {
                idBuilder.Append("\t");
                idBuilder.Append("{0}".FormatMe(dbgDisplayble.DebuggerDisplay));
            }
            return idBuilder.ToString();
        }

        public static T CloneAs<T>(this ICloneable obj) where T : class
        {
            // Returns null both when obj is null and when the clone is not a T, because of the ?.
            // operator and the as cast.
            return obj?.Clone() as T;
        }

        public static void LogConstructor(this object subject)
        {
            Log.CalledConstructor(subject);
        }

        public static void LogFinalizer(this object subject)
        {
            Log.CalledFinalizer(subject);
        }

        public static void LogDispose(this object subject)
        {
            Log.CalledDispose(subject);
        }

        /// <summary>
        /// Follows the Dispose(bool) pattern: true logs an explicit dispose, false logs a finalizer
        /// call.
        /// </summary>
        public static void LogDispose(this object subject, bool disposing)
        {
            if (disposing)
            {
                subject.LogDispose();
            }
            else
            {
                subject.LogFinalizer();
            }
        }

        public static void LogIDChanged(this IIDentifiable subject, string newID)
        {
            // Passes the current ID string before the change alongside the new one; the Guid
            // overload below passes the subject itself instead.
            Log.CalledIDChange(subject.ID, newID);
        }

        public static void LogIDChanged(this IIdentifiableG subject, Guid newID)
        {
            Log.CalledIDChange(subject, newID);
        }

        public static void LogMethodCall(this object subject, string methodName, params object[] args)
        {
            Log.CalledMethod(subject, methodName, args);
        }
    }
}
