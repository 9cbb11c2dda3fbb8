// Stands in for the SmartFox client's SFSArray: holds typed values in order, dumps and serialises them.
using System;
using System.Collections.Generic;
using System.Text;
using Sfs2X.Protocol.Serialization;
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
	public class SFSArray : ISFSArray
	{
		private readonly List<SFSDataWrapper> dataHolder = new List<SFSDataWrapper>();

		public static SFSArray NewInstance()
		{
			return new SFSArray();
		}

		public static ISFSArray NewFromBinaryData(ByteArray ba)
		{
			return DefaultSFSDataSerializer.Instance.Binary2Array(ba);
		}

		public int Size()
		{
			return dataHolder.Count;
		}

		public bool IsNull(int index)
		{
			SFSDataWrapper wrapper = dataHolder[index];
			return wrapper.Type == SFSDataType.NULL || wrapper.Data == null;
		}

		public void RemoveElementAt(int index)
		{
			dataHolder.RemoveAt(index);
		}

		public SFSDataWrapper GetWrappedElementAt(int index)
		{
			return dataHolder[index];
		}

		public object GetElementAt(int index)
		{
			return dataHolder[index].Data;
		}

		public void Add(SFSDataWrapper wrappedObject)
		{
			dataHolder.Add(wrappedObject ?? new SFSDataWrapper(SFSDataType.NULL, null));
		}

		public void AddNull() { Add(new SFSDataWrapper(SFSDataType.NULL, null)); }
		public void AddBool(bool val) { Add(new SFSDataWrapper(SFSDataType.BOOL, val)); }
		public void AddInt(int val) { Add(new SFSDataWrapper(SFSDataType.INT, val)); }
		public void AddLong(long val) { Add(new SFSDataWrapper(SFSDataType.LONG, val)); }
		public void AddFloat(float val) { Add(new SFSDataWrapper(SFSDataType.FLOAT, val)); }
		public void AddDouble(double val) { Add(new SFSDataWrapper(SFSDataType.DOUBLE, val)); }
		public void AddUtfString(string val) { Add(new SFSDataWrapper(SFSDataType.UTF_STRING, val)); }
		public void AddByteArray(ByteArray val) { Add(new SFSDataWrapper(SFSDataType.BYTE_ARRAY, val)); }
		public void AddSFSArray(ISFSArray val) { Add(new SFSDataWrapper(SFSDataType.SFS_ARRAY, val)); }
		public void AddSFSObject(ISFSObject val) { Add(new SFSDataWrapper(SFSDataType.SFS_OBJECT, val)); }
		public void AddClass(object val) { Add(new SFSDataWrapper(SFSDataType.CLASS, val)); }

		public bool GetBool(int index) { object v = GetElementAt(index); return v == null ? false : Convert.ToBoolean(v); }
		public int GetInt(int index) { object v = GetElementAt(index); return v == null ? 0 : Convert.ToInt32(v); }
		public long GetLong(int index) { object v = GetElementAt(index); return v == null ? 0L : Convert.ToInt64(v); }
		public float GetFloat(int index) { object v = GetElementAt(index); return v == null ? 0f : Convert.ToSingle(v); }
		public double GetDouble(int index) { object v = GetElementAt(index); return v == null ? 0d : Convert.ToDouble(v); }
		public string GetUtfString(int index) { return GetElementAt(index) as string; }
		public ByteArray GetByteArray(int index) { return GetElementAt(index) as ByteArray; }
		public ISFSArray GetSFSArray(int index) { return GetElementAt(index) as ISFSArray; }
		public ISFSObject GetSFSObject(int index) { return GetElementAt(index) as ISFSObject; }
		public object GetClass(int index) { return Protocol.Serialization.DefaultSFSDataSerializer.ToClass(GetElementAt(index)); }

		public ByteArray ToBinary()
		{
			return DefaultSFSDataSerializer.Instance.Array2Binary(this);
		}

		public string GetDump()
		{
			StringBuilder sb = new StringBuilder();
			DefaultSFSDataSerializer.Dump(new SFSDataWrapper(SFSDataType.SFS_ARRAY, this), sb, 0);
			return sb.ToString();
		}

		public override string ToString()
		{
			return "[SFSArray, size: " + Size() + "]";
		}
	}
}
