/*
 * Marks a section asset as an effect; adds nothing to its base.
 */
using UnityEngine;

public class SectionEffect : SectionAsset
{
}
