/*
 * Holds the game's tuning numbers as static readonly fields: ranges, action and psi costs, deploy
 * limits, XP per enemy type, difficulty bonuses and class colours. One helper paints a UI sprite
 * in the colour of a unit class. Because the fields are static readonly rather than const, other
 * code reads each value from this class at run time instead of copying it in at build time.
 */
using GarroTix.NetworkedCombatSystem.Model;

public static class GameConstants
{
	public static readonly int SergeantCPRange = 9;
	public static readonly int AllyMoralityBoostCPRange = 5;
	public static readonly int AllyMoralityBoostCPBonus = 1;
	public static readonly int OverwatchRange = 12;
	public static readonly int MalfunctionRange = 2;
	public static readonly int AcidMawRange = 1;
	public static readonly int DefendPSICost = 2;
	public static readonly int HitPSICost = 5;
	public static readonly int FacingBonusSide = 10;
	public static readonly int FacingBonusBack = 20;
	public static readonly int DoorToughness = 6;
	public static readonly int MaxVolatileAttacks = 4;
	public static readonly int VolatileChance = 10;
	public static readonly int GuardBonus = 10;
	public static readonly int BlastPenalty = 2;
	public static readonly int FrozenBonus = 10;
	public static readonly int MaxUnitLevel = 10;
	public static readonly int StatPointsPerLevelUp = 4;
	/// <summary>
	/// Experience grows with the enemy type index: 10, 15, 20 and 30 for types 0 to 3.
	/// </summary>
	public static readonly int EnemyXpType0 = 10;
	public static readonly int EnemyXpType1 = 15;
	public static readonly int EnemyXpType2 = 20;
	public static readonly int EnemyXpType3 = 30;

	public static readonly int LevelObjectActionAPCost = 1;
	public static readonly int OverwatchAPCost = 2;
	public static readonly int TeleportUnitAPCost = 2;
	public static readonly int TeleportDeployOtherAPCost = 1;
	public static readonly int ServoSkullScannerAPCost = 1;
	public static readonly int ProximityMineAPCost = 1;
	public static readonly int PowerFieldGeneratorAPCost = 1;
	public static readonly int TarantulaSentryAPCost = 1;
	public static readonly int UnheatAPCost = 1;
	public static readonly int PrayerAPCost = 4;

	/// <summary>
	/// Psi costs run from 1 to 4, and LivingLightning, MurderousHurricane and Smite share the top
	/// cost of 4.
	/// </summary>
	public static readonly int PresciencePsiCost = 1;
	public static readonly int ForceBarrierPsiCost = 2;
	public static readonly int PsychicStormPsiCost = 3;
	public static readonly int LivingLightningPsiCost = 4;
	public static readonly int MurderousHurricanePsiCost = 4;
	public static readonly int BloodBoilPsiCost = 2;
	public static readonly int SmitePsiCost = 4;
	public static readonly int PrescienceRange = 6;
	public static readonly int BloodBoilAreaAttackRange = 5;
	public static readonly int SmiteTargetAttackRange = 6;

	public static readonly int LineOfSightBaseRange = 10;
	public static readonly int PerceptionBaseRange = 6;
	public static readonly int CommandBaseRange = 6;
	public static readonly int CommandRangeToTilesFactor = 6;
	public static readonly int PerceptionRangeToTilesFactor = 2;
	public static readonly int TeleportDistance = 5;
	
	public static readonly int DefaultObjectPerceptionRange = 8;
	public static readonly int CATPerceptionRange = 4;
	public static readonly int ServoSkullScannerPerceptionRange = 8;
	public static readonly int MotionDetectorPerceptionRangeBonus = 3;
	public static readonly int ProximityMineDamage = 1;
	public static readonly int ProximityMineRange = 1;
	public static readonly int PowerFieldGeneratorRange = 10;
	public static readonly int PowerFieldGeneratorDeployRange = 6;
	public static readonly int PowerFieldGeneratorLifes = 2;
	public static readonly int TarantulaSentryGunPerceptionRange = 8;
	public static readonly int TarantulaSentryGunRange = 15;
	public static readonly int TarantulaSentryGunDeployRange = 2;
	public static readonly int TarantulaSentryGunLifes = 2;

	/// <summary>
	/// Colours are UnityEngine.Color values with red, green, blue and alpha each in 0..1, and all
	/// five class colours are fully opaque.
	/// </summary>
	public static readonly UnityEngine.Color SergeantClassColor = new UnityEngine.Color(0.5f, 0.784f, 1f, 1f);
	public static readonly UnityEngine.Color LibrarianClassColor = new UnityEngine.Color(0.329f, 0.251f, 0.905f, 1f);
	/// <summary>
	/// 255f / 255f is 1, so the apothecary colour is plain white.
	/// </summary>
	public static readonly UnityEngine.Color ApothecaryClassColor = new UnityEngine.Color(255f / 255f, 255f / 255f, 255f / 255f, 1f);
	public static readonly UnityEngine.Color HeavyClassColor = new UnityEngine.Color(1f, 0.54f, 0f, 1f);
	public static readonly UnityEngine.Color TerminatorClassColor = new UnityEngine.Color(0.235f, 0.886f, 0.5725f, 1f);

	/// <summary>
	/// The easy setting gives the same AP bonus as normal (1) but twice the CTH bonus (10 against
	/// 5).
	/// </summary>
	public static readonly int EasyAPBonus = 1;
	public static readonly int EasyCTHBonus = 10;
	public static readonly int NormalAPBonus = 1;
	public static readonly int NormalCTHBonus = 5;
	public static readonly int BloodAngelLibrarianPSIBonus = 5;
	
	public static readonly UnityEngine.Color IconColor = new UnityEngine.Color(0.3f, 0.9f, 0.6f, 1f);
	
	/// <summary>
	/// Writes straight into sprite.color, replacing the previous colour, so the sprite must not be
	/// null.
	/// </summary>
	public static void SetClassColor(UnitClassID classID, UISprite sprite)
	{
		switch (classID)
		{
			case UnitClassID.Sergeant:
				sprite.color = SergeantClassColor;
				break;
			case UnitClassID.Librarian:
				sprite.color = LibrarianClassColor;
				break;
			case UnitClassID.Apothecary:
				sprite.color = ApothecaryClassColor;
				break;
			case UnitClassID.HeavyMarine:
				sprite.color = HeavyClassColor;
				break;
			// Any class not matched above, whether a terminator or any other UnitClassID value,
			// gets the terminator colour, so a class that needs a different colour needs its own
			// case here.
			default:
				sprite.color = TerminatorClassColor;
				break;
		}
	}
}
