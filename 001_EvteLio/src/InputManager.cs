/*
 * A scene singleton that picks an input receiver when it wakes. While combat is in the Game state
 * it calls the receiver's UpdateInput and LateUpdateInput every frame. It also holds the
 * controls-enabled flag that IOSInput reads.
 */
using UnityEngine;
using EvteLio.SpaceHulk.GUI;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;

/// <summary>
/// Message queue names, and IOSInput posts pan messages to Default.
/// </summary>
public static class InputManagerQueues
{
    public static readonly string Default = "InputManagerQueueDefault";
    public static readonly string GUIQueue = "GUIQueue";
}

public class InputManager : MonoBehaviour
{
    public readonly bool standaloneModeIOSEditor;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null before one exists and after it is
    /// destroyed.
    /// </summary>
    private static InputManager instance;
    private IInput inputReceiver;

    private bool controlsEnabled = false;
    private bool mobileMode = false;
    private bool gamePadMode = false;

    // using instance
    public static InputManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Set only when IOSInput is chosen in Awake, and null otherwise.
    /// </summary>
    public IOSInput IOSInputReference { get; private set; }
    
    public bool MobileMode
    {
        get { return mobileMode; }
    }

    public bool GamePadMode
    {
        get { return gamePadMode; }
        set {gamePadMode = value;}
    }

    public bool ControlsEnabled
    {
        get { return controlsEnabled; }
    }

    private void Awake()
    {
        instance = this;
        
        controlsEnabled = true; 
		mobileMode = false;
        
        // use standalone mode - perform simulated tap options
        if (!mobileMode || Application.isEditor && standaloneModeIOSEditor)
            inputReceiver = new StandaloneInput();
        // mobile mode - use touch input
        else
            inputReceiver = IOSInputReference = new IOSInput();
    }

    protected void OnDestroy()
    {
        instance = null;
    }

    private void Update()
    {
        // Input is neither updated nor eased outside the combat Game state.
        if (Combat.State != CombatState.Game)
            return;

        if (inputReceiver == null)
        {
            Debug.LogError("Input receiver is null !");
            return;
        }

        inputReceiver.UpdateInput();
    }

    private void LateUpdate()
    {
        if (Combat.State != CombatState.Game)
            return;

        if (inputReceiver == null)
        {
            Debug.LogError("Input receiver is null !");
            return;
        }

        inputReceiver.LateUpdateInput();
    }
    
    public void EnableControls()
    {
        controlsEnabled = true;
    }

    /// <summary>
    /// Besides blocking input, this clears a pending tile confirmation and the hover tile, but only
    /// when the current action manager is an ActionManager.
    /// </summary>
    public void DisableControls()
    {
        controlsEnabled = false;

        // reset hover 
        ActionManager actionManager = ActionManager.Instance as ActionManager;
        if (actionManager != null)
        {
            actionManager.ClearTileToConfirm();
            GameInputHelper.Instance.ResetLastOverTile();
        }
    }
}
