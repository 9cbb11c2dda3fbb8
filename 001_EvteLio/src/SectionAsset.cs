/*
 * Tags a scene object with the section type chosen in the inspector.
 */
using UnityEngine;

public class SectionAsset : MonoBehaviour
{
    public SectionType sectionType;
}
