// Stands in for the SmartFox client's SFSUserVariable: holds a user variable's name and value.
using System;
using System.Globalization;
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Variables
{
	public class SFSUserVariable : UserVariable
	{
		private readonly string name;
		private readonly object val;
		private readonly VariableType type;

		public SFSUserVariable(string name, object val)
		{
			this.name = name;
			this.val = val;
			type = TypeOf(val);
		}

		public string Name { get { return name; } }
		public VariableType Type { get { return type; } }
		public object Value { get { return val; } }

		public bool IsNull() { return type == VariableType.NULL; }
		public bool GetBoolValue() { return val != null && Convert.ToBoolean(val, CultureInfo.InvariantCulture); }
		public int GetIntValue() { return val == null ? 0 : Convert.ToInt32(val, CultureInfo.InvariantCulture); }
		public double GetDoubleValue() { return val == null ? 0d : Convert.ToDouble(val, CultureInfo.InvariantCulture); }
		public string GetStringValue() { return val as string; }
		public ISFSObject GetSFSObjectValue() { return val as ISFSObject; }
		public ISFSArray GetSFSArrayValue() { return val as ISFSArray; }

		private static VariableType TypeOf(object value)
		{
			if (value == null) return VariableType.NULL;
			if (value is bool) return VariableType.BOOL;
			if (value is int) return VariableType.INT;
			if (value is double || value is float) return VariableType.DOUBLE;
			if (value is string) return VariableType.STRING;
			if (value is ISFSObject) return VariableType.OBJECT;
			if (value is ISFSArray) return VariableType.ARRAY;
			throw new ArgumentException("Unsupported variable value type: " + value.GetType().FullName);
		}

		public override string ToString()
		{
			return "[Var: " + name + ", type: " + type + ", value: " + val + "]";
		}
	}
}
