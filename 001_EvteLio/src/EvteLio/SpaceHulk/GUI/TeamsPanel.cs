/*
 * Turns clicks on squad buttons into a SquadSelect event carrying a squad id: random is 0,
 * genestealer is 1 and the three terminator buttons are 2 to 4. SetAvailable shows or hides the
 * four non-random buttons, while the random button is never touched by it.
 */
using UnityEngine;


using EvteLio.SpaceHulk.GUI;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace EvteLio.SpaceHulk.GUI
{
	public class TeamsPanel : MonoBehaviour {
		
		public void OnButtonClicked(MonoBehaviour sender)
		{
			if(sender.name == "RandomButton")
			{
				this.SquadSelect(0);
			}
			else if(sender.name == "GenestealerButton")
			{
				this.SquadSelect(1);
			}
			else if(sender.name == "Terminator1Button")
			{
				this.SquadSelect(2);
			}
			else if(sender.name == "Terminator2Button")
			{
				this.SquadSelect(3);
			}
			else if(sender.name == "Terminator3Button")
			{
				this.SquadSelect(4);
			}
		}
		
		/// <summary>
		/// A subscriber must be attached before any button is clicked, because OnButtonClicked
		/// raises the event without checking it.
		/// </summary>
		public delegate void SquadSelectDelegate(int squadId);
        public event SquadSelectDelegate SquadSelect;
		
		[SerializeField]
		private MenuButton genestealerButton;
		[SerializeField]
		private MenuButton terminator1Button;
		[SerializeField]
		private MenuButton terminator2Button;
		[SerializeField]
		private MenuButton terminator3Button;
		[SerializeField]
		private MenuButton randomButton;
		
		void OnEnable()
		{
		}
		
		public void SetAvailable(bool genestealer, bool terminator1, bool terminator2, bool terminator3)
		{
			genestealerButton.gameObject.SetActive(genestealer);
			terminator1Button.gameObject.SetActive(terminator1);
			terminator2Button.gameObject.SetActive(terminator2);
			terminator3Button.gameObject.SetActive(terminator3);
		}
		
	}
}
