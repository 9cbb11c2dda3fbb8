/*
 * Four-step screen lifecycle: out, transitioning in, in, transitioning out.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
	public enum ScreenStates
	{
		Out,
		TransitioningIn,
		In,
		TransitioningOut
	}
}
