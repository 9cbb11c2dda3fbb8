/*
 * Keeps a bounded history of executed editor commands for undo and redo. AddCommand runs each
 * command. If the command is undoable, it is stored at the cursor and every slot after it is
 * cleared, so a new action drops the redo branch. A command that is not undoable wipes the whole
 * history instead. Undo and Redo call the command next to the cursor and move the cursor one slot
 * down or up. The single instance is published in Awake and cleared on destroy.
 */
using EvteLio.Commands;
using EvteLio.TXEditor;
using UnityEngine;

public class CommandStack : MonoBehaviour
{
	/// <summary>
	/// Number of commands that can be undone; slots from this index up hold commands that can be
	/// redone.
	/// </summary>
	private int stackCursor;

	public int MaxCapacity = 10;

	private IUndoableCommand[] commands;
	
	private void Awake()
	{
		Instance = this;
		// The array length is fixed from MaxCapacity at this point.
		commands = new IUndoableCommand[MaxCapacity];
	}

	private void Start()
	{
		updateUI();
	}

	public static CommandStack Instance { get; private set; }

	public void AddCommand(ICommand command)
	{
		Debug.LogInfo(3, "Command added to stack: " + command.CommandName);
		command.Execute();

		if (command is IUndoableCommand)
		{
			// When the history is full, the oldest entry is dropped. With a capacity of 10 and the
			// cursor at 10, the shift leaves the cursor at 9, so the new command lands in slot 9.
			if (stackCursor == MaxCapacity)
				removeFirstFromStack();
			commands[stackCursor] = command as IUndoableCommand;
			stackCursor++;

			for (int i = stackCursor; i < MaxCapacity; i++)
			{
				commands[i] = null;
			}
		}
		else
		{
			for (int i = 0; i < MaxCapacity; i++)
			{
				commands[i] = null;
			}
			stackCursor = 0;
		}

		updateUI();
	}

	public bool CanUndo
	{
		get
		{
			if (stackCursor > 0)
				return true;
			return false;
		}
	}

	public void Undo()
	{
		if (stackCursor > 0)
		{
			commands[stackCursor - 1].Undo();
			stackCursor--;
		}

		updateUI();
	}

	public bool CanRedo
	{
		get
		{
			if (stackCursor >= MaxCapacity) return false;
			if (commands[stackCursor] as IRedoableCommand != null)
				return true;
			return false;
		}
	}

	public void Redo()
	{
		if (!CanRedo) return;
		(commands[stackCursor] as IRedoableCommand).Redo();
		stackCursor++;
		updateUI();
	}

	public void updateUI()
	{
	}

	private void removeFirstFromStack()
	{
		stackCursor--;
		for (int i = 1; i < MaxCapacity; i++)
		{
			if (commands[i] == null)
				return;
			commands[i - 1] = commands[i];
		}
	}

	public void ClearStack()
	{
		commands = new IUndoableCommand[MaxCapacity];
		stackCursor = 0;
		updateUI();
	}

	public override string ToString()
	{
		string result = string.Empty;
		for (int i = 0; i < MaxCapacity; i++)
		{
			result += i + ": ";
			if (commands[i] != null)
			{
				result += commands[i].CommandName;
				if (commands[i] as IRedoableCommand != null)
				{
					result += "  - redoable";
				}
			}

			if (i == stackCursor)
			{
				result += "  - stackCursor";
			}
			result += "\n";
		}
		result = result + "CanUndo: " + CanUndo.ToString() + "\n";
		result = result + "CanRedo: " + CanRedo.ToString();
		return result;
	}

	protected void OnDestroy()
	{
		Instance = null;
	}
}
