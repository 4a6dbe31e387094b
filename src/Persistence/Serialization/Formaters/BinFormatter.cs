namespace QUADATO.Harness.Common.Persistence.Serialization.Formaters
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Linq;
	using System.Runtime.Serialization;
	using System.Runtime.InteropServices;
    using QUADATO.Harness.Common.Exceptions;
    using QUADATO.Harness.Common.Extensions;
    using QUADATO.Harness.Common.Persistence.Reflection;


    /// <summary>
    /// Compact binary formatter. Each value is written as its tag string followed by a
    /// mode-specific payload, and classes are looked up in the shared
    /// ClassSerializationInfoCollection.
    /// </summary>
    public class BinFormatter : System.Runtime.Serialization.IFormatter
	{
        protected BinaryReader _binaryReader;
        protected BinaryWriter _binaryWriter;
        protected ClassSerializationInfoCollection _classDefs;

        public BinFormatter() :base()
		{
            _classDefs = ClassSerializationInfoCollection.Instance;
        }

        #region IFormatter Partial Implementation

        /// <summary>
        /// Binder, Context and SurrogateSelector are not used. Setters ignore their value and
        /// getters return defaults.
        /// </summary>
        public SerializationBinder Binder
        { get { return null; } set { ; } }
        
        public StreamingContext Context
        { get { return new StreamingContext(); } set { ; } }
        
        public ISurrogateSelector SurrogateSelector
        { get { return null; } set { ; } }

		#endregion

		#region Serialization methods

		public object Deserialize(Stream stream)
		{
			BinaryReader reader = new BinaryReader(stream);
			return(Deserialize(reader));
		}

		public object Deserialize(BinaryReader reader)
		{
			_binaryReader = reader;

			// The top-level value has no parent, so its class is found from the tag alone.
			return GetObject(null, null, out _);
		}

		/// <summary>
		/// Flushes so that buffered bytes reach the stream. The writer is not disposed, so the
		/// stream stays open for the caller.
		/// </summary>
		public void Serialize(Stream stream, object graph)
		{
			_binaryWriter = new BinaryWriter(stream);
			this.Serialize(_binaryWriter, graph);
			_binaryWriter.Flush();
		}

		public void Serialize(BinaryWriter writer, object graph)
		{
			_binaryWriter = writer;
			SaveObject(null, graph);
		}

		/// <summary>
		/// Nulls and unregistered types produce no bytes at all, not even a tag. Any count written
		/// by the caller must leave them out.
		/// </summary>
		unsafe protected void SaveObject(MemberSerializationInfo info, object obj)
		{
			if (obj == null)
			{
				return;
			}

			// find out its class name info
			ClassSerializationInfo classInfo = _classDefs.GetClassInfo(obj.GetType());
			if (classInfo == null)
			{
				return;
			}

			// see if its a special case which is not "normal"
			SerializeMode mode = classInfo.SerializationMode;
            // adding type qualification to tag name
			string tag = classInfo.GetTagName(info, obj);
			object objectData = obj;

			// the part of serialization relevant to normal classes
			if (mode == SerializeMode.Normal)

			{
				_binaryWriter.Write(tag);

				ICustomSerializable custSerializable = obj as ICustomSerializable;

				// The member count is written before the members. It must count exactly the
				// members the loop below writes, namely those that are non-null and allowed by
				// ShouldSerialize, or the reader will read the wrong number of values.
				int count = 0;

				if (custSerializable != null)
				{
					custSerializable.BeforeSerialize();
					foreach (MemberSerializationInfo member in classInfo.Members)
					{
						if (classInfo.GetMemberValue(obj, member.Name) != null)
						{
							if (!member.ShouldAskForSer || custSerializable.ShouldSerialize(member.Target.Name))
							{
								count++;
							}
						}
					}
				}
				else 
				{
					foreach (MemberSerializationInfo member in classInfo.Members)
					{
						if (classInfo.GetMemberValue(obj, member.Name) != null)
						{
							count++;
						}
					}
				}

				//We take the count of actual nummber of members that needs to be serialized.
				_binaryWriter.Write(count);

				// regular tags: all public fields and props
				foreach (MemberSerializationInfo member in classInfo.Members)
				{
					// GetMemberValue is called again here. A getter that returns a different value
					// on the second call would break the agreement with the count.
					object val = classInfo.GetMemberValue(obj, member.Name);
					if (val != null)
					{
						if (custSerializable == null || !member.ShouldAskForSer || custSerializable.ShouldSerialize(member.Target.Name))
						{
							SaveObject(member, val);
						}
					}
				}

				if (custSerializable != null)
				{
					custSerializable.AfterSerialize();
				}
			}
				// but serialization of all others differs
			else if (objectData != null)
			{
				// Hash and TableHash are special cases for List because attributes and elements need to be handled
				if (mode == SerializeMode.KeyedList || mode == SerializeMode.MemberTable)
				{
					// A member table is written as the dictionary of its members.
					IDictionary keyValuePairs = (IDictionary)classInfo.GetSerializableData(objectData);

					_binaryWriter.Write(tag);
					// The entry count is followed by alternating key and value records. An entry
					// with a null value writes nothing, so the count leaves it out.
					_binaryWriter.Write(keyValuePairs.Values.Cast<object>().Count(value => value != null));
					foreach (DictionaryEntry item in keyValuePairs)
					{
						if (item.Value != null)
						{
							SaveObject(null, item.Key);
							SaveObject(null, item.Value);
						}
					}
				}
				else if (mode == SerializeMode.OwnSerialize)
				{
					var ownSerialize = obj as IOwnSerialize;

					if (ownSerialize != null)
					{
						_binaryWriter.Write(tag);
						var bytes = ownSerialize.BinSer();
						// A length prefix lets the reader take exactly this payload back with
						// ReadBytes.
						_binaryWriter.Write(bytes.Length);
						_binaryWriter.Write(bytes);
					}
				}
				else if (mode == SerializeMode.Text)
				{
					_binaryWriter.Write(tag);

					// With a registered parser the value is stored as length-prefixed bytes.
					// Without one it is written as a raw primitive, and the reader must resolve
					// the same type to read it back.
					if (classInfo.ObjectParser != null)
					{
						// All serializig types registered have to be string convertible. If an object statically converts to this type, 
						// fro example an object to SerializableObject is predefined to convert to LightObject, when the more specific is serialized,
						// the more general has to be loaded. There is no safe way why other types than more or equally general types that are registred
						// and thus contain a serializer as well could convert from binary data that represent LightObject to this one, except if 
						// designing some very awful format, which would not be practical at all. Moreover types could change and data should remain
						// compatible till README is fixed or file rewritten, when a serializer has to be changed.
						var binary = classInfo.ObjectParser.GetBinaryData(objectData);
						_binaryWriter.Write(binary.Length);
						_binaryWriter.Write(binary);
					}
					else
					{
						Write(obj.GetType(), objectData);
					}
				}
				else if (mode == SerializeMode.List)
				{
					_binaryWriter.Write(tag);

					IList list = (IList)objectData;
					ICustomSerializable custSerializable = list as ICustomSerializable;

					if (custSerializable != null)
					{
						custSerializable.BeforeSerialize();
					}

					// Null items write no record, so the count leaves them out.
					_binaryWriter.Write(list.Cast<object>().Count(item => item != null));
					for (int i = 0; i < list.Count; i++)
					{
						if(list[i] != null)
						{
							SaveObject(null, list[i]); //Always serialized as element
						}
					}

					if (custSerializable != null)
					{
						custSerializable.AfterSerialize();
					}
				}
				else if (mode == SerializeMode.Array)

				{
					// Copies the array's memory as raw bytes. This assumes a blittable element
					// type whose managed layout matches Marshal.SizeOf. For example, an int[3]
					// writes 3 after the tag and then 12 bytes.
					Array array = (Array)objectData;
					int elemSize = Marshal.SizeOf(classInfo.TargetType.GetElementType());
					GCHandle obj_pointer;
					byte* obj_bytes;
					int obj_size;

					_binaryWriter.Write(tag);
					_binaryWriter.Write(array.Length);

					obj_size = array.Length * elemSize;
					// The array is pinned so the GC cannot move it while it is read through the
					// pointer.
					obj_pointer = GCHandle.Alloc(objectData, GCHandleType.Pinned);
					obj_bytes = (byte*)obj_pointer.AddrOfPinnedObject();

					for (int i = 0; i < obj_size; i++)
					{
						_binaryWriter.Write(obj_bytes[i]);
					}

					obj_pointer.Free();
				}
			}
		}

		// might become public, if needed for writing simple objects like bools, ints, etc.
		void Write(Type t, object val)
		{
			if (t.IsEnum)
			{
				// This is a little scandalous...but I don't feel like handling the 8 cases reliably!
				Write(Enum.GetUnderlyingType(t), val);
			}
			else if (t == typeof(int))
			{
				_binaryWriter.Write((int)val);
			}
			else if (t == typeof(long))
			{
				_binaryWriter.Write((long)val);
			}
			else if (t == typeof(double))
			{
				_binaryWriter.Write((double)val);
			}
			else if (t == typeof(float))
			{
				_binaryWriter.Write((float)val);
			}
			else if (t == typeof(decimal))
			{
				_binaryWriter.Write((decimal)val);
			}
			else if (t == typeof(short))
			{
				_binaryWriter.Write((short)val);
			}
			else if (t == typeof(ushort))
			{
				_binaryWriter.Write((ushort)val);
			}
			else if (t == typeof(uint))
			{
				_binaryWriter.Write((uint)val);
			}
			else if (t == typeof(ulong))
			{
				_binaryWriter.Write((ulong)val);
			}
			else if (t == typeof(byte))
			{
				_binaryWriter.Write((byte)val);
			}
			else if (t == typeof(sbyte))
			{
				_binaryWriter.Write((sbyte)val);
			}
			else if (t == typeof(bool))
			{
				_binaryWriter.Write((bool)val);
			}
			else if (t == typeof(string))
			{
				// BinaryWriter writes strings with a length prefix. A null becomes an empty string
				// and is read back as "".
				_binaryWriter.Write((val == null) ? "" : (string)val);
			}
			else if (t == typeof(char))
			{
				_binaryWriter.Write((char)val);
			}
			else if (t == typeof(DateTime))
			{
				// Stored as a Windows file time, a 64-bit value in UTC, and restored by
				// FromFileTime as local time.
				_binaryWriter.Write(((DateTime)val).ToFileTime());
			}
		}

		/// <summary>
		/// Reads one tag and its payload. parentInstance is used to detect removed-field ghosts,
		/// and name returns the member name the tag maps to.
		/// </summary>
		unsafe protected object GetObject(ClassSerializationInfo parentInfo, object parentInstance, out string name)
		{
			ClassSerializationInfo classInfo = null;
			MemberSerializationInfo memberInfo = null;
			
			try
			{
				// Running out of data at a tag boundary is reported and yields a null value rather
				// than an exception.
				name = _binaryReader.ReadString();
			}
			catch (EndOfStreamException e)

			{
				RedPillMod.Fail("dev.user", "You should really delete invalid parts, specially those with null deserializer. " + e, false);
				name = null;
				return null;
			}

			string xmlns = null;
            #region derived fields
		    // A "qualifier:name" tag carries the derived type qualifier. The part before the colon
		    // is used as the namespace for the class lookup.
		    int idx = name.IndexOf(ClassSerializationInfo._typeDelimiter);
            if (idx != -1)
            {
                xmlns = name.Substring(0, idx);
                name = name.Substring(idx + 1);
            }
            #endregion

            // First lets try to match parentInfo type with removed field name, parentInfo can be null
            if (parentInfo != null)
            {
                // A parent that keeps removed fields resolves the tag through its removed-field
                // table. The member is then built from the recorded name and type, so old data can
                // still be consumed; a tag that is no removed field names a current member.
                IWithRemovedFieldsGhost ghost = parentInstance as IWithRemovedFieldsGhost;
                RemovedSerializedFieldInfo removedFieldInfo = ghost?.RemovedFieldHandler.RemovedFields.TryGet(name);
                if (removedFieldInfo != null)
                {
                    memberInfo = new MemberSerializationInfo(removedFieldInfo.SerializedFieldName, removedFieldInfo.SerializedType);
                }
                else 
                {
                    memberInfo = parentInfo.GetMemberInfo(name);
                }
            }

			classInfo = _classDefs.GetClassInfo(memberInfo, name, xmlns);

            // Be carefull here when deserializing a type just given by tag
            if (classInfo == null && parentInfo == null)
            {
                classInfo = _classDefs.GetClassInfo(name);
            }

			if (classInfo == null)
			{
				if (parentInfo != null)
				{
					classInfo = _classDefs.GetClassInfo(parentInfo.RequestMissingType(name));
				}

				if (classInfo == null)
				{
					string ownerType = (parentInfo != null) ? parentInfo.TargetType.ToString() : "<None>";
					Errors.InvalidResource("No Type or Member was registered for XML tag '{0}', child of tag representing class {1}", name, ownerType);
				}
			}

			// If no class was found and InvalidResource returns, classInfo is still null and this
			// dereference fails.
			SerializeMode mode = classInfo.SerializationMode;
			string memberName = null;

			switch (mode)
			{
				case SerializeMode.OwnSerialize:

					{
						object instanceObject = classInfo.CreateInstance();
						var ownSerialize = instanceObject as IOwnSerialize;

						if (ownSerialize != null)
						{
							// The length prefix is checked against the remaining stream before
							// allocating, so a corrupt length fails with EndOfStreamException.
							var length = _binaryReader.ReadInt32();
							EnsureAvailable(length);
							var bytes = _binaryReader.ReadBytes(length);
							ownSerialize.BinDeser(bytes);
						}

						return instanceObject;
					}

				case SerializeMode.Text:

					{
						// Elements are serialized as strings
						if (classInfo.ObjectParser != null)
						{
							var length = _binaryReader.ReadInt32();
							EnsureAvailable(length);
							return classInfo.ObjectParser.DecodeObject(_binaryReader.ReadBytes(length));
						}
						else
						{
							// The writer wrote the value by its own type, which the tag names: a
							// qualifier when it differs from the member's declared type (a nullable
							// or changed-type member), else the member's type. classInfo was
							// resolved from that tag.
							return Read(classInfo.TargetType);
						}
					}

				case SerializeMode.List:

					{
						// The count comes from the stream and must equal the number of item
						// records that follow.
						int count = _binaryReader.ReadInt32();
						IList list = (IList)classInfo.CreateInstance();

						ICustomSerializable custSerializable = list as ICustomSerializable;

						if (custSerializable != null)
						{
							custSerializable.BeforeDeserialize();
						}

						// The children are either HashTables, Single elements or more complex Classes,
						// so we look ahead
						for (int i = 0; i < count; i++)
						{
							object obj = GetObject(classInfo, list, out memberName);
							list.Add(obj);
						}

						if (custSerializable != null)
						{
							custSerializable.AfterDeserialize();
						}
						return list;
					}

				case SerializeMode.Array:
					{
						// Read the array length
						int count = _binaryReader.ReadInt32();
						Type elementType = classInfo.TargetType.GetElementType();
						int elementSize = Marshal.SizeOf(elementType);
						// Computed in long so that a large count cannot overflow. For example,
						// 300,000,000 doubles is 2,400,000,000 bytes, which exceeds int.MaxValue.
						long byteLength = (long)count * elementSize;
						// Checked before Array.CreateInstance so that a corrupt count fails before
						// allocating.
						EnsureAvailable(byteLength);
						Array array = Array.CreateInstance(elementType, count);
						// Read all the bytes, to create a (presumably) new array
						GCHandle arrayHandle = GCHandle.Alloc(array, GCHandleType.Pinned);

						// The handle is freed in finally so the array is not left pinned if a read
						// throws.
						try
						{
							byte* arrayBytes = (byte*)arrayHandle.AddrOfPinnedObject();
							for (long i = 0; i < byteLength; i++)
							{
								arrayBytes[i] = _binaryReader.ReadByte();
							}
						}
						finally
						{
							arrayHandle.Free();
						}

						return array;
					}

				case SerializeMode.KeyedList:
				case SerializeMode.MemberTable:

					{
						// A keyed list is its own dictionary. A member table is read into the
						// dictionary of its members that SaveObject wrote, and CreateObject turns
						// that back into the object; for a keyed list it returns the dictionary.
						IDictionary dictionary = mode == SerializeMode.KeyedList
							? (IDictionary)classInfo.CreateInstance()
							: new System.Collections.Specialized.ListDictionary();

                        int count = _binaryReader.ReadInt32();
						for (int i = 0; i < count; i++)
						{
							// Keys and values are read with no parent class info, so each is
							// resolved from its own tag. A repeated key overwrites the earlier
							// entry.
							object key = GetObject(null, dictionary, out memberName);
							object value = GetObject(null, dictionary, out memberName);
							dictionary[key] = value;
						}

						return classInfo.CreateObject(dictionary);
					}

				case SerializeMode.Normal:

					{
						object instanceObject = classInfo.CreateInstance();

						if (instanceObject is ICustomSerializable)
						{
							((ICustomSerializable)instanceObject).BeforeDeserialize();
						}

						int count = _binaryReader.ReadInt32();
						for (int i = 0; i < count; i++)
						{
							// read the next node
							object value = GetObject(classInfo, instanceObject, out memberName);
							// Members are matched by the name returned for each record, not by
							// position, so member order in the stream does not matter.
							classInfo.SetMemberValue(instanceObject, memberName, value);
						}

						if (instanceObject is ICustomSerializable)
						{
							((ICustomSerializable)instanceObject).AfterDeserialize();
						}
						return instanceObject;
					}
			}
			return null;
		}

		/// <summary>
		/// Throws EndOfStreamException for a negative count, or for a count larger than what
		/// remains in a seekable stream. On non-seekable streams only the sign is checked.
		/// </summary>
		private void EnsureAvailable(long byteCount)
		{
			Stream stream = _binaryReader.BaseStream;
			if (byteCount < 0 || (stream.CanSeek && byteCount > stream.Length - stream.Position))
			{
				throw new EndOfStreamException();
			}
		}

		/// <summary>
		/// Mirror of Write: the same type must be given here as when writing. Unlisted types
		/// consume nothing and return null.
		/// </summary>
		private object Read(Type t)
		{
			if (t.IsEnum)
			{
				// This is a little scandalous...but I don't feel like handling the 8 cases reliably!
				return Enum.ToObject(t, Read(Enum.GetUnderlyingType(t)));
			}
			else if (t == typeof(int))
			{
				return _binaryReader.ReadInt32();
			}
			else if (t == typeof(long))
			{
				return _binaryReader.ReadInt64();
			}
			else if (t == typeof(double))
			{
				return _binaryReader.ReadDouble();
			}
			else if (t == typeof(float))
			{
				return _binaryReader.ReadSingle();
			}
			else if (t == typeof(decimal))
			{
				return _binaryReader.ReadDecimal();
			}
			else if (t == typeof(short))
			{
				return _binaryReader.ReadInt16();
			}
			else if (t == typeof(ushort))
			{
				return _binaryReader.ReadUInt16();
			}
			else if (t == typeof(uint))
			{
				return _binaryReader.ReadUInt32();
			}
			else if (t == typeof(ulong))
			{
				return _binaryReader.ReadUInt64();
			}
			else if (t == typeof(byte))
			{
				return _binaryReader.ReadByte();
			}
			else if (t == typeof(sbyte))
			{
				return _binaryReader.ReadSByte();
			}
			else if (t == typeof(bool))
			{
				return _binaryReader.ReadBoolean();
			}
			else if (t == typeof(string))
			{
				return _binaryReader.ReadString();
			}
			else if (t == typeof(char))
			{
				return _binaryReader.ReadChar();
			}
			else if (t == typeof(DateTime))
			{
				return DateTime.FromFileTime(_binaryReader.ReadInt64());
			}
			return null;
		}

		#endregion
	}
}
