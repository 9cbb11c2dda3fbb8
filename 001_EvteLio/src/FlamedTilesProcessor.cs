/*
 * Reveals flamed tiles as a spreading wave. After an initial delay the first tile in the list is
 * updated. Each later step updates every not-yet-updated tile at box distance 1 from a tile
 * updated in an earlier step, waiting tileDelay between steps. TurnOnFlames supplies a callback
 * that refreshes tile state, and TurnOnTiles passes each tile the step number (range) in which it
 * was reached.
 */
using System.Collections;
using GarroTix.NetworkedCombatSystem;
using System.Collections.Generic;
using System;

public class FlamedTilesProcessor {
    public static IEnumerator TurnOnFlames(float delay, List<SHTileModel> flamedTiles, float tileDelay) {
        return FlamedTilesProcessor.TurnOnTiles(delay, flamedTiles, tileDelay, delegate(SHTileModel tile, int range) {
            GameManager.Instance.UpdateTileState(tile);
        });
    }

    public static IEnumerator TurnOnTiles(float delay, List<SHTileModel> flamedTiles, float tileDelay, Action<SHTileModel, int> OnUpdateTile) {
        if (flamedTiles == null || flamedTiles.Count == 0)
            yield break;
        yield return new UnityEngine.WaitForSeconds(delay);
        List<SHTileModel> updatedTiles = new List<SHTileModel>(flamedTiles.Count);
        int range = 0;
        // Stops early if a step adds nothing, so tiles not linked to the first tile through
        // distance-1 neighbours are never updated. For example, with tile A, tile B next to A and
        // tile D far away, A gets range 0, B gets range 1 and D is skipped.
        while (updatedTiles.Count != flamedTiles.Count) {
            if (updatedTiles.Count == 0){
                AddUpdateTile(updatedTiles, flamedTiles[0]);
                OnUpdateTile(flamedTiles[0], range);
            }else {
                bool tilesAdded = false;
                // Only tiles updated before this step act as neighbours, so each step grows the
                // wave by exactly one tile of distance.
                int updatedTilesCount = updatedTiles.Count;
                foreach (SHTileModel tile in flamedTiles) {
                    if (updatedTiles.Contains(tile)) continue;
                    for (int i = 0; i < updatedTilesCount; i++) {
                        SHTileModel updatedTile = updatedTiles[i];
                        if (updatedTile.GetBoxDistance(tile) == 1) {
                            if (AddUpdateTile(updatedTiles, tile)) {
                                tilesAdded = true;
                                OnUpdateTile(tile, range);
                            }
                            break;
                        }
                    }
                }

                if (!tilesAdded)
                    yield break;
            }

            yield return new UnityEngine.WaitForSeconds(tileDelay);
			
            range++;
        }
    }

    /// <summary>
    /// Returns false for a tile already in the list, so no tile gets a second callback.
    /// </summary>
    private static bool AddUpdateTile(List<SHTileModel> updatedTiles, SHTileModel tile) {
        if (updatedTiles.Contains(tile))
            return false;
        updatedTiles.Add(tile);
        return true;
    }
}
