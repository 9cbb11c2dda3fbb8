using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace GarroTix.NetworkedCombatSystem
{
	public static class ObjectCopier
	{
		/// <summary>
		/// Clones the input serializable object.
		/// </summary>
		/// <typeparam name="T">The type of the object to clone.</typeparam>
		/// <param name="source">The object to clone.</param>
		public static T Clone<T>(T source)
		{
			// Checks only the static type T, so a serializable base class holding a
			// non-serializable subtype still fails inside Serialize.
			if (!typeof(T).IsSerializable)
			{
				throw new ArgumentException("The type must be serializable.", "source");
			}
			
			// Don't serialize a null object, simply return the default for that object
			if (ReferenceEquals(source, null))
			{
				return default(T);
			}
			
			IFormatter formatter = new BinaryFormatter();
			Stream stream = new MemoryStream();
			using (stream)
			{
				formatter.Serialize(stream, source);
				// Rewinds the stream so it is read back from the start.
				stream.Seek(0, SeekOrigin.Begin);
				T copy = (T)formatter.Deserialize(stream);
				SerializationHelper.CompleteLists();
				return copy;
			}
		}
	}
}
