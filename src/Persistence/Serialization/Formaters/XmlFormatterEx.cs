/*
 * Converts object graphs to and from XML, choosing each node's layout from the serialization mode
 * of its registered class info. SaveObject walks an object recursively and writes it as an element
 * or attribute. GetObject reads the same shapes back, passing the current class info down so a
 * child tag can resolve as a member of its parent. Both methods share the inherited reader xr,
 * writer xw and classDefs. They also share two conventions: an empty NullValue_ element for null,
 * and a derivedType attribute holding the qualifier of a tag. GenerateTypeXmlSafeName is a
 * separate helper that builds tag-safe names from CLR types.
 */
namespace QUADATO.Harness.Common.Persistence.Serialization.Formaters {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Linq;
	using System.Xml;
	using System.IO;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Text;
	using System.Text.RegularExpressions;
    using QUADATO.Harness.Common.Exceptions;
    using QUADATO.Harness.Common.Extensions;
    using QUADATO.Harness.Common.Persistence.Reflection;
    using QUADATO.Harness.Common.Persistence.Serialization.SpecialID;

    public class XmlFormatterEx : XmlFormatter
    {
        /// <summary>
        /// Tag of the empty element written for a null object. GetObject returns null as soon as it
        /// sees this tag, so a null list item keeps its position.
        /// </summary>
        private const string NULL_VALUE_TAG_NAME = "NullValue_";
        /// <summary>
        /// Attribute holding the qualifier part of a tag name. On reading, its value replaces any
        /// tag prefix as the namespace passed to class lookup.
        /// </summary>
        private const string DERIVED_TYPE_ATTRIBUTE_NAME = "derivedType";

        public XmlFormatterEx()
        {

        }

        /// <summary>
        /// Generates CLR type with resolved namespace (if nested) name, ignoring fully qualified name in the assembly
        /// replaces all wrong DOM Tag names charaters
        /// e.g. Ns.MyType_of_Ns.OtherClass
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        internal static String GenerateTypeXmlSafeName(Type type)
        {
            // Appends "_in_<declaring name>" for each enclosing type, innermost first. For C
            // nested in B nested in A this gives "_in_B_in_A".
            Func<Type, string> getNestedTypePath = (processedType) =>
            {
                StringBuilder nameBuilder = new StringBuilder();
                while (processedType.IsNested)
                {
                    nameBuilder.AppendFormat("_in_{0}", processedType.DeclaringType.Name);
                    processedType = processedType.DeclaringType;
                }
                return nameBuilder.ToString();
            };

            // For Inner nested in Outer in namespace Ns this gives "Ns.Inner_in_Outer". A generic
            // type's Name keeps its arity suffix, as in "List`1".
            String name = String.Format("{0}.{1}{2}", type.Namespace, type.Name, getNestedTypePath(type));

            // The pattern matches every allowed character (ASCII letters, digits, underscore,
            // hyphen, dot) and deletes it. What remains is exactly the disallowed characters, such
            // as the backtick from "List`1".
            String invalidCharacters = Regex.Replace(name, @"(([A-Z]|_|[a-z]|[0-9]|-|\.))", String.Empty);

            // Each disallowed character is then removed everywhere in the name, so
            // "System.Collections.Generic.List`1" becomes "System.Collections.Generic.List1".
            for (int i = 0; i < invalidCharacters.Length; i++)
            {
                var @char = invalidCharacters[i];
                name = name.Replace(@char.ToString(), String.Empty);
            }

            if (type.IsGenericType)
            {
                StringBuilder genericParametersTypeNames = new StringBuilder();

                genericParametersTypeNames.AppendFormat("{0}_of_", name);

                Type[] genericArguments = type.GetGenericArguments();

                foreach (Type genericArgumentType in genericArguments)
                {
                    // Argument names are built by the same method, so nested generic arguments
                    // carry their own "_of_" and "_and_" parts.
                    genericParametersTypeNames.AppendFormat("{0}_and_", GenerateTypeXmlSafeName(genericArgumentType));
                }

                string genericNameParameters = genericParametersTypeNames.ToString();

                // Cuts only the separator after the last argument, because that one ends the
                // string. Dictionary<string,int> becomes
                // "System.Collections.Generic.Dictionary2_of_System.String_and_System.Int32".
                return genericNameParameters.Remove(genericNameParameters.LastIndexOf("_and_"));
            }
            else
            {
                return name;
            }
        }

        /// <summary>
        /// Reads one node and returns its value. name reports the member name, or else the class
        /// tag name, which callers use to set the member or key the table. keyID reports the list
        /// key attribute when present.
        /// </summary>
        protected override object GetObject(ClassSerializationInfo parentInfo, out string name, out string keyID)
        {
            keyID = null;
            string childKeyID = null;

            ClassSerializationInfo classInfo = null;
            MemberSerializationInfo memberInfo = null;
            // jumps to the enclosing tag
            XmlNodeType nt = ReadToData(true);

            // Gets the tag name
            name = xr.LocalName;
            // Matched before any lookup, so the null marker needs no registered class.
            if (name == NULL_VALUE_TAG_NAME)
            {
                return null;
            }
            string xmlns = null;
            // Splits a "prefix:tag" name; the prefix becomes the qualifier passed to GetClassInfo
            // together with the bare tag.
            int idx = name.IndexOf(':');
            if (idx != -1)
            {
                xmlns = name.Substring(0, idx);
                name = name.Substring(idx + 1);
            }

            // The derivedType attribute overrides any prefix. MoveToElement puts the reader back
            // on the element so later attribute scans start from the first attribute.
            if (nt == XmlNodeType.Element && xr.MoveToAttribute(DERIVED_TYPE_ATTRIBUTE_NAME))
            {
                xmlns = xr.Value;
                xr.MoveToElement();
            }

            // find corresponding class info (nb: member info wins over class info)
            if (parentInfo != null)
            {
                // Only a child of a known parent can resolve as a member; a top-level tag is
                // resolved by class lookup alone.
                memberInfo = parentInfo.GetMemberInfo(name);
            }

            classInfo = classDefs.GetClassInfo(memberInfo, name, xmlns);

            // Something went wrong!
            if (nt == XmlNodeType.EndElement)
            {
                // Reaching an end tag here means no child node was left to read, and null is
                // returned.
                return null;
            }

            if (classInfo == null)
            {
                // A member was not found, so it's maybe a class...
                // see if this type is registered as a member in the parent type, has difference with above as it may find base type
                if (parentInfo != null)
                {
                    // Asks the parent which type stands behind an unknown tag, which can find a
                    // base type the direct lookup missed.
                    classInfo = classDefs.GetClassInfo(parentInfo.RequestMissingType(name));
                }

                if (classInfo == null)
                {
                    string ownerType = parentInfo != null ? parentInfo.TargetType.ToString() : "<None>";
                    Errors.InvalidResource("No Type or Member was registered for XML tag '{0}', child of tag representing class {1}", xr.LocalName, ownerType);
                }
            }
            else
            {
                // then the name of the member is regarded as the name of this class
                name = memberInfo != null ? name : classInfo.TagName;
            }

            // get the list key attribute, if any
            string keyAttrib = classInfo.KeyPropertyName;
            // With no class-specific key property, the formatter-wide default name is used;
            // SaveObject always writes list keys under that default name.
            if (keyAttrib == null || keyAttrib == String.Empty)
            {
                keyAttrib = defaultListKeyAttrib;
            }

            SerializeMode smode = classInfo.SerializationMode;
            XmlNodeType xt = xr.NodeType;

            // Element nodes carry their value as content or as child tags. Attribute nodes occur
            // when a parent's attribute loop recursed into this method while positioned on one of
            // its attributes.
            switch (xt)
            {
                case XmlNodeType.Element:

                    // get the list key attribute, if any
                    if (xr.MoveToAttribute(keyAttrib))
                    {
                        // Returned to the caller through keyID; the reader goes back to the
                        // element before content is read.
                        keyID = xr.Value;
                        xr.MoveToElement();
                    }
                    
                    string stringMemberName = null;

                    switch (smode)
                    {
                        case SerializeMode.OwnSerialize:

                            {
                                object obj = classInfo.CreateInstance();
                                IOwnSerialize ownSerialize = obj as IOwnSerialize;
                                if (ownSerialize != null)
                                {
                                    // jumps to the next node like List
                                    ReadToData(false);
                                    // Base64 content is decoded 50 bytes at a time into the buffer
                                    // and collected in the stream until ReadContentAsBase64
                                    // returns 0. BinDeser then gets the whole payload as one
                                    // array.
                                    byte[] data = new byte[1000];
                                    int count = 0;
                                    using (MemoryStream ms = new MemoryStream())
                                    {
                                        while ((count = xr.ReadContentAsBase64(data, 0, 50)) > 0)
                                        {
                                            ms.Write(data, 0, count);
                                        }
                                        ms.Position = 0;
                                        ownSerialize.BinDeser(ms.ToArray());
                                    }
                                    // Steps the reader off the node where decoding stopped, so the
                                    // caller's next ReadToData starts after this element.
                                    xr.Read();
                                }

                                return obj;
                            }

                        case SerializeMode.Text:

                            {
                                string tmp = null;
                                // "<Tag/>" and "<Tag></Tag>" both give an empty string, and a text
                                // child gives its value. Any other first child leaves tmp null,
                                // which CreateObject receives as is.
                                if (xr.IsEmptyElement || ReadToData(false) == XmlNodeType.EndElement)
                                {
                                    tmp = String.Empty;
                                }
                                else if (xr.NodeType == XmlNodeType.Text)
                                {
                                    tmp = xr.Value;
                                }
                                // Consumes the current node so the element is finished when
                                // control returns to the caller.
                                xr.Read();
                                return classInfo.CreateObject(tmp);
                            }

                        case SerializeMode.List:

                            {
                                // BeforeDeserialize runs on the empty list and AfterDeserialize
                                // runs once every item is added.
                                IList list = (IList)classInfo.CreateInstance();

                                ICustomSerializable custSer = list as ICustomSerializable;

                                if (custSer != null)
                                {
                                    custSer.BeforeDeserialize();
                                }

                                // An empty element has no items and no closing tag to skip, so the
                                // list is returned empty.
                                if (!xr.IsEmptyElement)

                                {
                                    // jumps to the next node
                                    ReadToData(false);
                                    // Each pass reads one item element by recursing with this
                                    // list's class info as parent, then ReadToData moves to the
                                    // next item or the closing tag. A NullValue_ item comes back
                                    // as null and is still added.
                                    while (xr.NodeType != XmlNodeType.EndElement)
                                    {
                                        // this should always be an element
                                        if (xr.NodeType != XmlNodeType.Element)
                                        {
                                            Errors.InvalidResource("XmlFormatter out of sync");
                                        }
                                        object obj = GetObject(classInfo, out stringMemberName, out childKeyID);
                                        list.Add(obj);

                                        // jumps to the next node
                                        ReadToData(false);
                                    }
                                    // jumps to the next node
                                    xr.Read();
                                }
                                if (custSer != null)
                                {
                                    custSer.AfterDeserialize();
                                }

                                return list;
                            }

                        case SerializeMode.KeyedList:

                            {
                                // Children alternate key element then value element, matching
                                // SaveObject, which writes the key and then the value for every
                                // entry.
                                IDictionary dictionary = (IDictionary)classInfo.CreateInstance();
                                if (!xr.IsEmptyElement)
                                {
                                    // jumps to the next node
                                    ReadToData(false);
                                    while (xr.NodeType != XmlNodeType.EndElement)
                                    {
                                        object key = GetObject(classInfo);
                                        // jumps to the next node
                                        ReadToData(false);
                                        object value = GetObject(classInfo);
                                        // jumps to the next node
                                        ReadToData(false);
                                        dictionary[key] = value;
                                    }
                                }
                                return dictionary;
                            }

                        case SerializeMode.Tuple:

                            {
                                // Items are gathered in document order and given to CreateObject
                                // under the ordered-items key, the same key SaveObject reads them
                                // from.
                                IDictionary dict = new ListDictionary();
                                IList list = new List<object>();

                                if (!xr.IsEmptyElement)
                                {
                                    // jumps to the next node
                                    while (ReadToData(false) == XmlNodeType.Element)
                                    {
                                        // read the child
                                        object obj = GetObject(classInfo, out stringMemberName, out childKeyID);
                                        list.Add(obj);
                                    }
                                }
                                dict.Add(TupleFactory.ORDERED_ITEMS_KEY, list);
                                return classInfo.CreateObject(dict);
                            }

                        case SerializeMode.MemberTable:

                            {

                                // Collects members as name/value pairs keyed by the name each
                                // recursive call reports, then lets CreateObject build the object
                                // from that table.
                                IDictionary dictionary = new ListDictionary();

                                if (xr.HasAttributes)
                                {
                                    while (xr.MoveToNextAttribute())
                                    {
                                        // The key attribute and derivedType describe the element
                                        // itself, not a member, so they are skipped. Every other
                                        // attribute is read by a recursive call that takes the
                                        // Attribute branch below.
                                        if (xr.LocalName != defaultListKeyAttrib && xr.LocalName != DERIVED_TYPE_ATTRIBUTE_NAME)
                                        {
                                            object obj = GetObject(classInfo, out stringMemberName, out childKeyID);
                                            dictionary[stringMemberName] = obj;
                                        }
                                    }
                                    // Returns from the last attribute to the element so
                                    // IsEmptyElement and child reading apply to the element again.
                                    xr.MoveToElement();
                                }

                                if (!xr.IsEmptyElement)
                                {
                                    while (ReadToData(false) == XmlNodeType.Element)
                                    {
                                        // Read the child
                                        object obj = GetObject(classInfo, out stringMemberName, out childKeyID);
                                        // Add it to the hash
                                        dictionary[stringMemberName] = obj;
                                    }
                                }

                                return classInfo.CreateObject(dictionary);
                            }

                        case SerializeMode.Normal:

                            {
                                // The instance exists before any member is read. Attribute members
                                // are set first and child elements next, each through
                                // SetMemberValue with the member name the recursive call reports.
                                object obj = classInfo.CreateInstance();

                                if (obj is ICustomSerializable)
                                {
                                    ((ICustomSerializable)obj).BeforeDeserialize();
                                }

                                if (xr.HasAttributes)
                                {
                                    while (xr.MoveToNextAttribute())
                                    {
                                        if (xr.LocalName != defaultListKeyAttrib && xr.LocalName != DERIVED_TYPE_ATTRIBUTE_NAME)
                                        {
                                            object value = GetObject(classInfo, out stringMemberName, out childKeyID);
                                            classInfo.SetMemberValue(obj, stringMemberName, value, true);
                                        }
                                    }
                                    xr.MoveToElement();
                                }

                                if (!xr.IsEmptyElement)
                                {
                                    while (ReadToData(false) == XmlNodeType.Element)
                                    {
                                        // read the next node
                                        object value = GetObject(classInfo, out stringMemberName, out childKeyID);
                                        classInfo.SetMemberValue(obj, stringMemberName, value, true);
                                    }
                                }

                                if (obj is ICustomSerializable)
                                {
                                    ((ICustomSerializable)obj).AfterDeserialize();
                                }

                                return obj;
                            }
                    }
                    break;

                case XmlNodeType.Attribute:

                    // Only Text-mode values can come from attributes; the raw attribute string is
                    // parsed by CreateObject.
                    if (smode == SerializeMode.Text)
                    {
                        return classInfo.CreateObject(xr.Value);
                    }

                    Errors.InvalidResource("Encountered unparsable XML attribute '{0}' of class {1}, Type {2} is registered, but not for parsing."
                        , name, parentInfo.TargetType, classInfo.TargetType);

                    break;
            }
            return null;
        }

        /// <summary>
        /// Opens an element and, for a qualified tag, records the qualifier in derivedType so
        /// GetObject can resolve the same class.
        /// </summary>
        protected void WriteStartElement(string name, string actualType = null)
        {
            xw.WriteStartElement(name);
            if (actualType != null)
            {
                xw.WriteAttributeString(DERIVED_TYPE_ATTRIBUTE_NAME, actualType);
            }
        }

        /// <summary>
        /// isAttribOverride forces a Text value into an attribute, nameOverride replaces the
        /// computed tag, and listKeyValue is written as the default key attribute of the element.
        /// </summary>
        protected override void SaveObject(MemberSerializationInfo info, object obj, bool isAttribOverride, string nameOverride, object listKeyValue)
        {
            // dealing with nulls is a little bit tricky: basically an element in a list cannot be empty nor #NULL so we add a 
            // ERRRR TAG containing one member that is represented by the same tag actually. This is kludgy: should probably be
            // replaced by an XSD validation step, in which name-collisions for one type are not tolerated.
            if (obj == null)
            {
                // A null attribute member is simply omitted. Any other null becomes an empty
                // NullValue_ element that GetObject reads back as null.
                if (info == null || !info.XmlAttribute)
                {
                    xw.WriteStartElement(NULL_VALUE_TAG_NAME);
                    xw.WriteEndElement();
                }
                return;
            }

            // find out its class name and if its registered
            ClassSerializationInfo classInfo = classDefs.GetClassInfo(obj.GetType());
            if (classInfo == null)
            {
                // An unregistered type writes nothing at all, not even a null marker.
                return;
            }

            // see if its a special case which is not "normal"
            SerializeMode mode = classInfo.SerializationMode;
            string tag = null;
            // adding type qualification to tag name
            string xmlns = null;

            if (nameOverride != null)
            {
                // overrides can only occur from list-key entries
                tag = mode != SerializeMode.Text ? nameOverride : nameOverride.TrimStart('@');
            }
            else
            {
                // GetTagName yields either "T" or "Q" + delimiter + "T". The second form writes
                // element T with derivedType="Q".
                string[] tagNames = classInfo.GetTagName(info, obj).Split(ClassSerializationInfo._typeDelimiter);
                tag = tagNames.Length > 1 ? tagNames[1] : tagNames[0];
                // do not store xml namespce, when not targeting derived member
                xmlns = tagNames.Length > 1 ? tagNames[0] : null;
            }

            // The non-Normal branches write this converted data; the Normal branch reads members
            // from obj directly.
            object objectData = classInfo.GetSerializableData(obj);
            // The path splits here depending on serialisation type
            if (mode == SerializeMode.OwnSerialize)
            {
                // OwnSerialize matches none of the later mode checks, so the element is written
                // only here, with the bytes as base64 content.
                IOwnSerialize ownSerialize = obj as IOwnSerialize;
                if (ownSerialize != null)
                {
                    WriteStartElement(tag, xmlns);
                    byte[] array = ownSerialize.BinSer();
                    xw.WriteBase64(array, 0, array.Length);
                    xw.WriteEndElement();
                }
            }

            if (mode == SerializeMode.Normal)
            {
                WriteStartElement(tag, xmlns);

                // for custom serialized classes create an event
                ICustomSerializable custSerializable = obj as ICustomSerializable;
                if (custSerializable != null)
                {
                    custSerializable.BeforeSerialize();
                }

                // CreatePersistableID uses this as the owner of the values written for this
                // object's members; the deferred loop below sets it again after each child.
                PreviousLevelObject = obj;

                // to make key-class-values persistently accessible (kind of a hack)
                if (listKeyValue != null)
                {
                    // The key attribute is written before any child element, because XmlWriter
                    // accepts attributes only before element content.
                    SaveObject(null, listKeyValue, true, defaultListKeyAttrib, null);
                }

                // regular tags: all public fields and props
                ArrayList stuff = new ArrayList();
                // Text members marked as attributes are written at once, while attributes are
                // still allowed. Every other member is queued as a member/value pair, such as [m1,
                // v1, m2, v2], which the next loop reads at i = 0 and i = 2.
                foreach (MemberSerializationInfo member in classInfo.Members)
                {
                    if (custSerializable == null || !member.ShouldAskForSer || custSerializable.ShouldSerialize(member.Target.Name))
                    {
                        ClassSerializationInfo memberInfo = classDefs.GetClassInfo(member.GetTargetType().FullName);
                        object val = classInfo.GetMemberValue(obj, member.Name);
                        if (member.XmlAttribute && memberInfo.SerializationMode == SerializeMode.Text)
                        {
                            // A null attribute value writes nothing here, because of the null
                            // check at the top of SaveObject.
                            SaveObject(member, val);
                        }
                        else
                        {
                            stuff.Add(member);
                            stuff.Add(val);
                        }
                    }
                }
                // that must happen in a separate loop: can't mess with reader/writer
                for (int i = 0; i < stuff.Count; i += 2)
                {
                    // Null element members are skipped, so unlike list items they leave no
                    // NullValue_ tag and keep the instance's default value on reading.
                    if (stuff[i + 1] != null)
                    {
                        // Reset before each child, because a child written in Normal mode sets
                        // PreviousLevelObject to itself.
                        PreviousLevelObject = obj;
                        SaveObject((MemberSerializationInfo)stuff[i], stuff[i + 1]);
                    }
                }

                xw.WriteEndElement();
                if (custSerializable != null)
                {
                    custSerializable.AfterSerialize();
                }
            }

            else if (objectData != null)
            {
                if (mode == SerializeMode.KeyedList || mode == SerializeMode.MemberTable)
                {
                    IDictionary keyValuePairs = (IDictionary)objectData;
                    WriteStartElement(tag, xmlns);

                    if (mode == SerializeMode.KeyedList)
                    {
                        // Every entry becomes two elements. A null value becomes a NullValue_
                        // element, so keys and values stay paired for the reader.
                        foreach (DictionaryEntry item in keyValuePairs)
                        {
                            // Always serialized as element
                            SaveObject(null, item.Key);
                            // Always serialized as element
                            SaveObject(null, item.Value);
                        }
                    }
                    else
                    {
                        // save attributes
                        foreach (DictionaryEntry keyValuePair in keyValuePairs)
                        {
                            object value = keyValuePair.Value;
                            if (value != null) // null values are not saved
                            {
                                // Member table keys must be strings. Keys starting with "@" become
                                // attributes named without the "@", and they are written in this
                                // first pass because attributes must precede child elements.
                                string key = (string)keyValuePair.Key;
                                if (key.StartsWith("@"))
                                {
                                    SaveObject(null, value, true, key.Substring(1), null);
                                }
                            }
                        }

                        // then save elements
                        foreach (DictionaryEntry keyValuePair in keyValuePairs)
                        {
                            object value = keyValuePair.Value;
                            if (value != null) // null values are not saved
                            {
                                string key = (string)keyValuePair.Key;
                                if (!key.StartsWith("@"))
                                {
                                    // Remaining non-null entries become child elements tagged with
                                    // their key through nameOverride.
                                    SaveObject(null, value, false, key, null);
                                }
                            }
                        }
                    }

                    xw.WriteEndElement();
                }
                else if (mode == SerializeMode.Text)
                {
                    string tmpStr;
                    // Goes to an attribute when the caller forces it or the member is declared as
                    // an XML attribute; otherwise it becomes an element with text content.
                    if (isAttribOverride || (info != null && info.XmlAttribute))
                    {
                        // origin attribute -> warranty attribute
                        tmpStr = (string)objectData;
                        if (info != null && info.SpecialIDSer)
                        {
                            // CreatePersistableID gets the string, the tag and the owner object
                            // set by the enclosing Normal branch.
                            tmpStr = SpecialIDSerializerManager.CreatePersistableID(tmpStr, tag, this.PreviousLevelObject);
                        }
                        xw.WriteAttributeString(tag, tmpStr);
                    }
                    else
                    {
                        WriteStartElement(tag, xmlns);
                        if (listKeyValue != null)
                        {
                            // Written right after the start tag, before the text content, as
                            // XmlWriter requires for attributes.
                            SaveObject(null, listKeyValue, true, defaultListKeyAttrib, null);
                        }

                        tmpStr = (string)objectData;
                        if (info != null && info.SpecialIDSer)
                        {
                            tmpStr = SpecialIDSerializerManager.CreatePersistableID(tmpStr, tag, this.PreviousLevelObject);
                        }
                        xw.WriteString(tmpStr);
                        xw.WriteEndElement();
                    }
                }
                else if (mode == SerializeMode.Tuple)
                {
                    // Items are taken from the ordered-items entry, which is the same key
                    // GetObject fills when reading a tuple.
                    IList orderedList = (IList)((IDictionary)objectData)[TupleFactory.ORDERED_ITEMS_KEY];
                    WriteStartElement(tag, xmlns);
                    if (listKeyValue != null)
                    {
                        SaveObject(null, listKeyValue, true, defaultListKeyAttrib, null);
                    }
                    foreach (object item in orderedList)
                    {
                        SaveObject(null, item); // Always serialized as element
                    }
                    xw.WriteEndElement();
                }
                else if (mode == SerializeMode.List)
                {
                    WriteStartElement(tag, xmlns);
                    if (listKeyValue != null)
                    {
                        SaveObject(null, listKeyValue, true, defaultListKeyAttrib, null);
                    }

                    IList list = (IList)objectData;
                    ICustomSerializable customSerializable = list as ICustomSerializable;
                    if (customSerializable != null)
                    {
                        customSerializable.BeforeSerialize();
                    }

                    for (int i = 0; i < list.Count; i++)
                    {
                        // Null items are written as NullValue_ elements because info is null here,
                        // so item positions survive a round trip.
                        SaveObject(null, list[i]); // Always serialized as element
                    }
                    xw.WriteEndElement();

                    if (customSerializable != null)
                    {
                        // AfterSerialize runs only after the closing tag is written, so it cannot
                        // change what was serialized.
                        customSerializable.AfterSerialize();
                    }
                }
            }
        }
    }
}
