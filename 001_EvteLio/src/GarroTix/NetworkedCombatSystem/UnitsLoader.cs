using System.Collections.Generic;
using System.Xml;

using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
    /// <summary>
    /// The unit definitions (PlayerUnit) of every UnitSHID, read from the files in Data/Units:
    /// &lt;Units&gt;&lt;Unit unitID=".." nameKey=".." prefab=".." class=".."&gt;&lt;Stats .../&gt;&lt;/Unit&gt;...
    /// The files are read when the loader is first used.
    /// </summary>
    public class UnitsLoader
    {
        private static UnitsLoader instance;

        private readonly string folder = "Data/Units";

        private Dictionary<UnitSHID, PlayerUnit> playerUnits = new Dictionary<UnitSHID, PlayerUnit>();

        private UnitsLoader()
        {
            foreach (XmlDocument file in Storage.LoadXmlResources(folder))
            {
                foreach (XmlNode node in file.DocumentElement.SelectNodes("./Unit"))
                {
                    PlayerUnit unit = PlayerUnit.CreateFromXml(node);
                    // A later definition of the same unit replaces the earlier one.
                    playerUnits[unit.SHID] = unit;
                }
            }
        }

        public static UnitsLoader Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UnitsLoader();
                }
                return instance;
            }
        }

        public Dictionary<UnitSHID, PlayerUnit> PlayerUnits
        {
            get { return playerUnits; }
        }
    }
}
