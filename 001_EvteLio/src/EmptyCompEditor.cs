/// <summary>
/// Component editor with an empty Init, so it sets up nothing.
/// </summary>
public class EmptyCompEditor : ComponentEditorBase
{
    public override void Init()
    {
    }
}
