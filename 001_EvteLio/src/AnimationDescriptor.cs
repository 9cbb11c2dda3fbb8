/*
 * Describes one animation clip and builds the Unity clip names for its directional and numbered
 * variants. Each GetName overload goes through the two-argument form, and IsPlaying and
 * GetAnimationState look clips up on a Unity Animation by those names. The wrap mode given to the
 * constructor is applied to the clip's state each time the state is fetched.
 */
using System;
using UnityEngine;

public class AnimationDescriptor{
	private WrapMode animationWrapMode;
	private string actionName;
	private string extensionName;
	private string animationName;
	private int autoRandom;
	public AnimationDescriptor(WrapMode wm, AnimationActions action, string act, string anim, int autoRandom){
		this.Action = action;
		animationWrapMode = wm;
		actionName = act;
		animationName = anim;
		this.autoRandom = autoRandom;
	}
	
	public AnimationActions Action {
		get;
		private set;
	}
	
	public string ActionName{
		get{
			return actionName;	
		}
	}
	
	public string AnimationName{
		get{
			return animationName;	
		}
	}
	
	public int AutoRandom {
		get{
			return autoRandom;
		}
	}
	
	/// <summary>
	/// Looks up only the base name for this direction, so numbered variations are not detected as
	/// playing.
	/// </summary>
	public bool IsPlaying(Animation anim, AnimationDirection dir){
		string name = GetName(dir);
		return anim.IsPlaying(name);
	}
	
	public bool IsPlaying(Animation anim){
		return IsPlaying(anim, AnimationDirection.NONE);
	}

	
	public AnimationState GetAnimationState(Animation anim, AnimationDirection dir){
		string name = GetName(dir);
		// If the lookup throws or gives no state, setting the wrap mode fails too; the error is
		// logged and null returned.
		try {
			AnimationState animState = anim[name];
			animState.wrapMode = animationWrapMode;
			return animState;
		} catch (Exception e){
			Debug.LogError("Error getting animation state: " + name + " => " + e.Message + " " + e.StackTrace);
			return null;
		}
	}
	public string GetName() {
		return GetName(AnimationDirection.NONE, 0);
	}
		
	public string GetName(AnimationDirection dir){
		return GetName(dir, 0);
	}
	
	public string GetName(int variation){
		return GetName(AnimationDirection.NONE, variation);
	}
	
	/// <summary>
	/// A direction suffix is added only when the direction is not NONE, and a variation only when
	/// above zero, padded to two digits: "walk", a direction D and variation 3 give "walk-D-03";
	/// variation 0 gives "walk-D".
	/// </summary>
	public string GetName(AnimationDirection dir, int variation){
		string name = animationName;
		if (dir != AnimationDirection.NONE)
			name = name + "-" + dir.ToString();
		if (variation > 0)
			name = name + "-" + variation.ToString("D2");
		return name;
	}
}
