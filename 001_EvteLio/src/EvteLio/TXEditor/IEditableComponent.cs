/*
 * Editor component with an ID and a change callback. Its state round-trips as a string-keyed
 * dictionary, and it supplies an editor prefab and links to other components.
 */
using System.Collections.Generic;
using static EvteLio.TXEditor.Events;
using UnityEngine;

namespace EvteLio.TXEditor
{
	public interface IEditableComponent : GarroTix.IIDObject
	{
		Dictionary<string, object> GetComponentState();
		void SetComponentState(Dictionary<string, object> state, bool includeLinked);
		GameObject GetEditorPrefab();

		NoParams OnChanged { get; set; }

		List<IEditableComponent> Linked { get; set; }
		void LinkTo(IEditableComponent source);
		void Unlink();
	}
}
