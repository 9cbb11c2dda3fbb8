/*
 * Server kinds: account, match, game, web and lobby.
 */
namespace EvteLio.SpaceHulk.Multiplayer
{
	public enum ServerType
	{
		Account,
		Match,
		Game,
		Web,
		Lobby
	}
}
