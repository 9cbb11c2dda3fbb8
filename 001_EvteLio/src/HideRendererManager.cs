using UnityEngine;

/// <summary>
/// Helper class that can be attached to a wall-prefab-level object (such as a prefab root or empty container) to
/// allow the application to control which walls of the prefab are visible based on direction.
/// Handles visibility via layer to skip render time, but doesn't fade as fading forces very specific test cases, that
/// can be handled in a Material class if needed.
/// </summary>
public class HideRendererManager : MonoBehaviour {

    //=============== PROPERTIES ===============

    public int CurrentDirection { get; private set; }
    public static HideRendererManager Instance { get; private set; }

    //=============== FIELDS ===============
    [SerializeField]
    private System.Collections.Generic.List<RenderSwitch> Renderers = new System.Collections.Generic.List<RenderSwitch>();
    public ShaderPair[] ShaderPairs;
    /// <summary>
    /// Fade speed, not used currently.
    /// </summary>
    public float FadeSpeed = 1f;

    void Awake() {
        Instance = this;
        // 999 matches no direction, so every renderer stays visible until a facing is set.
        CurrentDirection = 999;
    }

    /// <summary>
    /// Cleanup
    /// </summary>
    protected void OnDestroy() {
        Instance = null;
    }

    public void RegisterRenderer(GameObject render, int direction) {
        RenderSwitch tmp = new RenderSwitch(render, direction);
        // A renderer registered late is given the current facing at once.
        tmp.HandleFacing(CurrentDirection);
        Renderers.Add(tmp);
    }

    public void SetFacing(int direction) {
        SetFacingImmediately(direction);
    }

    /// <summary>
    /// Immediately changes facing direction to the given direction using the 8-direction enum
    /// </summary>
    public void SetFacingImmediately(int direction) {
        CurrentDirection = direction;
        //Bugfix to Unity's lovely "I remove while iteration" time issue
        for ( int j = Renderers.Count - 1; j >= 0; j-- ) {
            Renderers[j].HandleFacing(direction);
        }
    }

    /// <summary>
    /// Reset all renderers to their original setting, showing everything
    /// </summary>
    public void ShowAll() {
        SetFacingImmediately(999);
    }

    public void LogInfo() {
        string s = "HideRenderManager:";
        s += "\nCurrentFacing: " + CurrentDirection;
        foreach ( RenderSwitch rs in Renderers ) {
            s += "\n\t" + rs.GetDirection() + " : " + rs.Visible;
        }
        Debug.L(s);
    }
}

/// <summary>
/// Stores reference to full materials for post-fading reset.
/// </summary>
[System.Serializable]
public class MaterialPair {
    public Material Original;
    public Material New;
}

/// <summary>
/// Helper class to store a shader and another shader which will be active during fade time.
/// </summary>
[System.Serializable]
public class ShaderPair {
    public string DefaultShader;
    public Shader OriginalShader;
    public Shader FadeShader;
}

/// <summary>
/// Helperclass which toggles layering
/// </summary>
[System.Serializable]
public class RenderSwitch {
    private GameObject renderer;
    private int direction1;
    private int direction2;
    private int direction3;

    private static int hiddenLayer = -1;
    private static int showLayer = -1;

    public RenderSwitch(GameObject renderer, int direction) {
        // Layer indices are looked up once and shared by all instances.
        if ( hiddenLayer == -1 ) {
            hiddenLayer = LayerMask.NameToLayer("hidden");
            showLayer = LayerMask.NameToLayer("Default");
        }
        this.renderer = renderer;
        // A renderer is hidden for its own direction and both neighbours, e.g. direction 0 hides
        // at 7, 0 and 1.
        direction1 = (direction + 7) % 8;
        direction2 = direction;
        direction3 = (direction + 1) % 8;
    }

    public bool Visible {
        get {
            // Visibility is stored only as the object's layer, so anything else that changes the
            // layer also changes this value.
            return renderer.layer == showLayer;
        }
        set {
            if ( value )
                renderer.layer = showLayer;
            else
                renderer.layer = hiddenLayer;
        }
    }

    /// <summary>
    /// Applies facing settings to the single renderer.
    /// If the direction falls between one of the three accepted ones from creation (1...2...3), kill renderer.
    /// </summary>
    /// <param name="direction"></param>
    /// <returns>True if renderer has been turned on, otherwise false.</returns>
    public bool HandleFacing(int direction) {
        if ( direction == direction1 || direction == direction2 || direction == direction3 ) {
            Visible = false;
            return false;
        } else {
            Visible = true;
            return true;
        }
    }

    public string GetDirection() { return string.Empty + direction1 + ", " + direction2 + ", " + direction3; }
}
