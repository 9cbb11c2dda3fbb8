namespace GarroTix.NetworkedCombatSystem.Model
{
}
