namespace GarroTix.Core
{
    /// <summary>
    /// Enum helpers; SceneLoader names this type through a using alias.
    /// </summary>
    public static class EnumEx
    {
    }
}
