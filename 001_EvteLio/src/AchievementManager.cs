using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using GarroTix.Achievements;
using GarroTix.Core;

/// <summary>
/// Creates the achievement trackers listed in Resources/Data/Achievements.xml and hands them the
/// gameplay messages that AchievementsHelper sends to AchievementQueues.Events. Each entry names
/// its code; the tracker class is Game.Model.Achievements.&lt;code&gt;Tracker and its Level
/// children give the value each level needs. A tracker that reaches a higher level is announced
/// on AchievementQueues.Results.
/// </summary>
public class AchievementManager : IMessageSubscriber
{
	private const string DataPath = "Data/Achievements";
	private const string TrackerNamespace = "Game.Model.Achievements.";

	private static AchievementManager instance;
	public static AchievementManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new AchievementManager();
			}
			return instance;
		}
	}

	private readonly List<IAchievementTracker> trackers = new List<IAchievementTracker>();
	private bool initialized;

	private AchievementManager()
	{
	}

	/// <summary>
	/// Only the first call creates the trackers and subscribes to the events queue.
	/// </summary>
	public void Init()
	{
		if (initialized)
		{
			return;
		}
		initialized = true;

		XmlDocument doc = Storage.LoadXmlResource(DataPath);
		if (doc == null)
		{
			Debug.LogError("Achievements data not found: " + DataPath);
			return;
		}

		List<int> messageTypes = new List<int>();
		foreach (XmlNode node in doc.DocumentElement.SelectNodes("Achievement"))
		{
			IAchievementTracker tracker = CreateTracker(node);
			if (tracker == null)
			{
				continue;
			}
			trackers.Add(tracker);
			foreach (int type in tracker.GetProcessableMessageTypes())
			{
				if (!messageTypes.Contains(type))
				{
					messageTypes.Add(type);
				}
			}
		}

		MessageBroker.Instance.AddSubscriber(AchievementQueues.Events, this, messageTypes);
	}

	private IAchievementTracker CreateTracker(XmlNode node)
	{
		string code = XmlHelper.GetAttribute<string>(node, "code");
		Type type = Type.GetType(TrackerNamespace + code + "Tracker");
		if (type == null)
		{
			Debug.LogError("No tracker class for achievement " + code);
			return null;
		}

		Dictionary<AchievementLevel, int> requirements = new Dictionary<AchievementLevel, int>();
		foreach (XmlNode level in node.SelectNodes("Level"))
		{
			requirements[XmlHelper.GetAttribute<AchievementLevel>(level, "name")] = XmlHelper.GetAttribute<int>(level, "value");
		}

		AchievementTracker tracker = (AchievementTracker)Activator.CreateInstance(type, requirements, new PlayerPrefsTrackerData(code));
		string textKey = "ACHIEVEMENT_" + code.ToUpperInvariant();
		Achievement achievement = new Achievement(code, textKey + "_NAME", textKey + "_DESCRIPTION", tracker);
		tracker.Achievement = achievement;
		AchievementRepository.Instance.Achievements[code] = achievement;
		return tracker;
	}

	/// <summary>
	/// Every tracker that lists the message's type processes it. A tracker may send further
	/// messages to the events queue while doing so (a finished mission counts toward its
	/// campaign), which arrive here before this call returns. A tracker that throws is skipped.
	/// </summary>
	public void OnMessage(string queueName, Message message)
	{
		foreach (IAchievementTracker tracker in trackers.ToArray())
		{
			if (!tracker.GetProcessableMessageTypes().Contains(message.MessageType))
			{
				continue;
			}

			AchievementLevel before = tracker.CalculateCurrentLevel();
			AchievementLevel after;
			// a tracker that fails on this mission (one that looks for a unit the squad lacks) costs only its own progress
			try { after = tracker.ProcessMessage(message); }
			catch (Exception e) { Debug.LogError("AchievementError: " + tracker.Achievement.Code + ": " + e.Message); continue; }
			if (after > before)
			{
				Hashtable eventValues = new Hashtable();
				eventValues["code"] = tracker.Achievement.Code;
				MessageBroker.Instance.SendMessage(AchievementQueues.Results, this, AchievementMessages.ACHIEVEMENT_LEVEL_INCREASED, eventValues);
				GCAchievementManager.Instance.AchievementReached(tracker.Achievement);
			}
		}
	}
}
