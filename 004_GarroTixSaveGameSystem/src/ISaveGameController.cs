namespace GarroTix.SaveGameSystem
{
	public interface ISaveGameController
	{
		/// <summary>
		/// Receives the slot count once, from the first Init.
		/// </summary>
		void Init(int maxSlotNums);
		string New();
		string Save();        // get specific game data to be saved
		void Load(string gameData);   // load specific game data
		void Delete(int slotNum);
	}
}
