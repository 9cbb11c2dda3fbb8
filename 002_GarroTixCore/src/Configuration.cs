using System;
using System.Reflection;

namespace GarroTix.Core
{
    /// <summary>
    /// Settings the libraries read: the save format, the resource paths of the generators' data,
    /// and type lookup by name across the loaded assemblies.
    /// </summary>
    public static class Configuration
    {
        /// <summary>
        /// True writes the save slots encrypted (.ft); false writes plain XML (.xml).
        /// </summary>
        public static bool USE_ENCRYPTED_SAVE = true;

        /// <summary>
        /// Folder of the game data under Resources.
        /// </summary>
        public static string RESOURCE_BASE_PATH = "Data/";

        public static string UNITGENERATOR_CONFIG_FILE = "UnitGenerator/UnitGeneratorConfig";

        /// <summary>
        /// Finds a type by its full name in any loaded assembly; null when none has it.
        /// </summary>
        public static Type GetType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = asm.GetType(typeName);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }
    }
}
