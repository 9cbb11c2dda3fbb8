/*
 * Plays an apothecary action for one unit and a list of marines, and carries that unit and list
 * through .NET custom serialization, with the marines stored under the "marines" key. HandleEvent
 * starts ProcessCoroutine on the EventManager. The coroutine crossfades the unit's Psi animation
 * and waits 1.1 seconds. It then spawns the receiver prefab on the unit's tile and starts one
 * ProcessUnit coroutine per marine, each spawning the same prefab on that marine's tile. It waits
 * out the rest of the animation and finally posts EventProcessingFinished to the default combat
 * view queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem
{
    [Serializable]
    public class ApothecaryBaseActionEvent : BaseEvent, IResultEvent, ISerializable
    {
        // Data
        public List<SHUnit> marines;

        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        protected ApothecaryBaseActionEvent
            (SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The key must match the one written in GetObjectData, or the list does not
            // round-trip.
            this.marines = SerializationHelper.DeserializeList<SHUnit>(info, "marines");
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="unit">
        /// A <see cref="SHUnit"/>
        /// </param>
        public ApothecaryBaseActionEvent(SHUnit unit, List<SHUnit> marines)
        {
            Unit = unit;
            this.marines = marines;
        }

        // BaseEvent
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base data is written first so the base class's fields travel alongside the marines
            // list.
            base.GetObjectData(info, context);

            // Lists
            SerializationHelper.SerializeList<SHUnit>(info, "marines", this.marines);
        }

         private IEnumerator ProcessCoroutine()
        {
            UnitManager unitManager = UnitManager.GetInstance(Unit);
            float length = unitManager.Animator.CrossFade(AnimationActions.Psi, 0, 0.2f, 1).length;
            yield return new WaitForSeconds(1.1f);
            InstantiateHelper.InstantiatePrefabLimited(ViewManager.Instance.apothecaryReceiverPrefab, 7f, Unit.SafeTile);
            // The per-marine coroutines are started but not awaited, so the finished message below
            // does not wait for them.
            this.marines.ForEach(marine => EventManager.Instance.StartCoroutine(this.ProcessUnit(marine)));
            // The 1.1 seconds already waited is subtracted from the clip length, and the result is
            // clamped to 0–10; a 2.5 s clip leaves 1.4 s, and a 0.8 s clip leaves 0.
            length = Mathf.Clamp(length - 1.1f, 0.0f, 10.0f);
            yield return new WaitForSeconds(length);
            Core.MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, this);
        }

        private IEnumerator ProcessUnit(SHUnit marine)
        {
            InstantiateHelper.InstantiatePrefabLimited(ViewManager.Instance.apothecaryReceiverPrefab, 7f, marine.SafeTile);
            yield return new WaitForSeconds(2f);
        }

        public SHUnit Unit { get; private set; }

        public override bool HandleEvent(IAction action)
        {
            // This returns true at once, and completion is reported later by the coroutine's
            // EventProcessingFinished message.
            EventManager.Instance.StartCoroutine(ProcessCoroutine());
            return true;
        }

    }
}
