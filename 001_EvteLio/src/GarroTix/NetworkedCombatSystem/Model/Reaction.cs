namespace GarroTix.NetworkedCombatSystem.Model
{		
}
