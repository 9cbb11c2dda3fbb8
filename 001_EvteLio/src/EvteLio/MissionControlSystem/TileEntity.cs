/*
 * Wraps one trigger tile as a mission entity with two flags. IsBurning reads the tile's Flamed
 * state live from the metadata while a game is running, and reads 0 outside one. IsOccupied has no
 * getter bound and holds whatever is set on it.
 */
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace EvteLio.MissionControlSystem
{
    public class TileEntity : Entity
    {
        public BoolEntity IsBurning = new BoolEntity("IsBurning");
        public BoolEntity IsOccupied = new BoolEntity("IsOccupied");
        TriggerMetadata metadata;

        public TileEntity(string name, TriggerMetadata metadata) : base(name)
        {
            AddChild(IsBurning);
            IsBurning.CustomValueGet = checkBurning;
            this.metadata = metadata;
            AddChild(IsOccupied);
        }

        private float checkBurning(EntityValue sender)
        {
            if (!SceneManager.Instance.IsInGame)
            {
                return 0;
            }
            if (metadata.Tile.Flamed)
            {
                return 1;
            }
            return 0;
        }
    }
}
