/*
 * Tints one tile's renderer for the strategic view. Init registers the tile with the strategic
 * view handler under an id derived from its world position, and the handler then calls SetState.
 * Each state change builds a property block with a _TintColor for that state, or no tint for
 * Normal.
 */
using UnityEngine;
using EvteLio.SpaceHulk.GameObjects;

public class StrategicViewTileState : MonoBehaviour {

    public enum StrategicViewTileStates
    {
        Normal,
        Objective,
        Overwatch,
        OnFire,
        AirDuct
    }

    private readonly Color ObjectiveColor = new Color(0.8f, 0.8f, 0.5f);
    private readonly Color OverwatchColor = new Color(0, 0.8f, 0);
    private readonly Color OnFireColor = new Color(0.8f, 0, 0);
    /// <summary>
    /// Built from 8-bit channels including alpha, unlike the colours above, which keep alpha 1.
    /// </summary>
    private readonly Color AirDuctColor = new Color32(0x00, 0x1c, 0x3a, 0x58);

    private StrategicViewTileStates currentState;
    private StrategicViewTileStates baseState;
    private int registeredTileId;

    public int RegisteredTileId
    {
        get { return registeredTileId; }
    }

    private void Awake()
    {
        // baseState holds the enum default, Normal, so tiles start untinted.
        this.ResetState();
    }

    public void Init()
    {
        int tileId = Manager.SceneManager.GetTileIdByRealWorldPosition(transform.position);
        registeredTileId = tileId;
        // Needs CameraManager and its handler to exist; a tile whose id is already registered is
        // ignored by RegisterTile.
        CameraManager.Instance.StrategicViewHandler.RegisterTile(tileId, gameObject);
    }

    public void SetState(StrategicViewTileStates state)
    {
        // An unchanged state skips the renderer update.
        if (currentState != state)
        {
            currentState = state;
            this.UpdateIcon();
        }
    }

    public void ResetState()
    {
        currentState = baseState;
        this.UpdateIcon();
    }

    public StrategicViewTileStates GetState()
    {
        return currentState;
    }

    private void UpdateIcon()
    {
        // A new block on each call replaces any earlier tint, so switching to Normal removes the
        // colour.
        var propBlock = new MaterialPropertyBlock();

        switch (currentState)
        {
            case StrategicViewTileStates.Normal:
                propBlock.Clear();
                break;
            case StrategicViewTileStates.Objective:
                propBlock.AddColor("_TintColor", ObjectiveColor);
                break;
            case StrategicViewTileStates.OnFire:
                propBlock.AddColor("_TintColor", OnFireColor);
                break;
            case StrategicViewTileStates.Overwatch:
                propBlock.AddColor("_TintColor", OverwatchColor);
                break;
            case StrategicViewTileStates.AirDuct:
                propBlock.AddColor("_TintColor", AirDuctColor);
                break;
        }
        this.renderer.SetPropertyBlock(propBlock);
    }

}
