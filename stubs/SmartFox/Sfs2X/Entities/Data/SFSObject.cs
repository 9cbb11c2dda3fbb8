// Stands in for the SmartFox client's SFSObject: holds typed values by key, dumps and serialises them.
using System;
using System.Collections.Generic;
using System.Text;
using Sfs2X.Protocol.Serialization;
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
	public class SFSObject : ISFSObject
	{
		// Insertion order is kept so dumps and binary forms list keys as they were put.
		private readonly Dictionary<string, SFSDataWrapper> dataHolder = new Dictionary<string, SFSDataWrapper>();
		private readonly List<string> keys = new List<string>();

		public static SFSObject NewInstance()
		{
			return new SFSObject();
		}

		public static ISFSObject NewFromBinaryData(ByteArray ba)
		{
			return DefaultSFSDataSerializer.Instance.Binary2Object(ba);
		}

		public bool ContainsKey(string key)
		{
			return dataHolder.ContainsKey(key);
		}

		public bool IsNull(string key)
		{
			SFSDataWrapper wrapper;
			if (!dataHolder.TryGetValue(key, out wrapper))
			{
				return true;
			}
			return wrapper.Type == SFSDataType.NULL || wrapper.Data == null;
		}

		public bool RemoveElement(string key)
		{
			keys.Remove(key);
			return dataHolder.Remove(key);
		}

		public string[] GetKeys()
		{
			return keys.ToArray();
		}

		public int Size()
		{
			return keys.Count;
		}

		public SFSDataWrapper GetData(string key)
		{
			SFSDataWrapper wrapper;
			dataHolder.TryGetValue(key, out wrapper);
			return wrapper;
		}

		public void Put(string key, SFSDataWrapper val)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			if (!dataHolder.ContainsKey(key))
			{
				keys.Add(key);
			}
			dataHolder[key] = val ?? new SFSDataWrapper(SFSDataType.NULL, null);
		}

		public void PutNull(string key) { Put(key, new SFSDataWrapper(SFSDataType.NULL, null)); }
		public void PutBool(string key, bool val) { Put(key, new SFSDataWrapper(SFSDataType.BOOL, val)); }
		public void PutInt(string key, int val) { Put(key, new SFSDataWrapper(SFSDataType.INT, val)); }
		public void PutLong(string key, long val) { Put(key, new SFSDataWrapper(SFSDataType.LONG, val)); }
		public void PutFloat(string key, float val) { Put(key, new SFSDataWrapper(SFSDataType.FLOAT, val)); }
		public void PutDouble(string key, double val) { Put(key, new SFSDataWrapper(SFSDataType.DOUBLE, val)); }
		public void PutUtfString(string key, string val) { Put(key, new SFSDataWrapper(SFSDataType.UTF_STRING, val)); }
		public void PutByteArray(string key, ByteArray val) { Put(key, new SFSDataWrapper(SFSDataType.BYTE_ARRAY, val)); }
		public void PutIntArray(string key, int[] val) { Put(key, new SFSDataWrapper(SFSDataType.INT_ARRAY, val)); }
		public void PutUtfStringArray(string key, string[] val) { Put(key, new SFSDataWrapper(SFSDataType.UTF_STRING_ARRAY, val)); }
		public void PutSFSArray(string key, ISFSArray val) { Put(key, new SFSDataWrapper(SFSDataType.SFS_ARRAY, val)); }
		public void PutSFSObject(string key, ISFSObject val) { Put(key, new SFSDataWrapper(SFSDataType.SFS_OBJECT, val)); }
		public void PutClass(string key, object val) { Put(key, new SFSDataWrapper(SFSDataType.CLASS, val)); }

		private object GetValue(string key)
		{
			SFSDataWrapper wrapper = GetData(key);
			return wrapper == null ? null : wrapper.Data;
		}

		// A missing key reads as the type's default value, like a value the server never sent.
		public bool GetBool(string key) { object v = GetValue(key); return v == null ? false : Convert.ToBoolean(v); }
		public int GetInt(string key) { object v = GetValue(key); return v == null ? 0 : Convert.ToInt32(v); }
		public long GetLong(string key) { object v = GetValue(key); return v == null ? 0L : Convert.ToInt64(v); }
		public float GetFloat(string key) { object v = GetValue(key); return v == null ? 0f : Convert.ToSingle(v); }
		public double GetDouble(string key) { object v = GetValue(key); return v == null ? 0d : Convert.ToDouble(v); }
		public string GetUtfString(string key) { return GetValue(key) as string; }
		public ByteArray GetByteArray(string key) { return GetValue(key) as ByteArray; }
		public int[] GetIntArray(string key) { return GetValue(key) as int[]; }
		public string[] GetUtfStringArray(string key) { return GetValue(key) as string[]; }
		public ISFSArray GetSFSArray(string key) { return GetValue(key) as ISFSArray; }
		public ISFSObject GetSFSObject(string key) { return GetValue(key) as ISFSObject; }
		public object GetClass(string key) { return DefaultSFSDataSerializer.ToClass(GetValue(key)); }

		public ByteArray ToBinary()
		{
			return DefaultSFSDataSerializer.Instance.Object2Binary(this);
		}

		public string GetDump()
		{
			StringBuilder sb = new StringBuilder();
			DefaultSFSDataSerializer.Dump(new SFSDataWrapper(SFSDataType.SFS_OBJECT, this), sb, 0);
			return sb.ToString();
		}

		public override string ToString()
		{
			return "[SFSObject, size: " + Size() + "]";
		}
	}
}
