/*
 * Keeps two particle systems following the transform they were first parented to while living
 * outside that hierarchy, and switches their emission on and off. Start detaches the object,
 * LateUpdate records the old parent's pose, and the next Update applies it.
 */
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;

public class ACWeaponSubVFX : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem bulletShots;
    
    [SerializeField]
    private ParticleSystem bulletFake;


    private Transform originalParent;
    private Vector3 latePosition;
    private Quaternion lateRotation;

    private void Start()
    {
        // Emission stays off until StartFire is called.
        StopFire();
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
        // Once the old parent is gone, the last recorded pose is kept.
        if (originalParent == null)
            return;

        latePosition = originalParent.position;
        lateRotation = originalParent.rotation;
    }

    public void StartFire()
    {
        bulletShots.enableEmission = true;
        bulletFake.enableEmission = true;
    }

    public void StopFire()
    {
        bulletShots.enableEmission = false;
        bulletFake.enableEmission = false;
    }
}
