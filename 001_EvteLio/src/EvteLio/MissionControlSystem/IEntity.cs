/*
 * Contract for a named node in a parent and child tree. It has a path, a root, visibility, a
 * description, and list-based serialization with an IsSerializable switch.
 */
using System.Collections.Generic;

namespace EvteLio.MissionControlSystem
{
	public interface IEntity
	{
		string Name
		{
			get;
			set;
		}

		string Path
		{
			get;
		}

		IEntity Parent
		{
			get;
			set;
		}

		IEntity Root
		{
			get;
		}

		IEntity GetChild(string path);
		IEntity AddChild(IEntity entity);
		IEntity RemoveChild(IEntity entity);

		Dictionary<string, IEntity> GetChildren();

		bool Visible
		{
			get;
			set;
		}

		string Description
		{
			get;
			set;
		}

		List<object> Serialize();
		void Deserialize(List<object> data);

		bool IsSerializable
		{
			get;
			set;
		}
	}
}
