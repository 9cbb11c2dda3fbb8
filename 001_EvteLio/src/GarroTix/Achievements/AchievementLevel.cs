namespace GarroTix.Achievements
{
	/// <summary>
	/// Steps of an achievement, in rising order; None until the first requirement is met. A
	/// tracker's requirements give the value each step needs.
	/// </summary>
	public enum AchievementLevel
	{
		None,
		Bronze,
		Silver,
		Gold
	}
}
