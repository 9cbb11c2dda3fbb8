/*
 * Gamepad panel contract that handles a GUI message and returns a bool.
 */
namespace EvteLio.SpaceHulk.GamePad
{
	public interface IGamePadPanel
	{
		bool OnHandle(GUIMessages message);
	}
}
