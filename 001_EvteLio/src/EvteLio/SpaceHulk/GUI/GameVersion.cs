namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Version of the game as shown in the main menu, e.g. "1.4.2".
    /// </summary>
    public static class GameVersion
    {
        public const int Major = 1;
        public const int Minor = 0;
        public const int Build = 0;

        public static string GetVersionString()
        {
            return Major + "." + Minor + "." + Build;
        }
    }
}
