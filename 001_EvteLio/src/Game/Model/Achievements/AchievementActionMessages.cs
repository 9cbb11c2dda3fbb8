/*
 * Action messages for achievements: combat, object handling, turn and mission events, rewards and
 * customisation.
 */
namespace Game.Model.Achievements {
	public enum AchievementActionMessages
	{
		Attack,
		Unjam,
		TurnEnded,
		CPUsed,
		PassObject,
		PickObject,
		MarineExit,
		MarineAwoken,
        Reinforcement,
        MissionFinished,
        MissionFinishedAnyDifficulty,
        UnitRankIncrease,
        RoomCleansed,
        GenestealerEnteredControlRoom,
        SODAchievement,
        FOJAchievement,
        OMAHAchievement,
        SORAchievement,
        ATAAchievement,
        BOSAchievement,
        /// <summary>
        /// Members count from 0 in declaration order, so inserting one shifts every later value.
        /// </summary>
        CustomizeBanner,
        CustomizeTerminator,
        SpaceMarineGainsReward,
        KeeperOfSecretsReward,
        RangedWeaponUpgraded
	}
}
