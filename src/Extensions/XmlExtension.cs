using System;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

namespace QUADATO.Harness.Common.Extensions
{
    /// <summary>
    /// Extensions to convert between XmlElement and XElement and to read typed values from XML with
    /// a fallback default.
    /// </summary>
    public static class XmlExtension
    {
        /// <summary>
        ///     Converts Xml element from <a href="https://msdn.microsoft.com/en-us/library/system.xml.xmlelement(v=vs.110).aspx">
        ///         XmlElement</a> to <a href="https://msdn.microsoft.com/en-us/library/system.xml.linq.xelement(v=vs.110).aspx">
        ///         XElement</a>
        /// </summary>
        /// <param name="xmlElement">XmlElement to convert</param>
        /// <returns>
        ///     <a href="https://msdn.microsoft.com/en-us/library/system.xml.linq.xelement(v=vs.110).aspx">XElement</a>
        ///     from <a href="https://msdn.microsoft.com/en-us/library/system.xml.xmlelement(v=vs.110).aspx">XmlElement</a>
        /// </returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static XElement ToXElement(this XmlElement xmlElement)
        {
            if (xmlElement == null)
            {
                throw new ArgumentNullException(nameof(xmlElement));
            }
            // The node is imported into a new document and re-parsed from its text, so the result
            // shares nothing with the source.
            return XElement.Parse(new XmlDocument().ImportNode(xmlElement, true).OuterXml);
        }

        /// <summary>
        ///     Converts Xml element from <a href="https://msdn.microsoft.com/en-us/library/system.xml.linq.xelement(v=vs.110).aspx">
        ///         XElement</a> to <a href="https://msdn.microsoft.com/en-us/library/system.xml.xmlelement(v=vs.110).aspx">
        ///         XmlElement</a>
        /// </summary>
        /// <param name="xelement">XElement to convert</param>
        /// <returns>
        ///     <a href="https://msdn.microsoft.com/en-us/library/system.xml.xmlelement(v=vs.110).aspx">XmlElement</a>
        ///     from <a href="https://msdn.microsoft.com/en-us/library/system.xml.linq.xelement(v=vs.110).aspx">XElement</a>
        /// </returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static XmlElement ToXmlElement(this XElement xelement)
        {
            if (xelement == null)
            {
                throw new ArgumentNullException(nameof(xelement));
            }
            var doc = new XmlDocument();
            doc.LoadXml(xelement.ToString());
            return doc.DocumentElement;
        }


        /// <summary>
        ///     Converts XAttribute to System.Version
        /// </summary>
        /// <param name="xattribute">XAttribute to convert</param>
        /// <returns>Version from XAtribute</returns>
        public static Version ToVersion(this XAttribute xattribute)
        {
            // ReSharper disable once ConstantNullCoalescingCondition
            return xattribute?.Value.ToVersion(null);
        }

        /// <summary>
        ///     Converts XElement to System.Version
        /// </summary>
        /// <param name="xelement">XElement to convert</param>
        /// <returns>Version from XElement</returns>
        public static Version ToVersion(this XElement xelement)
        {
            // ReSharper disable once ConstantNullCoalescingCondition
            return xelement?.Value.ToVersion(null);
        }

        /// <summary>
        /// Text that is empty or not a valid version gives defaultValue instead of an exception.
        /// </summary>
        private static Version ToVersion(this string version, Version defaultValue)
        {
            if (!version.IsNullOrEmpty())
            {
                try
                {
                    return new Version(version);
                    // ReSharper disable once EmptyGeneralCatchClause
                }
                catch
                {
                }
            }
            return defaultValue;
        }

        // ReSharper disable once StyleCop.SA1600
        public static TResult GetValue<TResult>(this XAttribute attribute)
        {
            return attribute.GetValue(default(TResult));
        }

        // ReSharper disable once StyleCop.SA1600
        public static TResult GetValue<TResult>(this XAttribute attribute, TResult defaultValue)
        {
            // A missing attribute, or a value that cannot be converted, gives defaultValue.
            return attribute != null ? (TResult)attribute.Value.ChangeType(typeof(TResult), defaultValue) : defaultValue;
        }

        // ReSharper disable once StyleCop.SA1600
        public static TResult GetValue<TResult>(this XElement element)
        {
            return element.GetValue(default(TResult));
        }

        // ReSharper disable once StyleCop.SA1600
        public static TResult GetValue<TResult>(this XElement element, TResult defaultValue)
        {
            return element != null ? (TResult)element.Value.ChangeType(typeof(TResult), defaultValue) : defaultValue;
        }

        /// <summary>
        /// Converts with the invariant culture so values read the same on every locale; Version
        /// goes through its own parser because Convert.ChangeType does not handle it.
        /// </summary>
        private static object ChangeType(this string value, Type conversionType, object defaultValue)
        {
            // ReSharper disable once StyleCop.SA1305
            // ReSharper disable once PossibleNullReferenceException
            if (conversionType == typeof(Version))
            {
                // ReSharper disable once AssignNullToNotNullAttribute
                return value.ToVersion(null) ?? defaultValue;
            }
            try
            {
                var result = Convert.ChangeType(value, conversionType, CultureInfo.InvariantCulture);
                // Parsed dates are turned into UTC; a value parsed without a time zone is treated
                // as local time first.
                if (conversionType == typeof(DateTime))
                {
                    // ReSharper disable once PossibleInvalidCastException
                    result = ((DateTime)result).ToUniversalTime();
                }
                return result;
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch
            {
            }

            return defaultValue;
        }
    }
}
