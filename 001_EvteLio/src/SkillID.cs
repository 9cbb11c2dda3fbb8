/// <summary>
/// Ids of the skills, psychic powers, drugs and statuses in the skills data (Data/Skills); the
/// names are the ids used there.
/// </summary>
public enum SkillID
{
	// skills
	QuickTurn,
	SwiftMove,
	SteadyAim,
	SustainedVolley,
	Inspiration,
	Marksman,
	Sentinel,
	Bladesman,
	Breacher,
	// psychic powers
	Smite,
	PsychicStorm,
	MurderousHurricane,
	LivingLightning,
	ForceBarrier,
	Prescience,
	BloodBoil,
	MagicShield,
	Prayer,
	FuryOfTheSalamander,
	NocturnesFire,
	DarkAngelsStorm,
	// apothecary drugs
	Stimulant,
	Poison,
	// statuses
	OverwatchStatus,
	StunnedStatus,
	FlamesStatus,
	AcidStatus
}
