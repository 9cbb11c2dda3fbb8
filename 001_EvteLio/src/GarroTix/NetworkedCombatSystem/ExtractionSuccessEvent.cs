/*
 * Announces a unit's successful extraction. HandleEvent starts HandleCoroutine on the EventManager
 * and returns true at once. The coroutine shows a localized notification naming the unit, holds
 * for one second, and only then posts EventProcessingFinished to the default combat view queue.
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
	public class ExtractionSuccessEvent : BaseEvent, IResultEvent 
	{
		#region Serialization

		protected ExtractionSuccessEvent(SerializationInfo info, StreamingContext context) : base(info, context) { }
		
		#endregion

		private IEnumerator HandleCoroutine()
		{
			// Unit must be set, because its LocalizedName fills the placeholder in the success
			// text.
			IngameGUIManager.Instance.ShowNotification(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_EXTRACTION"),
			String.Format(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_EXTRACTION_SUCCESS"), Unit.LocalizedName), true);
			
			yield return new WaitForSeconds(1);

			MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, this);
		}

		public ExtractionSuccessEvent(Model.SHUnit unit)
		{
			Unit = unit;
		}

		public Model.SHUnit Unit { get; private set; }

		public override bool HandleEvent(IAction action)
		{
			EventManager.Instance.StartCoroutine(HandleCoroutine());

			return true;
		}
	}
}
