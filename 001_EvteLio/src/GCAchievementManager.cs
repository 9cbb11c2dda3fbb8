	/*
	 * Gives the game one shared object, created the first time it is requested, whose connect,
	 * report, show and reset methods all have empty bodies and so have no effect.
	 */
	using UnityEngine;

	using GarroTix.Achievements;
	
	// The achievement manager interface with game center 
	
	public class GCAchievementManager {
		
		/// <summary>
		/// The private constructor makes the Instance getter the only way to obtain an object.
		/// </summary>
		private GCAchievementManager() {
		}
		
		
		static private GCAchievementManager instance = null;
		static public GCAchievementManager Instance {
			get {
				if ( instance == null ) {
					instance = new GCAchievementManager();
				} 
				return instance;
			}
		}
		
		
		public void InitGCConnection() {
		}
		
		public void AchievementReached(Achievement achievement) {
		}
		
		public void ShowGameCenterAchievements() {
		}
		
		
		public void Reset() {
		}
	
	}
