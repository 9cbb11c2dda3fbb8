/*
 * Hides its GameObject the moment the component awakes.
 */
using UnityEngine;

public class DisableOnPlay : MonoBehaviour
{
    void Awake()
    {
        gameObject.SetActive(false);
    }
}
