/*
 * Enum choosing a mesh collider or a mesh filter as the decal source.
 */
using UnityEngine;
using UnityEditor;

public enum DecalMode
{
    MESH_COLLIDER,
    MESH_FILTER
}
