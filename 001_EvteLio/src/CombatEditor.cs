/*
 * Enums for an editor mode and a camera view type.
 */
using UnityEditor;
using UnityEngine;

public enum EditorMode
{
    Normal,
    Piece
}

public enum CameraType
{
    OVERVIEW,
    STRATEGIC
}
