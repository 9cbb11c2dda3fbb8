/*
 * Announces that a unit's extraction has started or failed, depending on Started. HandleEvent
 * launches HandleCoroutine on the EventManager and returns true without waiting. The coroutine
 * formats the chosen text with the unit's localized name, shows it, waits one second, and then
 * posts EventProcessingFinished to the default combat view queue.
 */
using System;
using EvteLio.SpaceHulk.GUI;
using GarroTix.Core;
using UnityEngine;
using System.Collections;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem
{
	[Serializable]
	public class ExtractionSwitchEvent : BaseEvent, IResultEvent 
	{
		#region Serialization

		protected ExtractionSwitchEvent(SerializationInfo info, StreamingContext context) : base(info, context) { }
		
		#endregion

		private IEnumerator HandleCoroutine()
		{
			// When Started is false, the failed text is shown. Both branches use the same title
			// key and differ only in the body text, so Unit must be non-null in either case.
			if(Started)
			    IngameGUIManager.Instance.ShowNotification(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_EXTRACTION"),
			        String.Format(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_EXTRACTION_STARTED"), Unit.LocalizedName), true);
			else
                IngameGUIManager.Instance.ShowNotification(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_EXTRACTION"),
                    String.Format(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_EXTRACTION_FAILED"), Unit.LocalizedName), true);
			
			yield return new WaitForSeconds(1);

			MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, this);
		}

		public ExtractionSwitchEvent(Model.SHUnit unit, bool started)
		{
			Unit = unit;
			Started = started;
		}

		public Model.SHUnit Unit { get; private set; }

		public bool Started { get; private set; }

		public override bool HandleEvent(IAction action)
		{
			EventManager.Instance.StartCoroutine(HandleCoroutine());

			return true;
		}
	}
}
