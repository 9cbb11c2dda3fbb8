// Stands in for the SmartFox client's data serializer: binary form of SFSObject/SFSArray, classes as objects {$C: class name, $F: fields}, turned back into the class by GetClass.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Sfs2X.Entities.Data;
using Sfs2X.Util;

namespace Sfs2X.Protocol.Serialization
{
	public class DefaultSFSDataSerializer
	{
		private static readonly DefaultSFSDataSerializer instance = new DefaultSFSDataSerializer();
		private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
		public const string ClassKey = "$C", FieldsKey = "$F";

		public static DefaultSFSDataSerializer Instance
		{
			get { return instance; }
		}

		public ByteArray Object2Binary(ISFSObject obj)
		{
			return Write(new SFSDataWrapper(SFSDataType.SFS_OBJECT, obj));
		}

		public ISFSObject Binary2Object(ByteArray data)
		{
			return (ISFSObject)Read(data, SFSDataType.SFS_OBJECT);
		}

		public ByteArray Array2Binary(ISFSArray array)
		{
			return Write(new SFSDataWrapper(SFSDataType.SFS_ARRAY, array));
		}

		public ISFSArray Binary2Array(ByteArray data)
		{
			return (ISFSArray)Read(data, SFSDataType.SFS_ARRAY);
		}

		/// <summary>
		/// BinaryWriter writes little-endian, with 32-bit counts and lengths and -1 for a null
		/// string. The SmartFox client writes big-endian, with 16-bit counts for objects and arrays
		/// and 16-bit string lengths, so bytes made here do not match those a SmartFox server sends
		/// or reads.
		/// </summary>
		private ByteArray Write(SFSDataWrapper wrapper)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true))
				{
					WriteValue(writer, wrapper);
				}
				return new ByteArray(stream.ToArray());
			}
		}

		private object Read(ByteArray data, SFSDataType expected)
		{
			using (MemoryStream stream = new MemoryStream(data.Bytes))
			using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8))
			{
				SFSDataWrapper wrapper = ReadValue(reader);
				if (wrapper.Type != expected)
				{
					throw new InvalidDataException("Binary data holds " + wrapper.Type + ", expected " + expected);
				}
				return wrapper.Data;
			}
		}

		// ------------------------------------------------------------------ writing

		private static void WriteString(BinaryWriter writer, string value)
		{
			if (value == null)
			{
				writer.Write(-1);
				return;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			writer.Write(bytes.Length);
			writer.Write(bytes);
		}

		private static void WriteValue(BinaryWriter writer, SFSDataWrapper wrapper)
		{
			object data = wrapper.Data;
			SFSDataType type = data == null ? SFSDataType.NULL : wrapper.Type;
			if (type == SFSDataType.CLASS)
			{
				// A class travels as an object {$C: class name, $F: {field: value}}, as the server reads it.
				WriteValue(writer, new SFSDataWrapper(SFSDataType.SFS_OBJECT, ToClassObject(data)));
				return;
			}
			writer.Write((byte)type);
			switch (type)
			{
				case SFSDataType.NULL:
					break;
				case SFSDataType.BOOL:
					writer.Write(Convert.ToBoolean(data));
					break;
				case SFSDataType.BYTE:
					writer.Write(Convert.ToByte(data));
					break;
				case SFSDataType.SHORT:
					writer.Write(Convert.ToInt16(data));
					break;
				case SFSDataType.INT:
					writer.Write(Convert.ToInt32(data));
					break;
				case SFSDataType.LONG:
					writer.Write(Convert.ToInt64(data));
					break;
				case SFSDataType.FLOAT:
					writer.Write(Convert.ToSingle(data));
					break;
				case SFSDataType.DOUBLE:
					writer.Write(Convert.ToDouble(data));
					break;
				case SFSDataType.UTF_STRING:
					WriteString(writer, (string)data);
					break;
				case SFSDataType.BYTE_ARRAY:
				{
					byte[] bytes = data is ByteArray ? ((ByteArray)data).Bytes : (byte[])data;
					writer.Write(bytes.Length);
					writer.Write(bytes);
					break;
				}
				case SFSDataType.BOOL_ARRAY:
				case SFSDataType.SHORT_ARRAY:
				case SFSDataType.INT_ARRAY:
				case SFSDataType.LONG_ARRAY:
				case SFSDataType.FLOAT_ARRAY:
				case SFSDataType.DOUBLE_ARRAY:
				case SFSDataType.UTF_STRING_ARRAY:
				{
					Array array = (Array)data;
					SFSDataType elementType = ElementTypeOf(type);
					writer.Write(array.Length);
					foreach (object element in array)
					{
						if (elementType == SFSDataType.UTF_STRING)
						{
							WriteString(writer, (string)element);
						}
						else
						{
							// Element tags are known from the array tag, so only the payload is written.
							WritePrimitive(writer, elementType, element);
						}
					}
					break;
				}
				case SFSDataType.SFS_ARRAY:
				{
					ISFSArray array = (ISFSArray)data;
					writer.Write(array.Size());
					for (int i = 0; i < array.Size(); i++)
					{
						WriteValue(writer, array.GetWrappedElementAt(i));
					}
					break;
				}
				case SFSDataType.SFS_OBJECT:
				{
					ISFSObject obj = (ISFSObject)data;
					string[] keys = obj.GetKeys();
					writer.Write(keys.Length);
					foreach (string key in keys)
					{
						WriteString(writer, key);
						WriteValue(writer, obj.GetData(key));
					}
					break;
				}
			}
		}

		private static void WritePrimitive(BinaryWriter writer, SFSDataType type, object value)
		{
			switch (type)
			{
				case SFSDataType.BOOL: writer.Write(Convert.ToBoolean(value)); break;
				case SFSDataType.SHORT: writer.Write(Convert.ToInt16(value)); break;
				case SFSDataType.INT: writer.Write(Convert.ToInt32(value)); break;
				case SFSDataType.LONG: writer.Write(Convert.ToInt64(value)); break;
				case SFSDataType.FLOAT: writer.Write(Convert.ToSingle(value)); break;
				case SFSDataType.DOUBLE: writer.Write(Convert.ToDouble(value)); break;
			}
		}

		private static SFSDataType ElementTypeOf(SFSDataType arrayType)
		{
			switch (arrayType)
			{
				case SFSDataType.BOOL_ARRAY: return SFSDataType.BOOL;
				case SFSDataType.SHORT_ARRAY: return SFSDataType.SHORT;
				case SFSDataType.INT_ARRAY: return SFSDataType.INT;
				case SFSDataType.LONG_ARRAY: return SFSDataType.LONG;
				case SFSDataType.FLOAT_ARRAY: return SFSDataType.FLOAT;
				case SFSDataType.DOUBLE_ARRAY: return SFSDataType.DOUBLE;
				default: return SFSDataType.UTF_STRING;
			}
		}

		private static ISFSObject ToClassObject(object obj)
		{
			SFSObject fields = new SFSObject();
			foreach (FieldInfo field in GetSerializableFields(obj.GetType()))
			{
				fields.Put(field.Name, Wrap(field.GetValue(obj)));
			}
			SFSObject result = new SFSObject();
			result.PutUtfString(ClassKey, obj.GetType().FullName);
			result.PutSFSObject(FieldsKey, fields);
			return result;
		}

		/// <summary>Gives a plain value of a class field its type tag.</summary>
		private static SFSDataWrapper Wrap(object value)
		{
			if (value == null) return new SFSDataWrapper(SFSDataType.NULL, null);
			if (value is SFSDataWrapper) return (SFSDataWrapper)value;
			if (value is bool) return new SFSDataWrapper(SFSDataType.BOOL, value);
			if (value is byte) return new SFSDataWrapper(SFSDataType.BYTE, value);
			if (value is short) return new SFSDataWrapper(SFSDataType.SHORT, value);
			if (value is int) return new SFSDataWrapper(SFSDataType.INT, value);
			if (value is long) return new SFSDataWrapper(SFSDataType.LONG, value);
			if (value is float) return new SFSDataWrapper(SFSDataType.FLOAT, value);
			if (value is double) return new SFSDataWrapper(SFSDataType.DOUBLE, value);
			if (value is string) return new SFSDataWrapper(SFSDataType.UTF_STRING, value);
			if (value is Enum) return new SFSDataWrapper(SFSDataType.INT, Convert.ToInt32(value));
			if (value is ushort || value is sbyte) return new SFSDataWrapper(SFSDataType.INT, Convert.ToInt32(value));
			if (value is uint) return new SFSDataWrapper(SFSDataType.LONG, Convert.ToInt64(value));
			if (value is ByteArray) return new SFSDataWrapper(SFSDataType.BYTE_ARRAY, value);
			if (value is byte[]) return new SFSDataWrapper(SFSDataType.BYTE_ARRAY, new ByteArray((byte[])value));
			if (value is ISFSObject) return new SFSDataWrapper(SFSDataType.SFS_OBJECT, value);
			if (value is ISFSArray) return new SFSDataWrapper(SFSDataType.SFS_ARRAY, value);
			if (value is SerializableSFSType) return new SFSDataWrapper(SFSDataType.CLASS, value);
			if (value is IDictionary)
			{
				SFSObject obj = new SFSObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					obj.Put(Convert.ToString(entry.Key, CultureInfo.InvariantCulture), Wrap(entry.Value));
				}
				return new SFSDataWrapper(SFSDataType.SFS_OBJECT, obj);
			}
			if (value is IEnumerable)
			{
				SFSArray array = new SFSArray();
				foreach (object element in (IEnumerable)value)
				{
					array.Add(Wrap(element));
				}
				return new SFSDataWrapper(SFSDataType.SFS_ARRAY, array);
			}
			throw new InvalidOperationException("Cannot serialise a value of type " + value.GetType().FullName);
		}

		private static List<FieldInfo> GetSerializableFields(Type type)
		{
			List<FieldInfo> result = new List<FieldInfo>();
			HashSet<string> names = new HashSet<string>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsNotSerialized || typeof(Delegate).IsAssignableFrom(field.FieldType) || !names.Add(field.Name))
					{
						continue;
					}
					result.Add(field);
				}
			}
			return result;
		}

		// ------------------------------------------------------------------ reading

		private static string ReadString(BinaryReader reader)
		{
			int length = reader.ReadInt32();
			if (length < 0)
			{
				return null;
			}
			return Encoding.UTF8.GetString(reader.ReadBytes(length));
		}

		private static SFSDataWrapper ReadValue(BinaryReader reader)
		{
			SFSDataType type = (SFSDataType)reader.ReadByte();
			switch (type)
			{
				case SFSDataType.NULL:
					return new SFSDataWrapper(type, null);
				case SFSDataType.BOOL:
					return new SFSDataWrapper(type, reader.ReadBoolean());
				case SFSDataType.BYTE:
					return new SFSDataWrapper(type, reader.ReadByte());
				case SFSDataType.SHORT:
					return new SFSDataWrapper(type, reader.ReadInt16());
				case SFSDataType.INT:
					return new SFSDataWrapper(type, reader.ReadInt32());
				case SFSDataType.LONG:
					return new SFSDataWrapper(type, reader.ReadInt64());
				case SFSDataType.FLOAT:
					return new SFSDataWrapper(type, reader.ReadSingle());
				case SFSDataType.DOUBLE:
					return new SFSDataWrapper(type, reader.ReadDouble());
				case SFSDataType.UTF_STRING:
					return new SFSDataWrapper(type, ReadString(reader));
				case SFSDataType.BYTE_ARRAY:
					return new SFSDataWrapper(type, new ByteArray(reader.ReadBytes(reader.ReadInt32())));
				case SFSDataType.BOOL_ARRAY:
				{
					bool[] array = new bool[reader.ReadInt32()];
					for (int i = 0; i < array.Length; i++) array[i] = reader.ReadBoolean();
					return new SFSDataWrapper(type, array);
				}
				case SFSDataType.SHORT_ARRAY:
				{
					short[] array = new short[reader.ReadInt32()];
					for (int i = 0; i < array.Length; i++) array[i] = reader.ReadInt16();
					return new SFSDataWrapper(type, array);
				}
				case SFSDataType.INT_ARRAY:
				{
					int[] array = new int[reader.ReadInt32()];
					for (int i = 0; i < array.Length; i++) array[i] = reader.ReadInt32();
					return new SFSDataWrapper(type, array);
				}
				case SFSDataType.LONG_ARRAY:
				{
					long[] array = new long[reader.ReadInt32()];
					for (int i = 0; i < array.Length; i++) array[i] = reader.ReadInt64();
					return new SFSDataWrapper(type, array);
				}
				case SFSDataType.FLOAT_ARRAY:
				{
					float[] array = new float[reader.ReadInt32()];
					for (int i = 0; i < array.Length; i++) array[i] = reader.ReadSingle();
					return new SFSDataWrapper(type, array);
				}
				case SFSDataType.DOUBLE_ARRAY:
				{
					double[] array = new double[reader.ReadInt32()];
					for (int i = 0; i < array.Length; i++) array[i] = reader.ReadDouble();
					return new SFSDataWrapper(type, array);
				}
				case SFSDataType.UTF_STRING_ARRAY:
				{
					string[] array = new string[reader.ReadInt32()];
					for (int i = 0; i < array.Length; i++) array[i] = ReadString(reader);
					return new SFSDataWrapper(type, array);
				}
				case SFSDataType.SFS_ARRAY:
				{
					SFSArray array = new SFSArray();
					int count = reader.ReadInt32();
					for (int i = 0; i < count; i++) array.Add(ReadValue(reader));
					return new SFSDataWrapper(type, array);
				}
				case SFSDataType.SFS_OBJECT:
				{
					SFSObject obj = new SFSObject();
					int count = reader.ReadInt32();
					for (int i = 0; i < count; i++)
					{
						string key = ReadString(reader);
						obj.Put(key, ReadValue(reader));
					}
					return new SFSDataWrapper(type, obj);
				}
				default:
					throw new InvalidDataException("Unknown type tag " + (int)type);
			}
		}

		/// <summary>A class object read back ({$C, $F}) as an instance of its class; any other value as it is.</summary>
		public static object ToClass(object value)
		{
			ISFSObject o = value as ISFSObject;
			if (o == null || !o.ContainsKey(ClassKey))
			{
				return value;
			}
			string className = o.GetUtfString(ClassKey);
			Type type = FindType(className);
			if (type == null)
			{
				throw new InvalidDataException("Class not found: " + className);
			}
			object obj = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true)
				: RuntimeHelpers.GetUninitializedObject(type);
			ISFSObject values = o.GetSFSObject(FieldsKey);
			foreach (FieldInfo field in GetSerializableFields(type))
			{
				if (values.ContainsKey(field.Name))
				{
					field.SetValue(obj, ConvertTo(values.GetData(field.Name).Data, field.FieldType));
				}
			}
			return obj;
		}

		private static Type FindType(string name)
		{
			lock (typeCache)
			{
				Type type;
				if (typeCache.TryGetValue(name, out type))
				{
					return type;
				}
				type = Type.GetType(name);
				if (type == null)
				{
					foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
					{
						type = assembly.GetType(name);
						if (type != null)
						{
							break;
						}
					}
				}
				if (type != null)
				{
					typeCache[name] = type;
				}
				return type;
			}
		}

		/// <summary>Turns a value read back into the declared type of the field it belongs to.</summary>
		private static object ConvertTo(object value, Type target)
		{
			if (value == null)
			{
				return target.IsValueType ? Activator.CreateInstance(target) : null;
			}
			value = ToClass(value);
			if (target.IsInstanceOfType(value))
			{
				return value;
			}
			if (target.IsEnum)
			{
				return Enum.ToObject(target, value);
			}
			if (target == typeof(byte[]) && value is ByteArray)
			{
				return ((ByteArray)value).Bytes;
			}
			if (value is ISFSArray || (value is Array && !(value is string)))
			{
				List<object> elements = new List<object>();
				if (value is ISFSArray)
				{
					ISFSArray array = (ISFSArray)value;
					for (int i = 0; i < array.Size(); i++) elements.Add(array.GetElementAt(i));
				}
				else
				{
					foreach (object element in (Array)value) elements.Add(element);
				}
				if (target.IsArray)
				{
					Type elementType = target.GetElementType();
					Array result = Array.CreateInstance(elementType, elements.Count);
					for (int i = 0; i < elements.Count; i++) result.SetValue(ConvertTo(elements[i], elementType), i);
					return result;
				}
				if (typeof(IList).IsAssignableFrom(target))
				{
					IList list = (IList)Activator.CreateInstance(target);
					Type elementType = target.IsGenericType ? target.GetGenericArguments()[0] : typeof(object);
					foreach (object element in elements) list.Add(ConvertTo(element, elementType));
					return list;
				}
			}
			if (value is ISFSObject && typeof(IDictionary).IsAssignableFrom(target))
			{
				ISFSObject obj = (ISFSObject)value;
				IDictionary dictionary = (IDictionary)Activator.CreateInstance(target);
				Type keyType = target.IsGenericType ? target.GetGenericArguments()[0] : typeof(string);
				Type valueType = target.IsGenericType ? target.GetGenericArguments()[1] : typeof(object);
				foreach (string key in obj.GetKeys())
				{
					dictionary.Add(ConvertTo(key, keyType), ConvertTo(obj.GetData(key).Data, valueType));
				}
				return dictionary;
			}
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
			{
				return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
			}
			throw new InvalidDataException("Cannot turn a " + value.GetType().FullName + " into " + target.FullName);
		}

		// ------------------------------------------------------------------ dump

		internal static void Dump(SFSDataWrapper wrapper, StringBuilder sb, int depth)
		{
			object data = wrapper.Data;
			string indent = new string('\t', depth);
			if (data is ISFSObject)
			{
				ISFSObject obj = (ISFSObject)data;
				foreach (string key in obj.GetKeys())
				{
					SFSDataWrapper inner = obj.GetData(key);
					sb.Append(indent).Append('(').Append(inner.Type.ToString().ToLowerInvariant()).Append(") ").Append(key).Append(':');
					DumpInner(inner, sb, depth);
				}
			}
			else if (data is ISFSArray)
			{
				ISFSArray array = (ISFSArray)data;
				for (int i = 0; i < array.Size(); i++)
				{
					SFSDataWrapper inner = array.GetWrappedElementAt(i);
					sb.Append(indent).Append('(').Append(inner.Type.ToString().ToLowerInvariant()).Append(") ").Append(i).Append(':');
					DumpInner(inner, sb, depth);
				}
			}
		}

		private static void DumpInner(SFSDataWrapper inner, StringBuilder sb, int depth)
		{
			object data = inner.Data;
			if (data is ISFSObject || data is ISFSArray)
			{
				sb.Append('\n');
				Dump(inner, sb, depth + 1);
				return;
			}
			sb.Append(' ');
			if (data == null)
			{
				sb.Append("null");
			}
			else if (data is ByteArray)
			{
				sb.Append("[ByteArray, length: ").Append(((ByteArray)data).Length).Append(']');
			}
			else if (data is Array)
			{
				sb.Append('[');
				bool first = true;
				foreach (object element in (Array)data)
				{
					if (!first) sb.Append(", ");
					sb.Append(Convert.ToString(element, CultureInfo.InvariantCulture));
					first = false;
				}
				sb.Append(']');
			}
			else
			{
				sb.Append(Convert.ToString(data, CultureInfo.InvariantCulture));
			}
			sb.Append('\n');
		}
	}
}
