/*
 * Serializable pair naming a material and the material that replaces it.
 */
using System;
using UnityEngine;

[Serializable]
public class MaterialAutoReplaceDef
{
	public Material wrongMaterial;
	public Material correctMaterial;
}
