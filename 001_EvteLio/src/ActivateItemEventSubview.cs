using System.Collections;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

/// <summary>
/// Shows the use of a weapon, kit or power: EventManager.GetSubview gives the one instance of each
/// subclass (a component on the EventManager's object) (a weapon kit names its own as ViewClass). AnimateAttack plays an attack event and
/// reports it finished; ConfirmationTileChanged previews what a target tile would be hit with.
/// This base plays a plain attack: the attacker's attack clip, the targets' reactions a fifth
/// into it, then idle.
/// </summary>
public class ActivateItemEventSubview : MonoBehaviour
{
	public virtual IEnumerator AnimateAttack(AttackEvent attackEvent)
	{
		float length = 0;
		UnitManager um = attackEvent.Attacker != null ? UnitManager.GetInstance(attackEvent.Attacker) : null;
		if (um != null)
			length = um.Animator.CrossFadeWeapon(AnimationActions.Attack, 0, 0.2f, 1f, attackEvent.Weapon).length;

		float beforeLength = length * 0.2f;
		yield return new WaitForSeconds(beforeLength);

		AttackTargetsProcessor targetsProcessor = new AttackTargetsProcessor(attackEvent);
		targetsProcessor.Process(true);

		yield return new WaitForSeconds(length - beforeLength);
		if (um != null)
		{
			um.Animator.AnimateIdleQueued(0.4f, QueueMode.PlayNow);
			um.Animator.SkipDefaultIdle();
		}
		yield return EventManager.Instance.StartCoroutine(targetsProcessor.WaitForAll());
		targetsProcessor.PlayVO();

		AttackEventView.AttackFinished(attackEvent);
	}

	/// <summary>
	/// The tile under the pointer changed while the item is selected; the base shows nothing more
	/// than the confirmation tile the action view selects.
	/// </summary>
	public virtual void ConfirmationTileChanged(SHUnitItem selectedUnitItem, ArrayList usableTiles, SHTileModel targetTile)
	{
	}
}
