/*
 * Holds a unit ID paired with a kill count, both set by the constructor.
 */
namespace EvteLio.SpaceHulk.Achievements
{
    public class UnitKillCount
    {
        public int ID;
        public int Kills;

        public UnitKillCount(int id, int kills)
        {
            ID = id;
            Kills = kills;
        }
    }
}
