/*
 * Builds the per-unit level tables once, on first access to Instance, and keeps them for the rest
 * of the run. Each UnitLevels element is keyed by its unitID attribute and parsed by
 * UnitLevels.CreateFromXml.
 */
using System.Collections.Generic;
using System.Xml;

using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
    /// <summary>
    /// What each unit gets level by level (see UnitLevel), read from the files in Data/UnitLevels
    /// when the loader is first used:
    /// &lt;AllUnitLevels&gt;&lt;UnitLevels unitID=".."&gt;&lt;UnitLevel level="1"&gt;...&lt;/UnitLevel&gt;...&lt;/UnitLevels&gt;...
    /// </summary>
    public class UnitLevelsLoader
    {
        private static UnitLevelsLoader instance;

        /// <summary>
        /// Resource folder handed to Storage.LoadXmlResources; every XML file found there is read.
        /// </summary>
        private readonly string folder = "Data/UnitLevels";

        private Dictionary<UnitSHID, UnitLevels> units = new Dictionary<UnitSHID, UnitLevels>();

        private UnitLevelsLoader()
        {
            foreach (XmlDocument file in Storage.LoadXmlResources(folder))
            {
                foreach (XmlNode node in file.DocumentElement.SelectNodes("./UnitLevels"))
                {
                    UnitSHID shid = XmlHelper.GetAttribute<UnitSHID>(node, "unitID");
                    // Assigning through the indexer means a later element with the same unitID
                    // replaces an earlier one instead of throwing.
                    units[shid] = UnitLevels.CreateFromXml(node);
                }
            }
        }

        public static UnitLevelsLoader Instance
        {
            get
            {
                // The first access runs the constructor, which parses every file; later accesses
                // return the same instance.
                if (instance == null)
                {
                    instance = new UnitLevelsLoader();
                }
                return instance;
            }
        }

        public Dictionary<UnitSHID, UnitLevels> Units
        {
            // Returns the dictionary itself, so callers see, and can change, the loader's own
            // table.
            get { return units; }
        }
    }
}
