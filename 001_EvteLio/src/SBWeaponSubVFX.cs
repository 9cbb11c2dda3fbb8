/*
 * Follows the transform it was spawned under while detached from it, applying on each Update the
 * pose recorded in the previous LateUpdate. It drives the fire animation through the animator
 * "State" integer: 1 for mode 0, and 0 on stop.
 */
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;

public class SBWeaponSubVFX : MonoBehaviour
{
    private Animator animator;
    private Transform originalParent;
    private Vector3 latePosition;
    private Quaternion lateRotation;

    void Start()
    {
        animator = GetComponent<Animator>();
        originalParent = this.transform.parent;
        transform.parent = null;
    }

    void Update()
    {
        transform.position = latePosition;
        transform.rotation = lateRotation;
    }

    private void LateUpdate()
    {
        latePosition = originalParent.position;
        lateRotation = originalParent.rotation;
    }

    public void StartFire(int mode)
    {
        // Any other mode leaves the animator unchanged.
        if (mode == 0)
        {
            animator.SetInteger("State", 1);
        }
    }

    public void StopFire()
    {
        animator.SetInteger("State", 0);
    }
}
