/*
 * Filter choices for pending games: none, friends, versus or co-op.
 */
namespace EvteLio.SpaceHulk.GUI
{
	public enum PendingGamesFilter {
		None,
		Friends,
		Vs,
		Coop
	}
}
