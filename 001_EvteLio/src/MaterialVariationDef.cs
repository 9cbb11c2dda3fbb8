/*
 * Serializable pair holding a material's default and frozen variants.
 */
using System;
using UnityEngine;

[Serializable]
public class MaterialVariationDef
{
    public Material defaultMaterial;
    public Material frozenMaterial;
}
