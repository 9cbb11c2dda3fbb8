using UnityEngine;

/// <summary>
/// Temporary component which stores information thats used for environment
/// pieces that isn't stored in scene XML files
/// </summary>
public class SectionProp : SectionAsset
{
    /// <summary>
    /// Adds the collider - for editor use only
    /// </summary>
    public void AddCollider()
    {
        Renderer[] renderers = this.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers)
        {
            // Existing colliders are kept, so calling this more than once adds nothing new.
            if (r.gameObject.collider == null)
            {
                Collider c = r.gameObject.AddComponent<BoxCollider>();
            }
        }
    }
}
