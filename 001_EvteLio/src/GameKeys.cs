/// <summary>
/// Names of the rebindable actions in cInput. The names are shown as they are in the key binding
/// list of the options.
/// </summary>
public static class GameKeys
{
    /// <summary>
    /// The string is both the action's name in cInput and its label in the options' key binding
    /// list, so changing it renames the action wherever this constant is used.
    /// </summary>
    public const string CameraPanButton = "Camera Pan Button";
    public const string CameraPanUp = "Camera Pan Up";
    public const string CameraPanDown = "Camera Pan Down";
    public const string CameraPanLeft = "Camera Pan Left";
    public const string CameraPanRight = "Camera Pan Right";
    public const string CameraRotateLeft = "Camera Rotate Left";
    public const string CameraRotateRight = "Camera Rotate Right";
    public const string CameraZoomIn = "Camera Zoom In";
    public const string CameraZoomOut = "Camera Zoom Out";

    public const string Interact = "Interact";
    public const string Overwatch = "Overwatch";
    public const string Reload = "Reload";
    public const string Deheat = "Deheat";
    public const string NextUnit = "Next Unit";
    public const string PrevUnit = "Previous Unit";
    /// <summary>
    /// There are ten numbered selection actions, SelectUnit1 to SelectUnit10, and each string ends
    /// in its own number ("Select Unit 10" for the tenth).
    /// </summary>
    public const string SelectUnit1 = "Select Unit 1";
    public const string SelectUnit2 = "Select Unit 2";
    public const string SelectUnit3 = "Select Unit 3";
    public const string SelectUnit4 = "Select Unit 4";
    public const string SelectUnit5 = "Select Unit 5";
    public const string SelectUnit6 = "Select Unit 6";
    public const string SelectUnit7 = "Select Unit 7";
    public const string SelectUnit8 = "Select Unit 8";
    public const string SelectUnit9 = "Select Unit 9";
    public const string SelectUnit10 = "Select Unit 10";
    public const string EndTurn = "End Turn";
    /// <summary>
    /// The constant's name and its text differ: code uses WorldspaceHidden, while the key binding
    /// list shows "Hide Markers".
    /// </summary>
    public const string WorldspaceHidden = "Hide Markers";
    public const string QuickSave = "Quick Save";
    public const string QuickLoad = "Quick Load";
}
