namespace GarroTix.Achievements
{
	/// <summary>
	/// Where a tracker keeps its progress between sessions.
	/// </summary>
	public interface ITrackerData
	{
		int Value { get; set; }

		/// <summary>
		/// Writes Value to the store.
		/// </summary>
		void Save();
	}
}
