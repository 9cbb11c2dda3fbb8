using EvteLio.Helpers;
using UnityEngine;

/// <summary>
/// Takes a renderer and registers it to HideRendererManager starting behavior switch at a given facing.
/// Use with prefabs/wall objects, NOT renderer objects alone, attached to it.
/// </summary>
public class HideIfFacingAway : MonoBehaviour {

    //=============== CONST ===============
    public enum Direction { North, NorthEast, East, SouthEast, South, SouthWest, West, NorthWest };
    //=============== FIELDS ===============

    public Direction FaceTowards;
    public bool AbsoluteRotation;

    void Start() {
        // The manager does not exist yet; the message is only logged when already in game.
        if ( HideRendererManager.Instance == null ) {
            if ( SceneManager.Instance != null && SceneManager.Instance.IsInGame ) {
                Debug.LW("Too soon");
            }
            return;
        }

        // The component belongs on the prefab root; LOD children are reached by tagRecursively.
        if ( name.Contains("_LOD") ) {
            Debug.LogError("HideIfFacing placed directly on a LOD object:" + name, gameObject);
            enabled = false;
            return;
        }
        //Determine if we use affectedDir or absolute facing based on bool
        int absoluteDirection = GetAbsoluteFacing();
        string dirAsString = ((Direction)absoluteDirection).ToString();
        //if we're also SectionBase, stay with this, otherwise override.
        if ( !CompareTag("SectionBase") ) tag = dirAsString;
        if ( ContainsRenderer(gameObject) ) HideRendererManager.Instance.RegisterRenderer(gameObject, absoluteDirection);
        tagRecursively(transform, dirAsString, absoluteDirection);
    }

    /// <summary>
    /// Finds all untagged child renderers to this object and tags/registers them as well. Recursively works.
    /// Makes sure, that even rotated/not directly on the tile materials are handled
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="tag"></param>
    /// <param name="dir"></param>
    private void tagRecursively(Transform parent, string tag, int dir) {
        int i = parent.childCount;
        // Only untagged children are tagged and descended into. Children with their own
        // HideIfFacingAway are not registered here, but their children are still visited.
        while ( i > 0 ) {
            i--;
            Transform child = parent.GetChild(i);
            if ( child.CompareTag("Untagged") || string.IsNullOrEmpty(child.tag) ) {
                if ( ContainsRenderer(child.gameObject) && child.GetComponent<HideIfFacingAway>() == null ) {
                    child.tag = tag;
                    HideRendererManager.Instance.RegisterRenderer(child.gameObject, dir);
                }
                tagRecursively(child, tag, dir);
            }
        }
    }

    private bool ContainsRenderer(GameObject go) {
        if ( go.GetComponent<Renderer>() ) return true;
        if ( go.GetComponent<ParticleSystem>() ) return true;
        return false;
    }

    public int GetAbsoluteFacing() {
        // East (2 * 45 = 90) on an object rotated 180 gives 270, and 270 / 45 = 6, which is West.
        float tmp = AngleHelper.NormalizeDegrees(((int)FaceTowards * 45) + transform.eulerAngles.y);
        return Mathf.RoundToInt(tmp / 45) % 8;
    }

    public void SetAbsoluteFacing(int direction) {
        Debug.L(direction);
        // This is the inverse of GetAbsoluteFacing, removing the object's own Y rotation.
        float relativeAngle = AngleHelper.NormalizeDegrees((direction * 45) - transform.eulerAngles.y);
        Debug.L(relativeAngle);
        FaceTowards = (Direction)Mathf.RoundToInt(relativeAngle / 45);
        Debug.L(FaceTowards);
    }
}
