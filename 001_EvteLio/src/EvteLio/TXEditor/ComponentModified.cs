/*
 * Swaps an editable component between two state dictionaries. The old state is read from the
 * component when the command is built, so the command must be built before the new state is
 * applied. Execute and Redo apply the new state; Undo applies the old one.
 */
using System.Collections.Generic;
using EvteLio.Commands;
using UnityEngine;

namespace EvteLio.TXEditor
{
	namespace Commands
	{
		public class ComponentModified : ICommand, IRedoableCommand, IUndoableCommand
		{
			private Dictionary<string, object> newState;
			private Dictionary<string, object> oldState;
			private IEditableComponent component;
			public bool KeepSelections;

			public ComponentModified(Dictionary<string, object> state, IEditableComponent component)
			{
				this.oldState = component.GetComponentState();
				this.newState = state;
				this.component = component;
				CommandName = "Change component";
			}

			public void Execute()
			{
				Redo();
			}

			public void Undo()
			{
				component.SetComponentState(oldState, true);
			}

			public void Redo()
			{
				component.SetComponentState(newState, true);
			}

			public string CommandName
			{
				get;
				set;
			}
		}
	}
}
