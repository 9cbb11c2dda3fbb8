// Part of the engine stand-in: MonoBehaviour lifecycle, coroutines, Invoke, Time, scene loading and the frame runner.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enabledState;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			object r;
			if (!Messages.Call(this, methodName, value, value != null, out r) || !(r is IEnumerator))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Engine.StartCoroutine(this, (IEnumerator)r, methodName);
		}
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.methodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.root == routine); }
		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => c == routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal IEnumerator root;
		internal string methodName;
		internal bool done;
		internal object waitingFor;
		internal int yieldFrame;
		internal float resumeTime;
		internal bool resumeAtEndOfFrame, endPhaseYield;
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;
		internal Action onActivate;
		public bool isDone { get { return m_done; } }
		/// <summary>
		/// An unfinished load reports 0 here, or 0.9 when allowSceneActivation is false. Unity
		/// instead reports a fraction that rises while the scene loads.
		/// </summary>
		public float progress { get { return m_done ? 1f : (allowSceneActivation ? 0f : 0.9f); } }
		/// <summary>
		/// Queued loads run in the order they were queued whatever this value holds. Unity uses
		/// priority to order pending asynchronous operations.
		/// </summary>
		public int priority;
		/// <summary>
		/// The queued load runs when the next frame begins and sets isDone whatever this flag
		/// holds. In Unity, setting it false holds the loaded scene back, and isDone stays false
		/// until the flag is set true again.
		/// </summary>
		public bool allowSceneActivation = true;
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get; internal set; }
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		/// <summary>The stand-in clock: unscaled seconds stepped by the frame runner.</summary>
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get { return time - Engine.levelLoadTime; } }
		public static int frameCount { get; internal set; }
	}

	/// <summary>Scenes the host provides: each is built by code that creates the scene's root objects.</summary>
	public static class SceneRegistry
	{
		internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		public static void Register(string name, Action build)
		{
			scenes.RemoveAll(s => s.Key == name);
			scenes.Add(new KeyValuePair<string, Action>(name, build));
		}
		public static bool IsRegistered(string name) { return scenes.Any(s => s.Key == name); }
		internal static int IndexOf(string name) { return scenes.FindIndex(s => s.Key == name); }
	}

	/// <summary>The frame runner the host calls.</summary>
	public static class EngineLoop
	{
		/// <summary>Runs one frame of dt seconds: scene loads, Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, OnGUI, end of frame, destroys.</summary>
		public static void Step(float dt) { Engine.Frame(dt); FrameEnded?.Invoke(); }
		/// <summary>Runs frames of dt seconds until the given seconds have passed on the stand-in clock.</summary>
		public static void Run(float seconds, float dt = 1f / 30f)
		{
			float end = Time.realtimeSinceStartup + seconds;
			while (Time.realtimeSinceStartup < end - 1e-5f) { Engine.Frame(Mathf.Min(dt, end - Time.realtimeSinceStartup)); FrameEnded?.Invoke(); }
		}
		/// <summary>Called after each frame the host runs (Step, Run), for the host to watch what the frame did.</summary>
		public static event Action FrameEnded;
		/// <summary>Called with every exception a script throws inside a lifecycle call, message or coroutine (after logging).</summary>
		public static event Action<Exception> ExceptionThrown;
		internal static void Raise(Exception e) { ExceptionThrown?.Invoke(e); }
		/// <summary>Whether OnGUI is called each frame.</summary>
		public static bool CallOnGUI = true;
		/// <summary>Whether Application.Quit was called.</summary>
		public static bool QuitRequested { get; internal set; }
	}

	internal sealed class InvokeEntry
	{
		internal MonoBehaviour owner; internal string method; internal float time; internal float repeat;
	}

	/// <summary>The stand-in's internal state: live objects, behaviours, coroutines, destroys, scene loads.</summary>
	internal static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Component> tickers = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> timedDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Object> frameDestroys = new List<Object>();
		static readonly List<Action> pendingLoads = new List<Action>();
		static readonly HashSet<string> reported = new HashSet<string>();
		static List<MonoBehaviour> deferred;
		static string loadingScene;
		static List<GameObject> loadingObjects;
		internal static float levelLoadTime;
		static float fixedAccumulator;
		static bool inEndOfFrame;

		// ---- registry
		internal static void Register(GameObject go)
		{
			objects.Add(go);
			if (loadingScene != null) { go.scene = loadingScene; loadingObjects.Add(go); }
		}
		internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(g => !g.m_destroyed).ToList(); }

		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			foreach (GameObject go in LiveObjects())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.components.ToArray())
					if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}
		internal static IEnumerable<Component> InChildren(GameObject go, Type type, bool includeInactive)
		{
			foreach (Transform t in go.transform.SelfAndDescendants())
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.components.ToArray())
					if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}
		internal static IEnumerable<Component> InParent(GameObject go, Type type, bool includeInactive)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.components.ToArray())
					if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (Type t in types) if (typeof(Component).IsAssignableFrom(t) && TypeNameMatches(t, name)) return t;
			}
			return null;
		}
		internal static bool TypeNameMatches(Type t, string name) { return t.Name == name || t.FullName == name; }

		// ---- components
		internal static Component CreateComponent(Type type, GameObject owner)
		{
			Component.pendingOwner = owner;
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			finally { Component.pendingOwner = null; }
			c.m_gameObject = owner;
			return c;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (Object.IsNull(go)) return null;
			if (type == typeof(Transform)) return go.transform;
			if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogError("AddComponent: '" + type.Name + "' is not a component that can be added");
				return null;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && go.GetComponent(req) == null) AddComponent(go, req);
			Component c = CreateComponent(type, go);
			go.components.Add(c);
			Track(c);
			if (c is MonoBehaviour mb && go.activeInHierarchy) Activate(mb);
			return c;
		}

		internal static void Track(Component c)
		{
			if (c.gameObject.isAsset) return;
			if (c is MonoBehaviour mb) behaviours.Add(mb);
			if (c is ITicking) tickers.Add(c);
		}

		/// <summary>Awake (once) and OnEnable for a behaviour whose object is active; deferred while a scene loads.</summary>
		static void Activate(MonoBehaviour mb)
		{
			if (deferred != null) { if (!deferred.Contains(mb)) deferred.Add(mb); return; }
			if (!mb.awoken)
			{
				mb.awoken = true;
				CallSafe(mb, "Awake");
			}
			if (mb.m_enabled && !mb.enabledState && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.enabledState = true;
				CallSafe(mb, "OnEnable");
			}
		}

		static void Deactivate(MonoBehaviour mb, bool stopCoroutines)
		{
			if (mb.enabledState)
			{
				mb.enabledState = false;
				CallSafe(mb, "OnDisable");
			}
			if (stopCoroutines) StopCoroutines(mb, c => true);
		}

		internal static void AwakeNew(List<MonoBehaviour> created)
		{
			foreach (MonoBehaviour mb in created)
				if (!mb.m_destroyed && mb.gameObject.activeInHierarchy) Activate(mb);
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.m_activeSelf == value) return;
			bool was = go.activeInHierarchy;
			go.m_activeSelf = value;
			ActiveStateMaybeChanged(go, was);
		}

		internal static void ActiveStateMaybeChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (now == wasActive) return;
			foreach (Transform t in go.transform.SelfAndDescendants().ToList())
			{
				if (now != t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.components.ToArray())
					if (c is MonoBehaviour mb && !mb.m_destroyed)
					{
						if (now) Activate(mb);
						else { if (deferred != null) deferred.Remove(mb); Deactivate(mb, true); }
					}
			}
		}

		internal static void SetEnabled(Behaviour b, bool value)
		{
			if (b.m_enabled == value) return;
			b.m_enabled = value;
			if (b is MonoBehaviour mb && !mb.m_destroyed && mb.gameObject != null && mb.gameObject.activeInHierarchy)
			{
				if (value) Activate(mb);
				else Deactivate(mb, false);
			}
		}

		// ---- calling scripts
		internal static void CallSafe(MonoBehaviour mb, string method)
		{
			object r;
			Messages.Call(mb, method, null, false, out r);
			if (r is IEnumerator e && method == "Start") StartCoroutine(mb, e, "Start");
		}

		internal static void ReportException(Exception e)
		{
			string key = e.GetType().Name + e.Message + (e.StackTrace ?? "").Split('\n').FirstOrDefault();
			// An exception with the same type, message and first stack line is logged only the
			// first time it occurs, though every occurrence is still raised to the host. Unity
			// logs every uncaught script exception.
			if (reported.Add(key)) Debug.LogException(e);
			EngineLoop.Raise(e);
		}

		// ---- coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (Object.IsNull(owner) || owner.gameObject == null || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner == null ? "" : owner.name) + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, root = routine, methodName = methodName ?? MethodNameOf(routine) };
			c.stack.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}
		static string MethodNameOf(IEnumerator e)
		{
			string n = e.GetType().Name;
			return n.StartsWith("<") && n.IndexOf('>') > 1 ? "\u0001" + n.Substring(1, n.IndexOf('>') - 1) : null;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner && !c.done && which(c)).ToList())
			{
				c.done = true;
				coroutines.Remove(c);
			}
		}

		/// <summary>Runs a coroutine until it yields something to wait for, or ends.</summary>
		static void Advance(Coroutine c)
		{
			c.waitingFor = null; c.resumeAtEndOfFrame = false;
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { ReportException(e); Finish(c); return; }
				if (c.done) return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) { Finish(c); return; }
					continue;
				}
				object y = top.Current;
				c.yieldFrame = Time.frameCount;
				if (y is IEnumerator nested && !(y is Coroutine)) { c.stack.Push(nested); continue; }
				if (y is WaitForSeconds ws) { c.resumeTime = Time.time + ws.seconds; c.waitingFor = ws; return; }
				if (y is WaitForEndOfFrame) { c.resumeAtEndOfFrame = true; c.endPhaseYield = inEndOfFrame; c.waitingFor = y; return; }
				c.waitingFor = y;
				return;
			}
		}
		static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }

		static bool Ready(Coroutine c)
		{
			object w = c.waitingFor;
			if (c.resumeAtEndOfFrame) return inEndOfFrame && (Time.frameCount > c.yieldFrame || !c.endPhaseYield);
			if (Time.frameCount <= c.yieldFrame) return false;
			if (w is WaitForSeconds) return Time.time >= c.resumeTime - 1e-6f;
			if (w is Coroutine other) return other.done;
			if (w is AsyncOperation op) return op.isDone;
			if (w is WWW www) return www.isDone;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			inEndOfFrame = endOfFrame;
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.done) continue;
				if (Object.IsNull(c.owner) || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
				if (c.resumeAtEndOfFrame != endOfFrame) continue;
				if (!Ready(c)) continue;
				Advance(c);
			}
			inEndOfFrame = false;
		}

		// ---- invoke
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, repeat = repeat });
		}
		static void RunInvokes()
		{
			foreach (InvokeEntry i in invokes.OrderBy(i => i.time).ToList())
			{
				if (!invokes.Contains(i)) continue;
				if (Object.IsNull(i.owner)) { invokes.Remove(i); continue; }
				if (Time.time < i.time - 1e-6f) continue;
				if (i.repeat > 0f) i.time += i.repeat; else invokes.Remove(i);
				if (!i.owner.gameObject.activeInHierarchy) continue;
				object r;
				if (!Messages.Call(i.owner, i.method, null, false, out r))
					Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
			}
		}

		// ---- destroy
		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (t > 0f) timedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			else if (!frameDestroys.Contains(obj)) frameDestroys.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			if (obj is GameObject go)
			{
				List<Transform> tree = go.transform.SelfAndDescendants().ToList();
				foreach (Transform t in tree)
					foreach (Component c in t.gameObject.components.ToArray())
						if (c is MonoBehaviour mb) Deactivate(mb, true);
				foreach (Transform t in tree)
					foreach (Component c in t.gameObject.components.ToArray())
						if (c is MonoBehaviour mb && mb.awoken && !mb.m_destroyed) CallSafe(mb, "OnDestroy");
				go.transform.SetParentRaw(null);
				foreach (Transform t in tree)
				{
					foreach (Component c in t.gameObject.components) { c.m_destroyed = true; if (c is MonoBehaviour mb) behaviours.Remove(mb); tickers.Remove(c); }
					t.gameObject.m_destroyed = true;
					objects.Remove(t.gameObject);
					invokes.RemoveAll(i => i.owner != null && i.owner.gameObject == t.gameObject);
				}
			}
			else if (obj is Transform)
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component comp)
			{
				if (comp is MonoBehaviour mb)
				{
					Deactivate(mb, true);
					if (mb.awoken) CallSafe(mb, "OnDestroy");
					behaviours.Remove(mb);
					invokes.RemoveAll(i => i.owner == mb);
				}
				comp.m_destroyed = true;
				tickers.Remove(comp);
				comp.gameObject?.components.Remove(comp);
			}
			else obj.m_destroyed = true;
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> kv in timedDestroys.ToList())
				if (Time.time >= kv.Value - 1e-6f) { timedDestroys.Remove(kv); if (!frameDestroys.Contains(kv.Key)) frameDestroys.Add(kv.Key); }
			while (frameDestroys.Count > 0)
			{
				Object o = frameDestroys[0];
				frameDestroys.RemoveAt(0);
				DestroyNow(o);
			}
		}

		// ---- scenes
		internal static AsyncOperation QueueLoad(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			pendingLoads.Add(() => { LoadScene(name, additive); op.m_done = true; });
			return op;
		}
		internal static AsyncOperation QueueLoad(int index, bool additive)
		{
			if (index < 0 || index >= SceneRegistry.scenes.Count)
			{
				Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
				return new AsyncOperation { m_done = true };
			}
			return QueueLoad(SceneRegistry.scenes[index].Key, additive);
		}

		static void RunLoads()
		{
			while (pendingLoads.Count > 0)
			{
				Action a = pendingLoads[0];
				pendingLoads.RemoveAt(0);
				a();
			}
		}

		static void LoadScene(string name, bool additive)
		{
			int index = SceneRegistry.IndexOf(name);
			if (index < 0)
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive)
			{
				foreach (GameObject go in LiveObjects().Where(g => g.transform.parent == null && !g.dontDestroyOnLoad))
					DestroyNow(go);
				Application.loadedLevelName = name;
				Application.loadedLevel = index;
				levelLoadTime = Time.time;
			}
			string outerScene = loadingScene; List<GameObject> outerObjects = loadingObjects; List<MonoBehaviour> outerDeferred = deferred;
			loadingScene = name; loadingObjects = new List<GameObject>(); deferred = new List<MonoBehaviour>();
			List<GameObject> built = loadingObjects;
			List<MonoBehaviour> toWake = deferred;
			try { SceneRegistry.scenes[index].Value(); }
			catch (Exception e) { ReportException(e); }
			finally
			{
				SceneFields.Fill(built);
				loadingScene = outerScene; loadingObjects = outerObjects; deferred = outerDeferred;
			}
			foreach (MonoBehaviour mb in toWake.ToList())
				if (!mb.m_destroyed && mb.gameObject.activeInHierarchy) Activate(mb);
			if (!additive)
				foreach (MonoBehaviour mb in behaviours.ToList())
					if (!mb.m_destroyed && mb.gameObject.activeInHierarchy && Messages.Has(mb, "OnLevelWasLoaded"))
					{ object r; Messages.Call(mb, "OnLevelWasLoaded", index, true, out r); }
		}

		// ---- the frame
		internal static void Frame(float dt)
		{
			RunLoads();
			Time.frameCount++;
			Time.unscaledDeltaTime = dt;
			Time.unscaledTime += dt;
			Time.realtimeSinceStartup += dt;
			Time.deltaTime = Mathf.Min(dt, Time.maximumDeltaTime) * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.BeginFrame();

			RunStarts();
			fixedAccumulator += Time.deltaTime;
			if (Time.fixedDeltaTime > 0f)
				while (fixedAccumulator >= Time.fixedDeltaTime)
				{
					fixedAccumulator -= Time.fixedDeltaTime;
					Time.fixedTime += Time.fixedDeltaTime;
					float frameDelta = Time.deltaTime;
					Time.deltaTime = Time.fixedDeltaTime;
					CallAll("FixedUpdate");
					Time.deltaTime = frameDelta;
				}
			CallAll("Update");
			RunInvokes();
			RunCoroutines(false);
			foreach (Component c in tickers.ToList())
				if (!c.m_destroyed && c.gameObject.activeInHierarchy)
					try { ((ITicking)c).Tick(Time.deltaTime); } catch (Exception e) { ReportException(e); }
			RunStarts();
			CallAll("LateUpdate");
			if (EngineLoop.CallOnGUI)
			{
				// the keyboard and mouse button events of the frame, each in its own pass, before layout and repaint
				foreach (bool wentDown in new[] { true, false })
					foreach (KeyCode key in Input.KeysChanged(wentDown))
					{
						Event.current = key >= KeyCode.Mouse0 ? new Event { type = wentDown ? EventType.MouseDown : EventType.MouseUp, button = key - KeyCode.Mouse0, mousePosition = Input.mousePosition }
							: new Event { type = wentDown ? EventType.KeyDown : EventType.KeyUp, keyCode = key };
						CallAll("OnGUI");
					}
				Event.current = new Event { type = EventType.Layout };
				CallAll("OnGUI");
				Event.current = new Event { type = EventType.Repaint };
				CallAll("OnGUI");
			}
			RunCoroutines(true);
			RunDestroys();
			RunLoads();
			Input.EndFrame();
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in behaviours.ToList())
				if (!mb.started && mb.awoken && !mb.m_destroyed && mb.m_enabled && mb.gameObject.activeInHierarchy)
				{
					mb.started = true;
					CallSafe(mb, "Start");
				}
		}

		static void CallAll(string method)
		{
			foreach (MonoBehaviour mb in behaviours.ToList())
				if (mb.started && !mb.m_destroyed && mb.m_enabled && mb.enabledState && mb.gameObject.activeInHierarchy && Messages.Has(mb, method))
					CallSafe(mb, method);
		}
	}

	/// <summary>What a scene file would have set: still-null serialized Component/GameObject fields of the scene's behaviours
	/// get the scene's own object of that type, else a blank object named after the field.</summary>
	internal static class SceneFields
	{
		static readonly HashSet<GameObject> blanks = new HashSet<GameObject>();

		internal static void Fill(List<GameObject> built)
		{
			blanks.RemoveWhere(g => g.m_destroyed);
			List<GameObject> scene = new List<GameObject>(built);
			for (int round = 0; round < 3; round++)
			{
				List<GameObject> added = new List<GameObject>();
				foreach (GameObject go in scene.ToList())
				{
					if (go.m_destroyed) continue;
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour mb && mb.GetType().Assembly != typeof(Object).Assembly) FillOne(mb, scene, added);
				}
				if (added.Count == 0) break;
				scene.AddRange(added);
			}
		}

		static void FillOne(MonoBehaviour mb, List<GameObject> scene, List<GameObject> added)
		{
			for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Cloner.IsSerialized(f) || f.GetCustomAttribute<HideInInspector>() != null) continue;
					Type ft = f.FieldType;
					object v = f.GetValue(mb);
					if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft))
					{
						if (Object.IsNull(v as Object) && typeof(Object).IsAssignableFrom(ft))
						{
							// art the scene would have referenced: a blank asset named after the field
							if (!ft.IsAbstract && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null || ft == typeof(Texture2D) || ft == typeof(Material) || ft == typeof(AudioClip))
								f.SetValue(mb, Resources.Placeholder(ft, FieldName(f)));
						}
						else if (v == null) f.SetValue(mb, PlainDefault(ft));
						continue;
					}
					if (!Object.IsNull(v as Object)) continue;
					f.SetValue(mb, Pick(mb, f, ft, scene, added));
				}
		}

		/// <summary>What the scene file gives a serialized field that is not an object reference: "" for a string,
		/// an empty array or list, a fresh instance of a serializable class.</summary>
		static object PlainDefault(Type ft)
		{
			if (ft == typeof(string)) return "";
			if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
			if (ft.IsClass && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(ft, true);
			return null;
		}

		static string FieldName(FieldInfo f)
		{
			string n = f.Name.TrimStart('_');
			return n.StartsWith("m_") ? n.Substring(2) : n;
		}

		/// <summary>For a field of the owner: the object named like the field in the owner's own subtree, else one named like it
		/// anywhere in the scene, else the scene's only object of that type, else a blank named after the field.</summary>
		static Object Pick(MonoBehaviour owner, FieldInfo f, Type ft, List<GameObject> scene, List<GameObject> added)
		{
			string fieldName = FieldName(f);
			bool prefab = fieldName.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
			if (!prefab)
			{
				Func<GameObject, bool> named = g => !g.m_destroyed && !blanks.Contains(g) && string.Equals(g.name, fieldName, StringComparison.OrdinalIgnoreCase);
				Func<GameObject, Object> asType = g => ft == typeof(GameObject) ? g : ft == typeof(Transform) || ft == typeof(Component) ? g.transform : (Object)g.GetComponent(ft);
				foreach (IEnumerable<GameObject> where in new[] { owner.transform.SelfAndDescendants().Select(t => t.gameObject), scene })
					foreach (GameObject g in where.Where(named))
					{
						Object o = asType(g);
						if (o != null && o != (Object)owner) return o;
					}
				if (ft != typeof(GameObject) && ft != typeof(Transform) && ft != typeof(Component))
				{
					// the scene's own objects (not the blanks made for other fields)
					List<Component> candidates = scene.Where(g => !g.m_destroyed && !blanks.Contains(g)).SelectMany(g => g.components)
						.Where(c => !c.m_destroyed && ft.IsInstanceOfType(c)).ToList();
					if (candidates.Count == 1 && candidates[0] != owner) return candidates[0];
				}
			}
			if (ft.IsAbstract && ft != typeof(Component)) return null;
			GameObject go = Blank(owner, fieldName, prefab, added);
			if (ft == typeof(GameObject)) return go;
			return ft == typeof(Transform) || ft == typeof(Component) ? go.transform : go.GetComponent(ft) ?? go.AddComponent(ft);
		}

		static GameObject Blank(MonoBehaviour owner, string name, bool asset, List<GameObject> added)
		{
			GameObject go = new GameObject(name, asset);
			blanks.Add(go);
			if (!asset) { go.transform.SetParentRaw(owner.transform); added.Add(go); }
			return go;
		}
	}
}
