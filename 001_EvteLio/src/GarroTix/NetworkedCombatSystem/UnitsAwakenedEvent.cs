/*
 * Result event that shows how many units awakened and waits for the player to continue before
 * signalling completion.
 */
using System;
using System.Runtime.Serialization;

using UnityEngine;

using EvteLio.SpaceHulk.GUI;

using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;

namespace GarroTix.NetworkedCombatSystem
{
  [Serializable]
  public class UnitsAwakenedEvent: BaseEvent, IResultEvent
  {
    #region Serialization Stuff
    protected UnitsAwakenedEvent(SerializationInfo info, StreamingContext context) : base(info, context){}
    #endregion

    #region Members
    private int awakenCount, awakenAttackCount;
    #endregion

    #region Initialisation
    public UnitsAwakenedEvent(int awakenCount, int awakenAttackCount)
    {
      this.awakenCount = awakenCount;
      this.awakenAttackCount = awakenAttackCount;
    }

    #endregion

    #region Methods
    private void OnContinue()
    {
      MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, this);
    }

    public override bool HandleEvent(IAction action)
    {
      // Both counts are summed into one number; for example, 2 awakened plus 1
      // awakened-and-attacking gives "3", which goes into the localized text's format placeholder.
      int totalNum = awakenCount + awakenAttackCount;

      string notificationText = string.Format(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_AWAKENING_GENESTEALERS_DORMANT"), totalNum.ToString());

      IngameGUIManager.Instance.ShowNotification(Localizer.GetText("GAME_TEXT_GAMENOTIFICATION_AWAKENING_GENESTEALERS"), 
                                                 notificationText,
                                                 false,
                                                 OnContinue);
      // EventFinished is not called here. Completion is signalled later by OnContinue, through a
      // MessageBroker message, when the notification's continue callback fires.
      return true;
    }
    #endregion
  }
}
