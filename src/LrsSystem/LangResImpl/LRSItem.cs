/*
 * Holds one resource entry: an ID, a primary value, and an optional set of named property values.
 * The property dictionary is created only when the first property is added. A null or empty
 * property name addresses the primary value in HasProperty, GetValue, SetValue and IsEmpty.
 */
using System.Collections.Generic;

namespace QUADATO.Harness.Common.LrsSystem.LangResImpl
{
    public class LRSItem
    {
        /// <summary>
        /// A shared empty dictionary whose key and value collections are returned when no property
        /// exists, so Properties and Values never return null.
        /// </summary>
        private static readonly LRSDictionary<string> PROP_VALS_EMPTY = new LRSDictionary<string>(0);

        private string _id;
        private string _value;
        private LRSDictionary<string> _propVals;

        public LRSItem()
        {
        }

        public LRSItem(string iD)
        {
            _id = iD;
        }

        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public Dictionary<string, string>.KeyCollection Properties
        {
            get { return _propVals != null ? _propVals.Keys : PROP_VALS_EMPTY.Keys; }
        }

        public Dictionary<string, string>.ValueCollection Values
        {
            get { return _propVals != null ? _propVals.Values : PROP_VALS_EMPTY.Values; }
        }

        public bool HasProperty(string property)
        {
            if (string.IsNullOrEmpty(property))
                return _value != null;
            else
                return _propVals != null && _propVals.ContainsKey(property);
        }

        public string GetValue(string property)
        {
            if (string.IsNullOrEmpty(property))
                return _value;
            else
                return HasProperty(property) ? _propVals[property] : null;
        }

        /// <summary>
        /// With overwrite false, an existing value is kept and only missing ones are filled. A null
        /// value removes an existing property only when overwrite is true and is otherwise ignored.
        /// </summary>
        public void SetValue(string property, string value, bool overwrite)
        {
            if (string.IsNullOrEmpty(property))
            {
                if (overwrite || _value == null)
                    _value = value;
            }
            else
            {
                bool has = HasProperty(property);
                if (value == null)
                {
                    if (has & overwrite)
                        _propVals.Remove(property);
                }
                else if (has)
                {
                    if (overwrite)
                        _propVals[property] = value;
                }
                else
                {
                    if (_propVals == null)
                        _propVals = new LRSDictionary<string>();

                    _propVals.Add(property, value);
                }
            }
        }

        /// <summary>
        /// Null and empty strings both count as empty, for the primary value and for properties
        /// alike.
        /// </summary>
        public bool IsEmpty(string property)
        {
            return string.IsNullOrEmpty(GetValue(property));
        }
    }
}
