/*
 * Identifiers for weapon kits and equipment. They cover marine weapons with Mod1 and Mod2
 * variants, genestealer weapons, mission objects, teleport actions, deployable gear and scanners,
 * with None last.
 */
namespace GarroTix.NetworkedCombatSystem
{
	/// <summary>
	/// Values count from 0 in declaration order, so inserting a member changes every later number.
	/// Because None is last, default(WeaponKitID) is StormBolter, not None.
	/// </summary>
	public enum WeaponKitID
	{
		StormBolter,
		StormBolterMod1,
		StormBolterMod2,
		
		AssaultCannon,
		AssaultCannonMod1,
		AssaultCannonMod2,
		
		HeavyFlamer,
		HeavyFlamerMod1,
		HeavyFlamerMod2,
		
		PowerSword,
		PowerSwordMod1,
		PowerSwordMod2,
		
		ForceSword,
		ForceSwordMod1,
		ForceSwordMod2,
		
		FrostSword,
		FrostSwordMod1,
		FrostSwordMod2,
		
		ChainFist,
		PowerFist,
		Narthecium,
		
		LightningClaws,
		LightningClawsMod1,
		LightningClawsMod2,
		
		WolfClaws,
		WolfClawsMod1,
		WolfClawsMod2,
		
		ForceAxe,
		ForceAxeMod1,
		ForceAxeMod2,
		
		FrostAxe,
		FrostAxeMod1,
		FrostAxeMod2,
		
		/// <summary>
		/// WolfClaw is a single member, separate from the WolfClaws group and its two mods above.
		/// </summary>
		WolfClaw,
		
		StormShield,
		StormShieldMod1,
		StormShieldMod2,
		
		ThunderHammer,
		ThunderHammerMod1,
		ThunderHammerMod2,
		
		/// <summary>
		/// The four Cyclone members are separate variants with no Mod1 or Mod2 naming.
		/// </summary>
		CycloneMissileLauncherFrag,
		CycloneMissileLauncherKrak,
		CycloneMissileLauncherFragKrak,
		CycloneMissileLauncherKrakHalf,
		
		TarantulaHeavyBolter,
		TarantulaHeavyBolterHigh,
		
		Bolter,
		
		CombiMeltaBolter,
		CombiMeltaBolterMod1,
		CombiMeltaBolterMod2,
		
		CombiPlasmaBolter,
		CombiPlasmaBolterMod1,
		CombiPlasmaBolterMod2,
		
		CombiFlamerBolter,
		CombiFlamerBolterMod1,
		CombiFlamerBolterMod2,
		
		GSClaws,
		BLClaws,
		
		ScythingTalons,
		FeederTendrils,
		FleshHooks,
		
		CAT,
		Chalice,
		ServoSkullBundle,
		VitalComponent,
		BattleStandard,
		ArtifactObject,
		PagesObject,
		SalamanderObject,
		GenestealerObject,
		
		TeleportUnit,
		TeleportDeploy,
		TeleportDeployOther,
		
		ServoSkullScanner,
		ServoSkullAttractorMine,
		ProximityMineFrag,
		ProximityMineFlamer,
		MotionDetector,
		PowerFieldGenerator,
		TarantulaSentryGun,
		TarantulaSentryGunHigh,
		
		PlasmaCannon,

		None
	}	
}
