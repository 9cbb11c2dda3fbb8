using UnityEngine;
using EvteLio.TXEditor.Attributes;

/// <summary>
/// Marks a section piece with its section type.
/// </summary>
public class SectionAsset : MonoBehaviour
{
    public SectionType sectionType;
}
