using System;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem
{
	/// <summary>
	/// Lets the binary formatter make only the game's own types (its libraries, its scripts and the
	/// engine) and, of the framework's types, plain values and the collections of them. Bytes that
	/// name any other type, as another player may send, are refused with a SerializationException.
	/// </summary>
	public sealed class GameTypesBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName);
			if (type == null || !IsAllowed(type))
			{
				throw new SerializationException("Type not allowed in game data: " + typeName + ", " + assemblyName);
			}
			return type;
		}

		private static bool IsAllowed(Type type)
		{
			if (type.HasElementType)
			{
				return IsAllowed(type.GetElementType());
			}
			foreach (Type argument in type.GetGenericArguments())
			{
				if (!IsAllowed(argument))
				{
					return false;
				}
			}
			string assembly = type.Assembly.GetName().Name;
			bool framework = assembly == "mscorlib" || assembly == "netstandard" || assembly == "System"
				|| assembly.StartsWith("System.") || assembly.StartsWith("Microsoft.");
			return !framework || type.IsPrimitive || type.IsEnum || type == typeof(object) || type == typeof(string) || type == typeof(decimal)
				|| type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid) || type.Namespace == "System.Collections.Generic"
				|| type.Namespace == "System.Collections" || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>));
		}
	}
}
