/*
 * Gamepad zone contract that handles a GUI message and returns no result.
 */
namespace EvteLio.SpaceHulk.GamePad
{
	public interface IGamePadZone
	{
		void OnHandle(GUIMessages message);
	}
}
