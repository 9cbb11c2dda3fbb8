// Stands in for the SmartFox client's EventListenerDelegate: the shape of an event listener.
namespace Sfs2X.Core
{
	public delegate void EventListenerDelegate(BaseEvent evt);
}
