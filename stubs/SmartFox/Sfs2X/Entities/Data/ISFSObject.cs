// Stands in for the SmartFox client's ISFSObject: a string-keyed map of typed values.
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
	/// <summary>
	/// Only part of SmartFox's ISFSObject, which also puts and gets bytes, shorts and bool, short,
	/// long, float and double arrays.
	/// </summary>
	public interface ISFSObject
	{
		bool ContainsKey(string key);
		bool IsNull(string key);
		bool RemoveElement(string key);
		string[] GetKeys();
		int Size();

		SFSDataWrapper GetData(string key);
		void Put(string key, SFSDataWrapper val);

		void PutNull(string key);
		void PutBool(string key, bool val);
		void PutInt(string key, int val);
		void PutLong(string key, long val);
		void PutFloat(string key, float val);
		void PutDouble(string key, double val);
		void PutUtfString(string key, string val);
		void PutByteArray(string key, ByteArray val);
		void PutIntArray(string key, int[] val);
		void PutUtfStringArray(string key, string[] val);
		void PutSFSArray(string key, ISFSArray val);
		void PutSFSObject(string key, ISFSObject val);
		void PutClass(string key, object val);

		bool GetBool(string key);
		int GetInt(string key);
		long GetLong(string key);
		float GetFloat(string key);
		double GetDouble(string key);
		string GetUtfString(string key);
		ByteArray GetByteArray(string key);
		int[] GetIntArray(string key);
		string[] GetUtfStringArray(string key);
		ISFSArray GetSFSArray(string key);
		ISFSObject GetSFSObject(string key);
		object GetClass(string key);

		ByteArray ToBinary();
		string GetDump();
	}
}
