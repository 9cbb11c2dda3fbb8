/*
 * Renames an editable component by setting its ID, reading the old ID when the command is built.
 * Execute and Redo write the new ID and Undo writes the old one, each followed by a call to
 * OnChanged.
 */
using EvteLio.Commands;
using UnityEngine;

namespace EvteLio.TXEditor
{
	namespace Commands
	{
		public class ComponentRename : ICommand, IRedoableCommand, IUndoableCommand
		{
			private string newName;
			private string oldName;
			private IEditableComponent component;

			public ComponentRename(string newName, IEditableComponent component)
			{
				this.oldName = component.ID;
				this.newName = newName;
				this.component = component;
				CommandName = "Rename component";
			}

			public void Execute()
			{
				Redo();
			}

			public void Undo()
			{
				component.ID = oldName;
				component.OnChanged();
			}

			public void Redo()
			{
                component.ID = newName;
                component.OnChanged();
			}

			public string CommandName
			{
				get;
				set;
			}
		}
	}
}
