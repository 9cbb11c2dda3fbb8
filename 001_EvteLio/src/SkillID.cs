/// <summary>
/// Ids of the psychic powers the actions look up in the skills data (Data/Skills); the names are
/// the ids used there.
/// </summary>
public enum SkillID
{
	FuryOfTheSalamander,
	DarkAngelsStorm
}
