/*
 * Keeps the strategic map overlay in step with game state. Tiles register their state components
 * by id, and Activate recolours them and respawns unit status icons. Tile colouring runs in a
 * fixed order: reset to Normal, then the overwatch fields of Faction1 units, then fire and air
 * ducts, so later states win. Icons from the previous Activate are destroyed before new ones are
 * built. Separately, the handler subscribes to the default camera queue and activates the
 * strategic camera when a message of type 14 arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EvteLio.SpaceHulk.CameraSystem
{
public class StrategicViewHandler : IMessageSubscriber
{
    private const int StrategicViewMessageType = 14;

    private StrategicCamera strategicCam;
    /// <summary>
    /// Maps a tile id to its state component; filled by RegisterTile, where the first registration
    /// for an id wins.
    /// </summary>
    private Dictionary<int, StrategicViewTileState> registeredTiles;
    /// <summary>
    /// Icons spawned by the last UpdateTerminatorUnitIcons call, kept so the next call can destroy
    /// them.
    /// </summary>
    private List<GameObject> terminatorsWithSpecialState;

    public StrategicViewHandler(StrategicCamera aCamera)
    {
        registeredTiles = new Dictionary<int, StrategicViewTileState>();
        terminatorsWithSpecialState = new List<GameObject>();
        strategicCam = aCamera;
        this.InitSubscriptions();
    }

    public void OnMessage(string queueName, Message message)
    {
        if ((message.MessageType == StrategicViewMessageType))
        {
            strategicCam.Activate();
        }
    }

    #region privates

    private void InitSubscriptions()
    {
        var msgTypes = new List<int>();
        msgTypes.Add(StrategicViewMessageType);
        MessageBroker.Instance.AddSubscriber(CameraEventQueues.Default, this, msgTypes);
    }

    public void RegisterTile(int tileId, GameObject tile)
    {
        // A duplicate id is logged and ignored, leaving the earlier tile in place.
        if (registeredTiles.ContainsKey(tileId))
        {
            Debug.Log("Tile trying to register existing tile id " + tileId);
            return;
        }
        StrategicViewTileState state = tile.GetComponent<StrategicViewTileState>();
        registeredTiles.Add(tileId, state);
    }

    #endregion

	public void Activate()
	{
		UpdateTileIcons();
		UpdateTerminatorUnitIcons();
	}
	
	void UpdateTileIcons()
	{
		// Reset all tiles to normal
		foreach (int tileId in registeredTiles.Keys)
		{
			registeredTiles[tileId].SetState(StrategicViewTileState.StrategicViewTileStates.Normal);
		}
		
		// Gather LoS 
		ArrayList aliveUnits = SHModel.Instance.GetAlivePlayingGameUnits(UnitFaction.Faction1);
		foreach (SHUnit unit in aliveUnits)
		{			
			// Only units in overwatch mode paint their line-of-sight tiles; a LoS tile with no
			// registered state is logged as an error.
			if (unit.OverwatchMode)
            {
                ArrayList losTiles = unit.GetLoSTiles();
				foreach (SHTileModel tile in losTiles)
				{
					if (registeredTiles.ContainsKey(tile.Id))
                    {
                        registeredTiles[tile.Id].SetState(StrategicViewTileState.StrategicViewTileStates.Overwatch);
                    }
                    else
					{
						Debug.LogError("Setting overwatch for unit - tile NOT found: " + tile.Id);
					}
				}
            }
        }

		{
			// Flamed tiles become OnFire and skip the air duct check, so fire wins over both an
			// air duct and an overwatch colour set above; unregistered tiles are skipped without a
			// log.
			foreach (SHTileModel tile in SHModel.Instance.Grid.Tiles)
			{
				StrategicViewTileState tileState;
				if (!registeredTiles.TryGetValue(tile.Id, out tileState)) continue;

			    if (tile.Flamed)
			    {
                    tileState.SetState(StrategicViewTileState.StrategicViewTileStates.OnFire);
			        continue;
			    }
                // A non-burning air duct replaces any overwatch colour on that tile.
                if (tile.IsAirDuct)
                {
                    tileState.SetState(StrategicViewTileState.StrategicViewTileStates.AirDuct);
                }
            }
		}
    }

    void UpdateTerminatorUnitIcons()
    {
        // Destroy current ones
        foreach (GameObject terminatorState in terminatorsWithSpecialState)
        {
            // Object.Destroy takes effect at the end of the frame, but the list is cleared at once
            // so the old icons are no longer tracked.
            Object.Destroy(terminatorState);
        }
        terminatorsWithSpecialState.Clear();
        // And rebuild
        ArrayList terminatorUnits = SHModel.Instance.GetAlivePlayingGameUnits(UnitFaction.Faction1);
        foreach (SHUnit unit in terminatorUnits)
        {
            // Guard takes priority over overwatch, so a unit gets at most one of these two icons,
            // placed 0.2 above its view.
            if (unit.GuardMode)
            {
                var position = UnitManager.GetInstance(unit).transform.position;
                position.y += 0.2f;
                GameObject guardIcon = Object.Instantiate(ViewManager.Instance.unitGuardIconPrefab) as GameObject;
                guardIcon.transform.position = position;
                terminatorsWithSpecialState.Add(guardIcon);
            }
            else if (unit.OverwatchMode)
            {
                var position = UnitManager.GetInstance(unit).transform.position;
                position.y += 0.2f;
                GameObject overwatchIcon = Object.Instantiate(ViewManager.Instance.unitOverwatchIconPrefab) as GameObject;
                overwatchIcon.transform.position = position;
                terminatorsWithSpecialState.Add(overwatchIcon);
            }
            // The jammed icon is added independently, at 0.4 so it sits above the guard or
            // overwatch icon, when an overwatch weapon exists and is overheated.
            if (unit.GetOverwatchWeapon() != null && unit.GetOverwatchWeapon().Overheated)
            {
                var position = UnitManager.GetInstance(unit).transform.position;
                position.y += 0.4f;
                GameObject overwatchIcon = Object.Instantiate(ViewManager.Instance.unitJammedIconPrefab) as GameObject;
                overwatchIcon.transform.position = position;
                terminatorsWithSpecialState.Add(overwatchIcon);
            }
        }
    }
}
}
