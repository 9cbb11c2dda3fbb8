// Part of the engine stand-in: legacy animation as state holders stepped on the stand-in clock (lengths, queues, clip events), AnimationCurve math.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum AnimationBlendMode { }
	public enum AnimationCullingType { AlwaysAnimate = 0 }

	public sealed class AnimationEvent
	{
		public string functionName = "", stringParameter = "";
		public float floatParameter, time;
		public int intParameter;
		public Object objectReferenceParameter;
		public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;
		public AnimationState animationState { get; internal set; }
	}

	public sealed class AnimationClip : Object
	{
		/// <summary>Length given to clips that exist only by name (no art).</summary>
		public static float placeholderLength = 1f;
		internal readonly List<AnimationEvent> m_events = new List<AnimationEvent>();
		/// <summary>
		/// A new clip lasts placeholderLength and length can be set, unlike Unity, where length is
		/// read-only and comes from the clip's keys.
		/// </summary>
		float m_length = placeholderLength;
		public float length { get { return m_length; } set { m_length = value; } }
		public WrapMode wrapMode;
		public AnimationEvent[] events { get { return m_events.ToArray(); } set { m_events.Clear(); if (value != null) m_events.AddRange(value); } }
		public void AddEvent(AnimationEvent evt) { m_events.Add(evt); }
	}

	public sealed class AnimationState : TrackedReference
	{
		internal Animation owner;
		internal AnimationState queuedBehind;
		internal bool isQueuedClone, waitForOthers;
		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public bool enabled;
		public float time;
		public float speed = 1f;
		public float weight;
		public int layer;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
	}

	public class TrackedReference { }

	/// <summary>States advance each frame by deltaTime*speed; a non-looping state ends at its length (its clip's
	/// events are sent to the object as it passes them); queued states start when the others have ended.</summary>
	public sealed class Animation : Behaviour, IEnumerable, ITicking
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		public AnimationCullingType cullingType;

		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name && !s.isQueuedClone); } }
		public void AddClip(AnimationClip c, string newName) { AddClip(c, newName, 0, int.MaxValue); }
		public void AddClip(AnimationClip c, string newName, int firstFrame, int lastFrame) { AddClip(c, newName, firstFrame, lastFrame, false); }
		/// <summary>
		/// firstFrame, lastFrame and addLoopFrame are ignored and the whole clip is used, unlike
		/// Unity, which cuts the clip to that frame range.
		/// </summary>
		public void AddClip(AnimationClip c, string newName, int firstFrame, int lastFrame, bool addLoopFrame)
		{
			RemoveClip(newName);
			states.Add(new AnimationState { owner = this, clip = c, name = newName, wrapMode = c.wrapMode });
		}
		public void RemoveClip(string clipName) { states.RemoveAll(s => s.name == clipName); }
		public void RemoveClip(AnimationClip c) { states.RemoveAll(s => s.clip == c); }

		/// <summary>
		/// An unknown name gets a blank clip of placeholderLength instead of failing, so Play and
		/// CrossFadeQueued always find a state; Unity's Play returns false for a name it does not
		/// hold.
		/// </summary>
		AnimationState StateFor(string name)
		{
			AnimationState s = this[name];
			if (s != null) return s;
			// a clip the art would have held: a blank clip of the placeholder length
			AnimationClip c = new AnimationClip { name = name };
			AddClip(c, name);
			return this[name];
		}

		public bool isPlaying { get { return states.Any(s => s.enabled); } }
		public bool IsPlaying(string name) { return states.Any(s => s.enabled && (s.name == name || s.isQueuedClone && s.clip != null && s.clip.name == name && s.queuedBehind == null)); }

		void StopOthers(AnimationState keep, PlayMode mode)
		{
			foreach (AnimationState s in states.ToList())
				if (s != keep && (mode == PlayMode.StopAll || s.layer == keep.layer)) StopState(s);
		}
		void StopState(AnimationState s)
		{
			s.enabled = false; s.time = 0f; s.weight = 0f;
			if (s.isQueuedClone) states.Remove(s);
		}
		void Start(AnimationState s)
		{
			if (!s.enabled) s.time = s.speed < 0f ? s.length : 0f;
			s.enabled = true; s.weight = 1f;
		}

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode)
		{
			AnimationState s = clip != null ? StateFor(clip.name) : states.FirstOrDefault(x => !x.isQueuedClone);
			if (s == null) return false;
			StopOthers(s, mode); Start(s);
			return true;
		}
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = StateFor(animation);
			StopOthers(s, mode); Start(s);
			return true;
		}
		public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
		/// <summary>
		/// fadeLength is ignored: the state starts at full weight at once, unlike Unity, which
		/// blends the weights over fadeLength.
		/// </summary>
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

		public AnimationState CrossFadeQueued(string animation) { return Queue(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
		/// <summary>
		/// fadeLength is ignored here too; the queued copy starts at full weight with no blend.
		/// </summary>
		public AnimationState CrossFadeQueued(string animation, float fadeLength) { return Queue(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { return Queue(animation, queue, PlayMode.StopSameLayer); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode) { return Queue(animation, queue, mode); }

		/// <summary>A copy of the named state that plays now (PlayNow, stopping the others) or once all others have ended.</summary>
		AnimationState Queue(string animation, QueueMode queue, PlayMode mode)
		{
			AnimationState src = StateFor(animation);
			AnimationState q = new AnimationState
			{
				owner = this, clip = src.clip, name = animation + " - Queued Clone", isQueuedClone = true,
				speed = src.speed, layer = src.layer, wrapMode = src.wrapMode, blendMode = src.blendMode
			};
			states.Add(q);
			if (queue == QueueMode.PlayNow || !states.Any(s => s != q && s.enabled && (mode == PlayMode.StopAll || s.layer == q.layer)))
			{
				StopOthers(q, mode); Start(q);
			}
			else q.waitForOthers = true;
			return q;
		}

		public void Stop() { foreach (AnimationState s in states.ToList()) StopState(s); }
		public void Stop(string name) { foreach (AnimationState s in states.Where(s => s.name == name).ToList()) StopState(s); }
		public void Rewind() { foreach (AnimationState s in states) s.time = 0f; }
		public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0f; }
		/// <summary>
		/// Does nothing in this stub, unlike Unity, which samples the current states onto the
		/// object.
		/// </summary>
		public void Sample() { }

		public IEnumerator GetEnumerator() { return states.Where(s => !s.isQueuedClone).ToList().GetEnumerator(); }

		WrapMode ModeOf(AnimationState s)
		{
			if (s.wrapMode != WrapMode.Default) return s.wrapMode;
			if (s.clip != null && s.clip.wrapMode != WrapMode.Default) return s.clip.wrapMode;
			return wrapMode;
		}

		void ITicking.Tick(float dt)
		{
			if (!enabled) return;
			foreach (AnimationState s in states.ToList())
			{
				if (!s.enabled || !states.Contains(s)) continue;
				float before = s.time;
				s.time += dt * s.speed;
				float len = s.length;
				WrapMode m = ModeOf(s);
				bool ended = false;
				if (len <= 0f) ended = m != WrapMode.Loop && m != WrapMode.PingPong && m != WrapMode.ClampForever;
				else if (s.speed >= 0f && s.time >= len || s.speed < 0f && s.time <= 0f)
				{
					// PingPong wraps back to the start like Loop instead of playing backwards as
					// Unity does, and the clip's events up to its length are sent before the wrap.
					if (m == WrapMode.Loop || m == WrapMode.PingPong) { Fire(s, before, len); before = 0f; s.time = s.time % len; if (s.time < 0f) s.time += len; }
					else if (m == WrapMode.ClampForever) s.time = Mathf.Clamp(s.time, 0f, len);
					else ended = true;
				}
				Fire(s, before, ended ? len : s.time);
				if (ended) StopState(s);
			}
			// queued states start when nothing else plays on their layer
			foreach (AnimationState q in states.Where(s => s.waitForOthers).ToList())
				if (!states.Any(s => s != q && s.enabled && s.layer == q.layer && !s.waitForOthers))
				{
					q.waitForOthers = false;
					Start(q);
					break;
				}
		}

		void Fire(AnimationState s, float from, float to)
		{
			if (s.clip == null || s.clip.m_events.Count == 0 || gameObject == null) return;
			foreach (AnimationEvent e in s.clip.m_events.ToList())
				if (e.time > from && e.time <= to || e.time == 0f && from == 0f && to > 0f)
				{
					e.animationState = s;
					// The argument is picked by which field is set (object, then non-empty string,
					// then nonzero int, then nonzero float, else the event itself), unlike Unity,
					// which picks it from the receiving method's parameter type.
					object arg = e.objectReferenceParameter != null ? (object)e.objectReferenceParameter
						: !string.IsNullOrEmpty(e.stringParameter) ? e.stringParameter
						: e.intParameter != 0 ? (object)e.intParameter : e.floatParameter != 0f ? (object)e.floatParameter : e;
					gameObject.SendMessage(e.functionName, arg, e.messageOptions);
				}
		}
	}

	internal interface ITicking { void Tick(float dt); }

	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
		public int tangentMode { get; set; }
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; tangentMode = 0; }
	}

	/// <summary>Hermite curve through its keys; outside them it clamps, loops or ping-pongs by its wrap modes.</summary>
	[Serializable]
	public sealed class AnimationCurve
	{
		List<Keyframe> m_keys = new List<Keyframe>();
		public WrapMode preWrapMode = WrapMode.ClampForever, postWrapMode = WrapMode.ClampForever;
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public Keyframe[] keys { get { return m_keys.ToArray(); } set { m_keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToList(); } }
		public int length { get { return m_keys.Count; } }
		public Keyframe this[int index] { get { return m_keys[index]; } }
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float t = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, t), new Keyframe(timeEnd, valueEnd, t, 0f));
		}
		public float Evaluate(float time)
		{
			if (m_keys.Count == 0) return 0f;
			if (m_keys.Count == 1) return m_keys[0].value;
			float start = m_keys[0].time, end = m_keys[m_keys.Count - 1].time, span = end - start;
			if (span > 0f && (time < start || time > end))
			{
				WrapMode mode = time < start ? preWrapMode : postWrapMode;
				if (mode == WrapMode.Loop) time = start + Mathf.Repeat(time - start, span);
				else if (mode == WrapMode.PingPong) time = start + Mathf.PingPong(time - start, span);
				else time = Mathf.Clamp(time, start, end);
			}
			else time = Mathf.Clamp(time, start, end);
			for (int i = 0; i < m_keys.Count - 1; i++)
			{
				Keyframe a = m_keys[i], b = m_keys[i + 1];
				if (time > b.time) continue;
				float dt = b.time - a.time;
				if (dt <= 0f) return b.value;
				if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
				float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
				return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
			}
			return m_keys[m_keys.Count - 1].value;
		}
	}
}

namespace UnityEngine
{
	/// <summary>The state-machine animator as a holder of its parameters (by name) and playback speed.</summary>
	public sealed class Animator : Behaviour
	{
		readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public float speed = 1f;
		/// <summary>
		/// Values are only stored, and speed changes nothing: there is no state machine to read
		/// them, unlike Unity's Animator.
		/// </summary>
		public void SetInteger(string name, int value) { ints[name] = value; }
	}
}
