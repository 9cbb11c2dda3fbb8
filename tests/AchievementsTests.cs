using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.Model.Achievements;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using Xunit;

/// <summary>Achievements: Mission 1 won from the start (EndgameTests' script) counts its mission achievement, stored in the
/// store's stats (shown by the start's show); after a restart the store still holds it. The tutorial's end sends nothing.</summary>
public class AchievementsTests
{
	class Heard : IMessageSubscriber
	{
		public readonly List<Message> Messages = new List<Message>();
		public void OnMessage(string queueName, Message message) { Messages.Add(message); }
	}

	[Fact]
	public void AWonMissionIsStoredInTheStoreAndKeptAfterARestartButTheTutorialDoesNotCount()
	{
		string dir = Directory.CreateTempSubdirectory("achievements").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		string first = StartTests.Run(dir, EndgameTests.Win.Concat(new[] { "quit" }).ToArray());
		Assert.DoesNotContain("store stats:", first.Substring(0, first.IndexOf("> click tile 32")));
		StartTests.AssertInOrder(first, "> click tile 32", "> show", "store stats: ", "SOD1_STAT=1", "Finished, turn 2");
		string second = StartTests.Run(dir, "show", "quit");
		StartTests.AssertInOrder(second, "> show", "scene MainMenu", "store stats: ", "SOD1_STAT=1");

		// the gate of the tutorial campaign: its mission's end sends no message to the trackers, a story mission's does
		Mission.Start();
		GameDifficulty difficulty = WorldModel.Instance.GameDifficulty;
		Heard heard = new Heard();
		MessageBroker.Instance.AddSubscriber(AchievementQueues.Events, heard, new List<int> { (int)AchievementActionMessages.MissionFinished });
		try
		{
			WorldModel.Instance.GameDifficulty = GameDifficulty.Normal;
			GameController.StartSingleGame("Tutorial/Intro 1");
			AchievementsHelper.SendMissionFinishedMessage();
			Assert.Empty(heard.Messages);
			GameController.StartSingleGame("SinOfDamnation_SE/Mission 1");
			AchievementsHelper.SendMissionFinishedMessage();
			Assert.Single(heard.Messages);
		}
		finally { MessageBroker.Instance.RemoveSubscriber(heard); WorldModel.Instance.GameDifficulty = difficulty; }
	}
}
