/*
 * Converts objects to and from SerializationInfo by reflection over their instance fields,
 * skipping any marked NonSerialized or CustomSerialized. Serialize writes each field under its
 * name, or under its name plus ":null", ":keys"/":vals" or ":enum". Deserialize checks those keys
 * in the same order to rebuild the field. Lists, dictionaries, ArrayList and Hashtable travel as
 * arrays. The collections rebuilt from them are complete only after CompleteLists runs the fill
 * actions queued on the current thread, so callers invoke it once the formatter has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Reflection;

namespace GarroTix.NetworkedCombatSystem
{
/// <summary>
/// Атрибут для полей класса, конверсия которых слишком трудоемка, но эти поля необходимо
/// конвертировать, чтобы экземпляр класса был полностью рабочим после десериализации.
/// </summary>
[System.AttributeUsage (System.AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class CustomSerializedAttribute : Attribute
{
	public CustomSerializedAttribute()
	{
	}
}

public static class SerializationHelper
{
    // The formatter may set the elements of an array read in a constructor only after that constructor ran.
    [ThreadStatic] static List<Action> pendingFills;

    /// <summary>
    /// Detaches the queue before running it, so the next deserialization on this thread starts
    /// empty even if an action throws; with nothing queued it does nothing.
    /// </summary>
    public static void CompleteLists()
    {
        List<Action> fills = pendingFills;
        pendingFills = null;
        if (fills != null) fills.ForEach(fill => fill());
    }

    static void Fill(Action fill) { (pendingFills = pendingFills ?? new List<Action>()).Add(fill); }

    /// <summary>
    /// A null list is written as a null entry under the plain name; otherwise the list is copied
    /// into an array.
    /// </summary>
    public static void SerializeList<T>(SerializationInfo info, string name, List<T> list)
    {
        if (list == null)
        {
            info.AddValue(name, null);
            return;
        }
        info.AddValue(name, list.ToArray());
    }

    public static List<T> DeserializeList<T>(SerializationInfo info, string name)
    {
        T[] arr = null;
        if (TryGetValue(info, name, out arr))
        {
            if (arr == null)
            {
                return null;
            }
            // The list takes its length from arr now and the queued action later overwrites each
            // index, so an array of three elements the formatter has not yet set gives three
            // default slots until CompleteLists.
            List<T> list = new List<T>(arr);
            Fill(() => { for (int i = 0; i < arr.Length; i++) list[i] = arr[i]; });
            return list;
        }
        return null;
    }

    /// <summary>
    /// A null dictionary writes only the ":null" entry; otherwise keys and values go into two
    /// arrays filled in one enumeration, so index k pairs them: {a:1, b:2} becomes keys [a, b] and
    /// vals [1, 2].
    /// </summary>
    public static void SerializeDictionary<TKey, TValue>(SerializationInfo info, string name, Dictionary<TKey, TValue> dic)
    {
        if (dic == null)
        {
            info.AddValue(name + ":null", null);
            return;
        }
        TKey[] keys = new TKey[dic.Keys.Count];
        TValue[] vals = new TValue[dic.Keys.Count];
        int k = 0;
        foreach (TKey key in dic.Keys)
        {
            TValue val = dic[key];
            keys[k] = key;
            vals[k] = val;
            k++;
        }
        info.AddValue(name + ":keys", keys);
        info.AddValue(name + ":vals", vals);
    }

    public static Dictionary<TKey, TValue> DeserializeDictionary<TKey, TValue>(SerializationInfo info, string name)
    {	
        object foo = null;
        // Only a present ":null" entry holding null means the dictionary was null; a missing
        // ":keys" entry also yields null.
        if (TryGetValue(info, name + ":null", out foo)) {
            if(foo == null)
            {
                return null;
            }
        }
        TKey[] keys = null;
        TValue[] vals = null;
        if (!TryGetValue(info, name + ":keys", out keys))
        {
            return null;
        }
        TryGetValue(info, name + ":vals", out vals);
        Dictionary<TKey, TValue> dic = new Dictionary<TKey, TValue>();
        for (int i = 0; i < keys.Length; i++) {
            TKey key = keys[i];
            TValue val = vals[i];
            dic[key] = val;
        }
        // Re-assigns every pair once CompleteLists runs, after the formatter has completed both
        // arrays.
        Fill(() => { for (int i = 0; i < keys.Length; i++) dic[keys[i]] = vals[i]; });
        return dic;
    }

    /// <summary>
    /// Each list becomes its own array, so vals is an array of arrays aligned with keys by index.
    /// </summary>
    public static void SerializeDictionaryList<TKey, TValue>(SerializationInfo info, string name, Dictionary<TKey, List<TValue>> dic)
    {
        if (dic == null)
        {
            info.AddValue(name + ":null", null);
            return;
        }
        TKey[] keys = new TKey[dic.Keys.Count];
        List<TValue[]> vals = new List<TValue[]>();
        int k = 0;
        foreach (TKey key in dic.Keys)
        {
            List<TValue> list = dic[key];
            TValue[] arr = list.ToArray();
            keys[k] = key;
            vals.Add(arr);
            k++;
        }
        info.AddValue(name + ":keys", keys);
        info.AddValue(name + ":vals", vals.ToArray());
    }

    public static Dictionary<TKey, List<TValue>> DeserializeDictionaryList<TKey, TValue>(SerializationInfo info, string name)
    {
        object foo = null;
        if (TryGetValue(info, name + ":null", out foo))
        {
            if (foo == null)
            {
                return null;
            }
        }
        TKey[] keys = null;
        TValue[][] vals = null;
        if (!TryGetValue(info, name + ":keys", out keys))
        {
            return null;
        }
        object foo2 = null;
        // The array of arrays is read through the Type overload and cast; each inner array then
        // becomes a new list paired with keys[i].
        TryGetValue(info, name + ":vals", typeof(TValue[][]), out foo2);
        vals = (TValue[][])foo2;
        Dictionary<TKey, List<TValue>> dic = new Dictionary<TKey, List<TValue>>();
        for (int i = 0; i < keys.Length; i++)
        {
            TKey key = keys[i];
            TValue[] vali = vals[i];
            dic[key] = new List<TValue>(vali);
        }
        return dic;
    }
	
	/// <summary>
	/// For each field, tries the null marker first, then ArrayList, Hashtable, an enum name and
	/// finally a plain value. A field with no matching entry keeps what its initializer gave it,
	/// since initializers run before a deserialization constructor's body.
	/// </summary>
	public static void Deserialize(object obj, SerializationInfo info, StreamingContext context)
	{
		BindingFlags flags;
		flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		FieldInfo[] fields = obj.GetType ().GetFields(flags);
		foreach(FieldInfo fld in fields)
		{
			if (fld.GetCustomAttributes(typeof(NonSerializedAttribute), true).Length > 0) {
				continue;
			}
			if (fld.GetCustomAttributes(typeof(CustomSerializedAttribute), true).Length > 0) {
				continue;
			}

            // jump if nulled
            object foo = null;
            if (TryGetValue(info, fld.Name + ":null", out foo)) {
                if (foo == null) {
                    fld.SetValue(obj, null);
                    continue;
                }
            }

            if (fld.FieldType == typeof(ArrayList))
            {
                object[] arr = null;
                // ArrayList was written as an object array under the plain name; without that
                // entry the field is left unchanged.
                if (TryGetValue(info, fld.Name, out arr))
                {
                    ArrayList list = new ArrayList(arr);
                    Fill(() => { for (int i = 0; i < arr.Length; i++) list[i] = arr[i]; });
                    fld.SetValue(obj, list);
                }
                continue;
            }
            if (fld.FieldType == typeof(Hashtable))
            {
                object[] keys = null;
                object[] vals = null;
                // Keys and values pair by index as Serialize wrote them; with no ":keys" entry the
                // field is left unchanged.
                if (!TryGetValue(info, fld.Name + ":keys", out keys))
                {
                    continue;
                }
                TryGetValue(info, fld.Name + ":vals", out vals);
                Hashtable ht = new Hashtable();
                for (int i = 0; i < keys.Length; i++)
                {
                    object key = keys[i];
                    object val = vals[i];
                    ht[key] = val;
                }
                Fill(() => { for (int i = 0; i < keys.Length; i++) ht[keys[i]] = vals[i]; });
                fld.SetValue(obj, ht);
                continue;
            }
            // read direct
            string s = null;
            // Enum values defined in their type were written by name; Enum.Parse turns the name
            // back into the field's enum type.
            if (TryGetValue(info, fld.Name + ":enum", out s))
            {
                if (s != null)
                {
                    fld.SetValue(obj, Enum.Parse(fld.FieldType, s));
                    continue;

                }
            }
            object val1 = null;
            // Everything else is read with the field's declared type and set only if the entry
            // exists.
            if (TryGetValue(info, fld.Name, fld.FieldType, out val1))
            {
                fld.SetValue(obj, val1);
            }
		}
	}

    /// <summary>
    /// SerializationInfo.GetValue throws SerializationException for a missing name; this turns that
    /// into false and the default value, so callers can probe optional entries.
    /// </summary>
    private static bool TryGetValue<T>(SerializationInfo info, string name, out T val)
    {
        try 
        {
            val = (T)info.GetValue(name, typeof(T));
            return true;
        }
        catch (SerializationException)
        {
            val = default(T);
            return false;
        }
    }

    private static bool TryGetValue(SerializationInfo info, string name, Type type, out object val)
    {
        try
        {
            val = info.GetValue(name, type);
            return true;
        }
        catch (SerializationException)
        {
            val = null;
            return false;
        }
    }
	
	/// <summary>
	/// Picks one encoding per field. Null comes first because the later tests need a value, then
	/// ArrayList, Hashtable, enum, and last the plain value.
	/// </summary>
	public static void Serialize(object obj, SerializationInfo info, StreamingContext context)
	{
		BindingFlags flags;
		flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		FieldInfo[] fields = obj.GetType ().GetFields(flags);
		foreach(FieldInfo fld in fields)
		{
			if (fld.GetCustomAttributes(typeof(NonSerializedAttribute), true).Length > 0) {
				continue;
			}
			if (fld.GetCustomAttributes(typeof(CustomSerializedAttribute), true).Length > 0) {
				continue;
			}
			
			object val = fld.GetValue(obj);
			
			if (val == null) {
				info.AddValue(fld.Name + ":null", null);
				continue;
			}
			
			ArrayList arrayList = val as ArrayList;
			if (arrayList != null) {
				object[] array = arrayList.ToArray();
				info.AddValue(fld.Name, array);
				continue;
			}
			Hashtable ht = val as Hashtable;
			if (ht != null) {
				// Keys and values are copied in a single pass over ht.Keys, so index i pairs them.
				object[] keys = new object[ht.Keys.Count];
				object[] vals = new object[ht.Keys.Count];
				int i = 0;
				foreach(object key in ht.Keys) {
					object val1 = ht[key];
					keys[i] = key;
					vals[i] = val1;
					i++;
				}
				info.AddValue(fld.Name + ":keys", keys);
				info.AddValue(fld.Name + ":vals", vals);
				continue;
			}

            // Enum.IsDefined throws ArgumentException when the field type is not an enum, which
            // sends such fields to the plain AddValue. An enum value not defined in its type also
            // falls through and is stored as is.
            try {
                if (Enum.IsDefined(fld.FieldType, val)) {
                    info.AddValue(fld.Name + ":enum", val.ToString());
                    continue;
                }
            }
            catch (ArgumentException)
            {
            }
            info.AddValue(fld.Name, val);	
		}
	}
}
}
