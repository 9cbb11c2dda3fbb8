/*
 * Command contracts: a named command that executes, extended by undoable and redoable variants.
 */
namespace EvteLio.Commands
{
	public interface ICommand
	{
		void Execute();
		string CommandName { get; set; }
	}

	public interface IUndoableCommand : ICommand
	{
		void Undo();
	}

	public interface IRedoableCommand : ICommand
	{
		void Redo();
	}
}
