// The renderer's and the speakers' stand-in for the game scene, beside BoardText: the view the cameras give, the sounds
// asked of the audio stand-in and the result events the EventManager's views played since the last show (watched after
// every frame on the stand-in clock), the blips waiting in the lurk zones, and the mission's outcome once it is set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using EvteLio.MissionControlSystem;
using EvteLio.SpaceHulk.CameraSystem;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

static class BoardViews
{
	static readonly List<string> played = new List<string>();
	// the events being played: the EventManager's current one, and those a unit still plays after its view handed them over
	static readonly Dictionary<IResultEvent, KeyValuePair<string, float>> playing = new Dictionary<IResultEvent, KeyValuePair<string, float>>();
	// the units' overwatch handlers firing (a mover's overwatch shots are played by the shooter's handler, not by an event view of their own)
	static readonly Dictionary<OverwatchHandler, float> firing = new Dictionary<OverwatchHandler, float>();
	static int shownSounds;
	// the game log's length at the end of the last frame, and where the current action's lines (its rolls) begin
	static int logSeen;
	static IAction watchedAction;
	public static int ActionLogStart { get; private set; }

	static string Seconds(float t) { return t.ToString("0.0", CultureInfo.InvariantCulture); }

	/// <summary>After each frame: the events being played, each with the view that plays it (and the unit), from its start to its end on the clock.</summary>
	public static void Watch()
	{
		List<string> log = SHModel.Instance != null ? SHModel.Instance.GameLog : null;
		if (log != null && Combat.ActionResolver?.CurrentAction != watchedAction)
		{
			watchedAction = Combat.ActionResolver.CurrentAction;
			ActionLogStart = Math.Min(logSeen, log.Count);
		}
		logSeen = log != null ? log.Count : 0;
		var now = new Dictionary<IResultEvent, string>();
		foreach (UnitManager unit in UnitManager.All)
			if (unit != null && unit.AsyncEvent != null) now[unit.AsyncEvent] = ", by " + unit.Unit?.Name;
		IResultEvent current = EventManager.Instance != null ? EventManager.Instance.GetCurrentEvent() : null;
		if (current != null && !now.ContainsKey(current)) now[current] = "";
		foreach (IResultEvent evt in playing.Keys.Where(e => !now.ContainsKey(e)).ToList())
		{
			string id = evt.GetType().Name;
			id = (id.EndsWith("Event") ? id.Substring(0, id.Length - 5) : id) + "EventView";
			played.Add(evt.GetType().Name + " (" + (typeof(EventView).Assembly.GetType(id) != null ? id : "itself") + playing[evt].Key + " "
				+ Seconds(playing[evt].Value) + "-" + Seconds(Time.time) + " s)" + (evt is AttackEvent attack ? ": " + BoardText.Attack(attack) : "") + (evt is MoveOKEvent move && move.HasOverwatchEvent()
				? " with overwatch: " + string.Join(", ", move.MoveNodes.Cast<GamePathNode>().SelectMany(n => n.GetAllOverwatchEvents()).Select(BoardText.Attack)) : ""));
			playing.Remove(evt);
		}
		foreach (UnitManager unit in UnitManager.All)
		{
			OverwatchHandler handler = unit != null ? unit.OverwatchHandler : null;
			if (handler != null && handler.PlayingAnimation && !firing.ContainsKey(handler)) firing[handler] = Time.time;
			else if (handler != null && !handler.PlayingAnimation && firing.TryGetValue(handler, out float from))
			{
				played.Add("overwatch fire (OverwatchHandler, by " + unit.Unit?.Name + " " + Seconds(from) + "-" + Seconds(Time.time) + " s)");
				firing.Remove(handler);
			}
		}
		foreach (var evt in now)
			if (!playing.ContainsKey(evt.Key)) playing[evt.Key] = new KeyValuePair<string, float>(evt.Value, Time.time);
	}

	public static void Show(TextWriter output)
	{
		CameraManager cameras = CameraManager.Instance;
		if (cameras != null && cameras.GetActiveCamera() != null)
		{
			Transform view = cameras.GetActiveCamera().transform;
			POVCamera pov = POVCamera.Instance;
			output.WriteLine("  view " + cameras.GetActiveCameraType() + " from (" + Seconds(view.position.x) + ", " + Seconds(view.position.y) + ", " + Seconds(view.position.z)
				+ ") turned " + Mathf.RoundToInt(view.eulerAngles.y) + (pov != null && pov.enabled && pov.camera.enabled && pov.TargetUnit != null ? ", point of view of " + pov.TargetUnit.Name : ""));
		}
		SHModel model = SHModel.Instance;
		// the blips not yet on the board wait in the lurk zones; the zone's radar blip shows where there are some
		if (model.GenestealerData != null)
			foreach (LurkPlace place in model.GenestealerData.LurkPlaces.Values)
			{
				GameObject zone = GameObject.Find("LurkZone_" + place.EntryPoint.Id);
				bool shown = zone != null && zone.transform.Cast<Transform>().Any(c => c.name == "radarBlip(Clone)" && c.gameObject.activeSelf);
				output.WriteLine("  lurk zone tile " + place.EntryPoint.Id + ": " + place.Units.Count + " blips" + (shown ? ", blip shown" : ""));
			}
		if (played.Count > 0) output.WriteLine("  events played: " + string.Join(", ", played));
		played.Clear();
		if (AudioSource.Played.Count > shownSounds) output.WriteLine("  sounds: " + string.Join(", ", AudioSource.Played.Skip(shownSounds)));
		shownSounds = AudioSource.Played.Count;
		// the mission's end: the built-in rules (every marine or every genestealer dead) or a trigger's win state end the combat
		MissionControlManager mission = Manager.MissionControlManager;
		if (Combat.State == CombatState.Finished || Combat.State == CombatState.Draw)
			output.WriteLine("  mission over: " + (Combat.PlayerManager.GetWinner() is Player winner ? winner.Faction + " won" : "no winner") + ", combat "
				+ Combat.State + ", trigger win state " + (mission != null ? mission.GameWinState.ToString() : "-"));
	}
}
