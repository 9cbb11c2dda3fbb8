namespace GarroTix.NetworkedCombatSystem.Model.Phases
{	
}
