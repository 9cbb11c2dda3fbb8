// Stands in for the SmartFox client's IRequest: anything SmartFox.Send carries to the server.
namespace Sfs2X.Requests
{
	public interface IRequest
	{
	}
}
