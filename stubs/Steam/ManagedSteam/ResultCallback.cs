// Stands in for the managed store client's callback shape: a call's result, and whether it failed on the way.
namespace ManagedSteam
{
	public delegate void ResultCallback<T>(T value, bool ioFailure);
}
