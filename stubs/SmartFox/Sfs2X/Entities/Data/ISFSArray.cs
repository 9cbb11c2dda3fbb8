// Stands in for the SmartFox client's ISFSArray: an ordered list of typed values.
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
	/// <summary>
	/// Only part of SmartFox's ISFSArray, which also adds and gets bytes, shorts and typed arrays.
	/// </summary>
	public interface ISFSArray
	{
		int Size();
		bool IsNull(int index);
		void RemoveElementAt(int index);

		SFSDataWrapper GetWrappedElementAt(int index);
		object GetElementAt(int index);
		void Add(SFSDataWrapper wrappedObject);

		void AddNull();
		void AddBool(bool val);
		void AddInt(int val);
		void AddLong(long val);
		void AddFloat(float val);
		void AddDouble(double val);
		void AddUtfString(string val);
		void AddByteArray(ByteArray val);
		void AddSFSArray(ISFSArray val);
		void AddSFSObject(ISFSObject val);
		void AddClass(object val);

		bool GetBool(int index);
		int GetInt(int index);
		long GetLong(int index);
		float GetFloat(int index);
		double GetDouble(int index);
		string GetUtfString(int index);
		ByteArray GetByteArray(int index);
		ISFSArray GetSFSArray(int index);
		ISFSObject GetSFSObject(int index);
		object GetClass(int index);

		ByteArray ToBinary();
		string GetDump();
	}
}
