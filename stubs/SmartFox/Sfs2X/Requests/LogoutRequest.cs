// Stands in for the SmartFox client's LogoutRequest: logs the user out of the zone.
namespace Sfs2X.Requests
{
	public class LogoutRequest : IRequest
	{
	}
}
