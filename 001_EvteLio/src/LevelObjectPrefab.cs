/*
 * Serializable record pairing a type string with a GameObject prefab.
 */
using System;
using UnityEngine;



/// <summary>
/// Lets Unity serialize and show instances in inspector fields.
/// </summary>
[System.Serializable]
public class LevelObjectPrefab
{
    public string type;
    public GameObject prefab;
}
