using Game.Model;

namespace GarroTix.NetworkedCombatSystem.Stats
{
}
