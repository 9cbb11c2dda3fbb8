/*
 * Builds the tree of mission-control entities that mission scripts read and write, and binds many
 * of them to live game state. Initialize creates root groups under the manager: level, constants,
 * turn and game info, SpaceMarines, Tyranids, Objects, Tutorial, Random and the M4 flags. It then
 * attaches getter and setter delegates that read from or write to SHModel, SHTurnController,
 * WorldModel, CameraManager, SceneManager or TutorialManager. Many bindings are attached only if
 * SHModel.Instance already exists when Initialize runs. The method finishes by registering one
 * end-of-turn trigger that gives the Tyranids the win once no marine is in play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace EvteLio.MissionControlSystem
{
    /// <summary>
    /// Static class used by MissionControlManager to create the initial entity tree.
    /// </summary>
    public static class MCMEntityInitialization
    {
        /// <summary>
        /// Initializes all the entities in the entity tree
        /// </summary>
        public static void Initialize()
        {
            // Logged before any entity is created, so the message appears even when a later step
            // in this long setup throws.
            Debug.LogInfo((int) DebugSection.Areas.AIAndMission, "MissionControlManager initialized.");
        
            // All root entities and the trigger are registered on this one manager, fetched
            // through Manager.MissionControlManager; InitializeWorldValues fetches it through
            // MissionControlManager.Instance instead.
            MissionControlManager manager = Manager.MissionControlManager;
                
            // The Level group is stored on the manager, so other code can find level components by
            // child name. M4_ZonesCleansedGetter and M4_IsDeadOrAoutOfAmmo below look for
            // Zone_RoomNorth under it.
            manager.Level = new Entity("Level");
            manager.Level.Description = "All components placed in the leves will be found under this item";
            manager.AddRootEntity(manager.Level);
        
            // Two fixed constants holding 0 and 1 are added at root level and flagged
            // non-serializable. The trigger at the end of this method assigns True in its effect
            // expression.
            Entity constantFalse = new Constant("False", 0);
            constantFalse.Description = "A constant always returning 0. Cannot be set.";
            manager.AddRootEntity(constantFalse);
            constantFalse.IsSerializable = false;
        
            Entity constantTrue = new Constant("True", 1);
            constantTrue.Description = "A constant always returning 1. Cannot be set.";
            manager.AddRootEntity(constantTrue);
            constantTrue.IsSerializable = false;
                        
            // TurnCount gets its getter only when SHModel.Instance exists at setup, although the
            // getter itself reads SHTurnController rather than SHModel.
            EntityValue turnCount = new EntityValue("TurnCount");
            if (SHModel.Instance != null)
                turnCount.CustomValueGet = TurnCountGetter;
            manager.AddRootEntity(turnCount);
            turnCount.IsSerializable = false;

            // Var1 to Var9 get neither a getter nor a setter, so they are plain values owned by
            // the scripts. Unlike the live-bound entities, they are flagged serializable.
            EntityValue var1 = new EntityValue("Var1");
            manager.AddRootEntity(var1);
            var1.IsSerializable = true;

            EntityValue var2 = new EntityValue("Var2");
            manager.AddRootEntity(var2);
            var2.IsSerializable = true;

            EntityValue var3 = new EntityValue("Var3");
            manager.AddRootEntity(var3);
            var3.IsSerializable = true;

            EntityValue var4 = new EntityValue("Var4");
            manager.AddRootEntity(var4);
            var4.IsSerializable = true;

            EntityValue var5 = new EntityValue("Var5");
            manager.AddRootEntity(var5);
            var5.IsSerializable = true;

            EntityValue var6 = new EntityValue("Var6");
            manager.AddRootEntity(var6);
            var6.IsSerializable = true;

            EntityValue var7 = new EntityValue("Var7");
            manager.AddRootEntity(var7);
            var7.IsSerializable = true;

            EntityValue var8 = new EntityValue("Var8");
            manager.AddRootEntity(var8);
            var8.IsSerializable = true;

            EntityValue var9 = new EntityValue("Var9");
            manager.AddRootEntity(var9);
            var9.IsSerializable = true;

            // WorldVar1 to WorldVar3 are created between the mission variables and the game-type
            // entities. Their values are kept in WorldModel rather than in the entities.
            InitializeWorldValues();

            // GameTypeCoop, GameTypeVS, GameTypeSingle and GameTypeHotseat hold the fixed numbers
            // 0 to 3. GameTypeGetter returns numbers cast from the GameTypes enum, so comparing
            // GameType with one of these entities only lines up while that enum uses the same
            // numbers.
            EntityValue gametypecoop = new EntityValue("GameTypeCoop", 0);
            manager.AddRootEntity(gametypecoop);

            EntityValue gametypevs = new EntityValue("GameTypeVS", 1);
            manager.AddRootEntity(gametypevs);

            EntityValue gametypesingle = new EntityValue("GameTypeSingle", 2);
            manager.AddRootEntity(gametypesingle);

            EntityValue GameTypeHotseat = new EntityValue("GameTypeHotseat", 3);
            manager.AddRootEntity(GameTypeHotseat);

            // GameType and GameDifficulty always get their getter, because both getters check
            // SHModel.Instance themselves and read -1 when it is missing.
            EntityValue gametype = new EntityValue("GameType");
            manager.AddRootEntity(gametype);
            gametype.CustomValueGet = GameTypeGetter;

            EntityValue difficulty = new EntityValue("GameDifficulty");
            manager.AddRootEntity(difficulty);
            difficulty.CustomValueGet = GameDifficultyGetter;
            
            //----------------------
            // Space marines related variables
            //----------------------
            
            manager.SpaceMarines = new Entity("SpaceMarines");
            // The SpaceMarines group is kept on the manager. M4_IsDeadOrAoutOfAmmo resolves dotted
            // child paths under it, such as Weapon1.TotalAmmoLeft below a named marine.
            manager.AddRootEntity(manager.SpaceMarines);

            // HasWon has a setter but no getter. Assigning any nonzero value sets the manager's
            // GameWinState to the side named by this entity's parent, and assigning zero resets it
            // to None.
            BoolEntity smHasWon = new BoolEntity("HasWon");
            smHasWon.CustomValueSet = hasWonSetter;
            manager.SpaceMarines.AddChild(smHasWon);
            smHasWon.IsSerializable = false;
            
            // ExitCount starts at 0 and reads live exit units only when a model exists at setup.
            // KilledCount and RevivedCount below follow the same pattern.
            var exitCount = new EntityValue("ExitCount", 0);
            if (SHModel.Instance != null)
                exitCount.CustomValueGet = ExitCountGetter;
            manager.SpaceMarines.AddChild(exitCount);
            exitCount.IsSerializable = false;
            
            // InPlayCount is the value tested by the end-of-turn trigger at the bottom of
            // Initialize. InPlayCountGetter explains why it reads 1 before any marine is deployed.
            AddGetEntityNonserialized(manager.SpaceMarines, "InPlayCount", InPlayCountGetter);
            
            var killedCount = new EntityValue("KilledCount", 0);
            if (SHModel.Instance != null)
                killedCount.CustomValueGet = KilledCountGetter;
            manager.SpaceMarines.AddChild(killedCount);
            killedCount.IsSerializable = false;
            
            var revivedCount = new EntityValue("RevivedCount", 0);
            if (SHModel.Instance != null)
                revivedCount.CustomValueGet = RevivedCountGetter;
            manager.SpaceMarines.AddChild(revivedCount);
            revivedCount.IsSerializable = false;
            
            // Entities added through AddGetEntityNonserialized always get their getter. Those
            // getters reach SHModel.Instance, CameraManager.Instance or SHTurnController.Instance
            // without a null check, so reading them requires those instances to be set.
            AddGetEntityNonserialized(manager.SpaceMarines, "DeployedCount", DeployedCountGetter);
            
            AddGetEntityNonserialized(manager.SpaceMarines, "DeployedSergeants", DeployedSergeantsGetter);
            AddGetEntityNonserialized(manager.SpaceMarines, "DeployedLibrarian", DeployedLibrarianGetter);
            AddGetEntityNonserialized(manager.SpaceMarines, "DeployedApothecary", DeployedApothecaryGetter);
            
            // The HaveMoved and HaveTurned entities mirror per-action flags kept on the model, as
            // 1 or 0.
            AddGetEntityNonserialized(manager.SpaceMarines, "HaveMoved", MarinesHaveMovedGetter);
            AddGetEntityNonserialized(manager.SpaceMarines, "HaveTurned", MarinesHaveTurnedGetter);
            AddGetEntityNonserialized(manager.SpaceMarines, "HaveTurnedLeft", MarinesHaveTurnedLeftGetter);
            AddGetEntityNonserialized(manager.SpaceMarines, "HaveTurnedRight", MarinesHaveTurnedRightGetter);
            AddGetEntityNonserialized(manager.SpaceMarines, "HaveTurned180", MarinesHaveTurned180Getter);
            
            AddGetEntityNonserialized(manager.SpaceMarines, "PassedObject", MarinesPassedObjectGetter);
            
            // Despite its name, InSergeantCommandRange is computed from unit class and maximum CP
            // only; MarinesInSergeantCommandRadius shows the test.
            AddGetEntityNonserialized(manager.SpaceMarines, "InSergeantCommandRange", MarinesInSergeantCommandRadius);
            
            AddGetEntityNonserialized(manager.SpaceMarines, "AP", MarinesAPGetter);
            
            AddGetEntityNonserialized(manager.SpaceMarines, "Overwatch", MarinesOverwatchGetter);
            
            AddGetEntityNonserialized(manager.SpaceMarines, "CameraMoved", CameraMovedGetter);
            
            AddGetEntityNonserialized(manager.SpaceMarines, "FirstMarineHeat", FirstMarineHeatGetter);
            
            // SustainedFireEnabled starts at 1. Its setter is attached even without a model, and
            // only an assigned value of exactly 1 switches sustained fire on.
            var sustainedFireEnabled = new EntityValue("SustainedFireEnabled", 1);
            if (SHModel.Instance != null)
                sustainedFireEnabled.CustomValueGet = SustainedFireEnabledGetter;
            sustainedFireEnabled.CustomValueSet = SustainedFireEnabledSetter;
            sustainedFireEnabled.IsSerializable = false;
            manager.SpaceMarines.AddChild(sustainedFireEnabled);
            
            // HasExitedWithSample and HasSample guard on SceneManager rather than SHModel, so
            // their getters are attached unconditionally and read 0 outside a running game.
            var smHasExitedWithSample = new BoolEntity("HasExitedWithSample");
            smHasExitedWithSample.CustomValueGet = HasExitedWithSampleGetter;
            smHasExitedWithSample.IsSerializable = false;
            manager.SpaceMarines.AddChild(smHasExitedWithSample);
            
            // ExtractorsLeft counts alive Faction1 units that can still extract a sample. Its
            // getter handles a missing model itself.
            var extractorsLeft = new EntityValue("ExtractorsLeft");
            manager.SpaceMarines.AddChild(extractorsLeft);
            extractorsLeft.CustomValueGet = ExtractorsLeft;
            extractorsLeft.IsSerializable = false;
            
            var smHasSample = new EntityValue("HasSample");
            manager.SpaceMarines.AddChild(smHasSample);
            smHasSample.CustomValueGet = HasSampleGetter;
            smHasExitedWithSample.IsSerializable = false;
                        
            // Heavy is a grouping entity with no value of its own. Its four children sum over, or
            // test, Faction1 units whose IsHeavy is set, or the currently selected unit.
            var smHasHeavies = new Entity("Heavy");
            manager.SpaceMarines.AddChild(smHasHeavies);

            AddGetEntityNonserialized(smHasHeavies, "IsAlive", HeavyIsAliveGetter);
            AddGetEntityNonserialized(smHasHeavies, "TotalAmmoLeft", HeavyTotalAmmoGetter);
            AddGetEntityNonserialized(smHasHeavies, "HasObject", HeavyHasObjectGetter);
            AddGetEntityNonserialized(smHasHeavies, "IsSelected", HeavyIsSelected);
                        
            //----------------------
            // Tyranids related variables
            //----------------------
            
            Entity tyranids = new Entity("Tyranids");
            // The Tyranids group is not stored on the manager, so it is reached only through the
            // tree, for example through the Tyranids.HasWon path in the trigger below.
            manager.AddRootEntity(tyranids);
                        
            // This entity shares hasWonSetter with SpaceMarines.HasWon. Because its parent is
            // named Tyranids, a nonzero assignment sets GameWinState to Tyranids.
            BoolEntity thHasWon = new BoolEntity("HasWon");
            thHasWon.CustomValueSet = hasWonSetter;
            tyranids.AddChild(thHasWon);
            thHasWon.IsSerializable = false;
            
            // GameOverByGSDead is bound both ways to GenestealerData with no model check at setup.
            // It is one of the few live-bound entities flagged serializable.
            BoolEntity gameOverByGSDead = new BoolEntity("GameOverByGSDead");
            gameOverByGSDead.CustomValueSet = GameOverByGSDeadSetter;
            gameOverByGSDead.CustomValueGet = GameOverByGSDeadGetter;
            tyranids.AddChild(gameOverByGSDead);
            gameOverByGSDead.IsSerializable = true;
            
            // HasBroodlord always gets its setter but gets its getter only when the model exists.
            // Both work on GenestealerData.HasBroodlord.
            var thHasBroodlord = new BoolEntity("HasBroodlord");
            thHasBroodlord.CustomValueSet = HasBroodlordSetter;
            if (SHModel.Instance != null)
                thHasBroodlord.CustomValueGet = HasBroodlordGetter;
            tyranids.AddChild(thHasBroodlord);
            thHasBroodlord.IsSerializable = false;

            // This KilledCount counts dead Faction2 units that are not blips. It is separate from
            // SpaceMarines.KilledCount, which counts dead Faction1 units.
            var thKilledCount = new EntityValue("KilledCount");
            thKilledCount.CustomValueGet = KilledTyranidsCountGetter;
            tyranids.AddChild(thKilledCount);
            thKilledCount.IsSerializable = false;
            
            // BlipStack groups the stack settings that follow. All of them read from or write to
            // SHModel.GenestealerData.
            var blipStackComponent = new Entity("BlipStack");
            tyranids.AddChild(blipStackComponent);
            
            // Has1Blips, Has2Blips and Has3Blips share one setter and one getter, which tell them
            // apart by entity name. Renaming any of these entities would stop its EnabledBlip flag
            // from being read or written.
            var thHasBlips1 = new BoolEntity("Has1Blips");
            thHasBlips1.CustomValueSet = blipsSetter;
            if (SHModel.Instance != null)
                thHasBlips1.CustomValueGet = blipsGetter;
            blipStackComponent.AddChild(thHasBlips1);
            thHasBlips1.IsSerializable = false;
			                        
            var thHasBlips2 = new BoolEntity("Has2Blips");
            thHasBlips2.CustomValueSet = blipsSetter;
            if (SHModel.Instance != null)
                thHasBlips2.CustomValueGet = blipsGetter;
            blipStackComponent.AddChild(thHasBlips2);
            thHasBlips2.IsSerializable = false;
			                        
            var thHasBlips3 = new BoolEntity("Has3Blips");
            thHasBlips3.CustomValueSet = blipsSetter;
			if (SHModel.Instance != null)
                thHasBlips3.CustomValueGet = blipsGetter;
			blipStackComponent.AddChild(thHasBlips3);
			thHasBlips3.IsSerializable = false;
            
            // EmptyCount has a getter from GenestealerData.EmptyCount and no setter, so it only
            // reports how many times the stack emptied.
            var thEmptyCount = new EntityValue("EmptyCount");
			blipStackComponent.AddChild(thEmptyCount);
            thEmptyCount.Description = "Indicates how many times the blips stack has been emptied out.";
            if (SHModel.Instance != null)
                thEmptyCount.CustomValueGet = EmtpyCountGetter;
			thEmptyCount.IsSerializable = false;
			                                    
            // RefillEnabled maps to GenestealerData.RefillStack. A nonzero assignment turns
            // refilling on and zero turns it off.
            var refillEnabled = new BoolEntity("RefillEnabled");
			blipStackComponent.AddChild(refillEnabled);
            refillEnabled.Description = ".";
            if (SHModel.Instance != null)
                refillEnabled.CustomValueGet = RefillEnabledGetter;
            refillEnabled.CustomValueSet = RefillEnabledSetter;
			refillEnabled.IsSerializable = false;
			                                    
            // InitialDraw and DrawPerTurn start at 2. Their setters floor the assigned value
            // before storing it in BlipsStart and BlipsGame.
            var thInitialDraw = new EntityValue("InitialDraw", 2);
            blipStackComponent.AddChild(thInitialDraw);
            thInitialDraw.CustomValueSet = InitialDrawSetter;
            if (SHModel.Instance != null)
                thInitialDraw.CustomValueGet = InitialDrawGetter;
            thInitialDraw.IsSerializable = false;

            var thDrawPerTurn = new EntityValue("DrawPerTurn", 2);
            blipStackComponent.AddChild(thDrawPerTurn);
            thDrawPerTurn.CustomValueSet = DrawPerTurnSetter;
            if (SHModel.Instance != null)
                thDrawPerTurn.CustomValueGet = DrawPerTurnGetter;
            thDrawPerTurn.IsSerializable = false;
                            
            // The EnableLurking setter is attached even without a model and writes through
            // Manager.SHModel; the getter is attached only when a model exists.
            var thEnableLurking = new BoolEntity("EnableLurking");
            tyranids.AddChild(thEnableLurking);
            thEnableLurking.Description = "Indicate if lurking is possible (True) or not (False).";
            thEnableLurking.CustomValueSet = enableLurkingSetter;
            if (SHModel.Instance != null)
                thEnableLurking.CustomValueGet = enableLurkingGetter;
            thEnableLurking.IsSerializable = false;

            // AllEntrancesBlocked is getter-only. It reads 1 when every lurk place has marines
            // near it.
            var thAllEntrances = new BoolEntity("AllEntrancesBlocked");
            tyranids.AddChild(thAllEntrances);
            thAllEntrances.Description = "Indicate if all entrances are blocked (True) or not (False) by nearby marines.";
            if (SHModel.Instance != null)
                thAllEntrances.CustomValueGet = allEntrancesBlockedGetter;
            thAllEntrances.IsSerializable = false;
            
            // OneBlipInAreaPerTurn has only a setter. It stores the flag in GenestealerData, and
            // no getter reads the flag back into the entity.
            var thOneBlipInArea = new BoolEntity("OneBlipInAreaPerTurn");
            tyranids.AddChild(thOneBlipInArea);
            thOneBlipInArea.CustomValueSet = oneBlipInAreaSetter;
            thOneBlipInArea.IsSerializable = false;

            // FixedBlipsCount and FixedGSCount are also setter-only. They truncate the assigned
            // value to int instead of flooring it.
            var thFixedBlips = new EntityValue("FixedBlipsCount");
			blipStackComponent.AddChild(thFixedBlips);
			thFixedBlips.CustomValueSet = fixedBlipsSetter;
			thFixedBlips.IsSerializable = false;
			
			var thFixedGS = new EntityValue("FixedGSCount");
			blipStackComponent.AddChild(thFixedGS);
			thFixedGS.CustomValueSet = fixedGSSetter;
			thFixedGS.IsSerializable = false;
			
			// GenestealersLeft checks Manager.SHModel for null itself, so its getter is attached
			// unconditionally.
			var genestealersLeft = new EntityValue("GenestealersLeft");
			tyranids.AddChild(genestealersLeft);
			genestealersLeft.IsSerializable = false;
            genestealersLeft.CustomValueGet = genstealersLeftGetter;
			
			// AIEnraged switches the default AI unit state: a nonzero value selects Enraged and
			// zero selects Defensive.
			var thAIEnraged = new BoolEntity("AIEnraged");
			thAIEnraged.Description = "Indicate if AI for all GS should be enraged (True) or defensive (False).";
			tyranids.AddChild(thAIEnraged);
			if (SHModel.Instance != null)
                thAIEnraged.CustomValueGet = AIEnragedGetter;
            thAIEnraged.CustomValueSet = AIEnragedSetter;
            thAIEnraged.IsSerializable = false;
            
            //----------------------
            // Space marines objects
            //----------------------
            
            manager.Objects = new Entity("Objects");
            // Objects is stored on the manager. Each object entity below is named by a
            // WeaponKitID's ToString(), the same string its getters pass to ObjectHasExited and
            // ForeachUnitObjectItem, so the names and lookups stay in step.
            manager.Objects.Description = "The objects existing in the current mission";
            manager.AddRootEntity(manager.Objects);
            
            // Each carriable object gets three children: IsExited, IsCarried, and
            // IsExitedOrCarried, which reads 1 when either of the other two holds.
            Entity catObject = new Entity(WeaponKitID.CAT.ToString());
            manager.Objects.AddChild(catObject);
            
            EntityValue catIsExited = new EntityValue("IsExited");
            catObject.AddChild(catIsExited);
            if (SHModel.Instance != null)
                catIsExited.CustomValueGet = CATIsExitedGetter;
            catIsExited.IsSerializable = false;            
            
            EntityValue catIsCarried = new EntityValue("IsCarried");
            catObject.AddChild(catIsCarried);
            if (SHModel.Instance != null)
                catIsCarried.CustomValueGet = CATIsCarriedGetter;
            catIsCarried.IsSerializable = false;            
                        
            EntityValue catIsExitedOrCarried = new EntityValue("IsExitedOrCarried");
            catObject.AddChild(catIsExitedOrCarried);
            if (SHModel.Instance != null)
                catIsExitedOrCarried.CustomValueGet = CATIsExitedOrCarriedGetter;
            catIsExitedOrCarried.IsSerializable = false;
            
            Entity challiceObject = new Entity(WeaponKitID.Chalice.ToString());
            manager.Objects.AddChild(challiceObject);
            
            EntityValue challiceIsExited = new EntityValue("IsExited");
            challiceObject.AddChild(challiceIsExited);
            if (SHModel.Instance != null)
                challiceIsExited.CustomValueGet = ChaliceIsExitedGetter;
            challiceIsExited.IsSerializable = false;            
            
            EntityValue challiceIsCarried = new EntityValue("IsCarried");
            challiceObject.AddChild(challiceIsCarried);
            if (SHModel.Instance != null)
                challiceIsCarried.CustomValueGet = ChaliceIsCarriedGetter;
            challiceIsCarried.IsSerializable = false;            
                        
            EntityValue challiceIsExitedOrCarried = new EntityValue("IsExitedOrCarried");
            challiceObject.AddChild(challiceIsExitedOrCarried);
            if (SHModel.Instance != null)
                challiceIsExitedOrCarried.CustomValueGet = ChaliceIsExitedOrCarriedGetter;
            challiceIsExitedOrCarried.IsSerializable = false;

            // The chalice also exposes CarrierAlive, which reads 1 while any living Faction1 unit
            // that is not an object unit holds the chalice.
            EntityValue carrieranAlive = new EntityValue("CarrierAlive");
            challiceObject.AddChild(carrieranAlive);
            if (SHModel.Instance != null)
                carrieranAlive.CustomValueGet = ChaliceCarrierAliveGetter;
            carrieranAlive.IsSerializable = false;
            
            // DeadSpaceMarine, ExitTile and LevelGain are added as UnitEntity children built from
            // a UnitSHID value; no getters are attached to them here.
            UnitEntity deadMarine = new UnitEntity(UnitSHID.DeadSpaceMarine);
            manager.Objects.AddChild(deadMarine);
            
            UnitEntity exitedTile = new UnitEntity(UnitSHID.ExitTile);
            manager.Objects.AddChild(exitedTile);
            
            UnitEntity levelGain = new UnitEntity(UnitSHID.LevelGain);
            manager.Objects.AddChild(levelGain);
            
            Entity battleStandardObject = new Entity(WeaponKitID.BattleStandard.ToString());
            manager.Objects.AddChild(battleStandardObject);
            
            EntityValue battleStandardIsExited = new EntityValue("IsExited");
            battleStandardObject.AddChild(battleStandardIsExited);
            if (SHModel.Instance != null)
                battleStandardIsExited.CustomValueGet = BattleStandardIsExitedGetter;
            battleStandardIsExited.IsSerializable = false;            
            
            EntityValue battleStandardIsCarried = new EntityValue("IsCarried");
            battleStandardObject.AddChild(battleStandardIsCarried);
            if (SHModel.Instance != null)
                battleStandardIsCarried.CustomValueGet = BattleStandardIsCarriedGetter;
            battleStandardIsCarried.IsSerializable = false;            
                        
            EntityValue battleStandardIsExitedOrCarried = new EntityValue("IsExitedOrCarried");
            battleStandardObject.AddChild(battleStandardIsExitedOrCarried);
            if (SHModel.Instance != null)
                battleStandardIsExitedOrCarried.CustomValueGet = BattleStandardIsExitedOrCarriedGetter;
            battleStandardIsExitedOrCarried.IsSerializable = false;
            
            Entity artefactObject = new Entity(WeaponKitID.ArtifactObject.ToString());
            manager.Objects.AddChild(artefactObject);
            
            EntityValue artefactIsExited = new EntityValue("IsExited");
            artefactObject.AddChild(artefactIsExited);
            if (SHModel.Instance != null)
                artefactIsExited.CustomValueGet = ArtefactIsExitedGetter;
            artefactIsExited.IsSerializable = false;            
            
            EntityValue artefactIsCarried = new EntityValue("IsCarried");
            artefactObject.AddChild(artefactIsCarried);
            if (SHModel.Instance != null)
                artefactIsCarried.CustomValueGet = ArtefactIsCarriedGetter;
            artefactIsCarried.IsSerializable = false;            
                        
            EntityValue artefactIsExitedOrCarried = new EntityValue("IsExitedOrCarried");
            artefactObject.AddChild(artefactIsExitedOrCarried);
            if (SHModel.Instance != null)
                artefactIsExitedOrCarried.CustomValueGet = ArtefactIsExitedOrCarriedGetter;
            artefactIsExitedOrCarried.IsSerializable = false;            
            
            Entity pagesObject = new Entity(WeaponKitID.PagesObject.ToString());
            manager.Objects.AddChild(pagesObject);
            
            EntityValue pagesIsExited = new EntityValue("IsExited");
            pagesObject.AddChild(pagesIsExited);
            if (SHModel.Instance != null)
                pagesIsExited.CustomValueGet = PagesIsExitedGetter;
            pagesIsExited.IsSerializable = false;            
            
            EntityValue pagesIsCarried = new EntityValue("IsCarried");
            pagesObject.AddChild(pagesIsCarried);
            if (SHModel.Instance != null)
                pagesIsCarried.CustomValueGet = PagesIsCarriedGetter;
            pagesIsCarried.IsSerializable = false;            
                        
            EntityValue pagesIsExitedOrCarried = new EntityValue("IsExitedOrCarried");
            pagesObject.AddChild(pagesIsExitedOrCarried);
            if (SHModel.Instance != null)
                pagesIsExitedOrCarried.CustomValueGet = PagesIsExitedOrCarriedGetter;
            pagesIsExitedOrCarried.IsSerializable = false;            
            
            Entity salamanderObject = new Entity(WeaponKitID.SalamanderObject.ToString());
            manager.Objects.AddChild(salamanderObject);
            
            EntityValue salamanderIsExited = new EntityValue("IsExited");
            salamanderObject.AddChild(salamanderIsExited);
            if (SHModel.Instance != null)
                salamanderIsExited.CustomValueGet = SalamanderIsExitedGetter;
            salamanderIsExited.IsSerializable = false;            
            
            EntityValue salamanderIsCarried = new EntityValue("IsCarried");
            salamanderObject.AddChild(salamanderIsCarried);
            if (SHModel.Instance != null)
                salamanderIsCarried.CustomValueGet = SalamanderIsCarriedGetter;
            salamanderIsCarried.IsSerializable = false;            
                        
            EntityValue salamanderIsExitedOrCarried = new EntityValue("IsExitedOrCarried");
            salamanderObject.AddChild(salamanderIsExitedOrCarried);
            if (SHModel.Instance != null)
                salamanderIsExitedOrCarried.CustomValueGet = SalamanderIsExitedOrCarriedGetter;
            salamanderIsExitedOrCarried.IsSerializable = false;            
            
            Entity genestealerObject = new Entity(WeaponKitID.GenestealerObject.ToString());
            manager.Objects.AddChild(genestealerObject);
            
            EntityValue genestealerIsExited = new EntityValue("IsExited");
            genestealerObject.AddChild(genestealerIsExited);
            if (SHModel.Instance != null)
                genestealerIsExited.CustomValueGet = GenestealerIsExitedGetter;
            genestealerIsExited.IsSerializable = false;            
            
            EntityValue genestealerIsCarried = new EntityValue("IsCarried");
            genestealerObject.AddChild(genestealerIsCarried);
            if (SHModel.Instance != null)
                genestealerIsCarried.CustomValueGet = GenestealerIsCarriedGetter;
            genestealerIsCarried.IsSerializable = false;            
                        
            EntityValue genestealerIsExitedOrCarried = new EntityValue("IsExitedOrCarried");
            genestealerObject.AddChild(genestealerIsExitedOrCarried);
            if (SHModel.Instance != null)
                genestealerIsExitedOrCarried.CustomValueGet = GenestealerIsExitedOrCarriedGetter;
            genestealerIsExitedOrCarried.IsSerializable = false;
            
            // VitalComponent gets IsExited plus children for its displayed name, its icon, whether
            // a carrier is alive, and how many components have exited or been lost with a dead
            // carrier.
            Entity vitalComponentObject = new Entity(WeaponKitID.VitalComponent.ToString());
            manager.Objects.AddChild(vitalComponentObject);
            
            EntityValue vitalIsExited = new EntityValue("IsExited");
            vitalComponentObject.AddChild(vitalIsExited);
            if (SHModel.Instance != null)
                vitalIsExited.CustomValueGet = VitalIsExitedGetter;

            // NameIndex and IconIndex start at -1 and have only setters. Assigning them renames,
            // or sets the icon of, every VitalComponent item the model finds.
            EntityValue vitalName = new EntityValue("NameIndex", -1);
            vitalComponentObject.AddChild(vitalName);
            if (SHModel.Instance != null)
                vitalName.CustomValueSet = NameSetter;
            
            EntityValue vitalIcon = new EntityValue("IconIndex", -1);
            vitalComponentObject.AddChild(vitalIcon);
            if (SHModel.Instance != null)
                vitalIcon.CustomValueSet = IconSetter;
            
            EntityValue vitalCarrierAlive = new EntityValue("CarrierAlive");
            vitalComponentObject.AddChild(vitalCarrierAlive);
            if (SHModel.Instance != null)
                vitalCarrierAlive.CustomValueGet = CarrierAliveGetter;
            vitalCarrierAlive.IsSerializable = false;
            
            // ExitedCount reads how many VitalComponent objects have exited.
            EntityValue vitalExited = new EntityValue("ExitedCount");
            vitalComponentObject.AddChild(vitalExited);
            if (SHModel.Instance != null)
                vitalExited.CustomValueGet = ExitedComponentsGetter;
                        
            // KilledCount counts dead Faction1 units still holding a component.
            EntityValue vitalKilled = new EntityValue("KilledCount");
            vitalComponentObject.AddChild(vitalKilled);
            if (SHModel.Instance != null)
                vitalKilled.CustomValueGet = KilledComponentsGetter;
            vitalKilled.IsSerializable = false;
            
			//---------------------------
			// Tutorial related variables
			//---------------------------
			
			Entity tutorialEntity = new Entity("Tutorial");
            tutorialEntity.Description = "The tutorial manager";
			manager.AddRootEntity(tutorialEntity);
			
			// ShowIndex starts at -1, which matches none of the indices ShowTutorialSetter
			// handles. Its setter is attached only when both the model and the TutorialManager
			// exist at setup.
			var tutorialIndex = new EntityValue("ShowIndex", -1);
            tutorialEntity.AddChild(tutorialIndex);
            if (SHModel.Instance != null && TutorialManager.Instance != null)
                tutorialIndex.CustomValueSet = ShowTutorialSetter;
            tutorialIndex.IsSerializable = false;
            
            //---------------------------
			// Random Generator Value
			//---------------------------
            
            Entity randomEntity = new Entity("Random");
			manager.AddRootEntity(randomEntity);
			
			// AddChild returns the added entity, which is cast back to EntityValue so the getter
			// can be attached. Every read of these entities draws fresh random numbers.
			var D6Random = (EntityValue)randomEntity.AddChild(new EntityValue("D6"));
            D6Random.CustomValueGet = D6Getter;
            D6Random.IsSerializable = false;
            
            var D6Random2 = (EntityValue)randomEntity.AddChild(new EntityValue("D6x2"));
            D6Random2.CustomValueGet = D6x2Getter;
            D6Random2.IsSerializable = false;
            
            var D6Random3 = (EntityValue)randomEntity.AddChild(new EntityValue("D6x3"));
            D6Random3.CustomValueGet = D6x3Getter;
            D6Random3.IsSerializable = false;
            
            // D6x2_10 caps the two-value sum at 10.
            var D6_10Random = (EntityValue)randomEntity.AddChild(new EntityValue("D6x2_10"));
            D6_10Random.CustomValueGet = D6x2_10Getter;
            D6_10Random.IsSerializable = false;
			
			//---------------------------
			// M4 entities
			//---------------------------
            
            BoolEntity m4ZonesCleansed = new BoolEntity("M4_ZonesCleansed", false);
            // The M4 flags are root-level, hidden through Visible = false, and start false. Both
            // getters read 0 until the level contains a Zone_RoomNorth child.
            m4ZonesCleansed.Visible = false;
            manager.AddRootEntity(m4ZonesCleansed);
            m4ZonesCleansed.CustomValueGet = M4_ZonesCleansedGetter;
            m4ZonesCleansed.IsSerializable = false;
            
            BoolEntity m4BrothersDead = new BoolEntity("M4_IsDeadOrAoutOfAmmo", false);
            m4BrothersDead.Visible = false;
            manager.AddRootEntity(m4BrothersDead);
            // The getter for this flag has side effects of its own only through the zone lookups;
            // it reads entity values without changing them.
            m4BrothersDead.CustomValueGet = M4_IsDeadOrAoutOfAmmo;
            m4BrothersDead.IsSerializable = false;
			//---------------------------
			// Some level independent triggers
			//---------------------------
			
			Trigger trigger = new Trigger();
            // The trigger is evaluated at the end of turns, with priority 9999.
            trigger.WhenToExecute = TriggerType.OnTurnsEnd;
            trigger.Priority = 9999;
            // The condition tests SpaceMarines.InPlayCount against 0; InPlayCountGetter reads 1
            // until a marine is deployed, so this cannot match at mission start.
            trigger.Condition = new Expression[] { Expression.Parse("SpaceMarines.InPlayCount==0") };
            // The effect assigns True to Tyranids.HasWon, which goes through hasWonSetter and sets
            // GameWinState to Tyranids because the entity's parent is named Tyranids.
            trigger.Effect = new Expression[] { Expression.Parse("Tyranids.HasWon=True") };
            manager.AddTrigger(trigger);
        }
        
		#region Initialization of world variables
		
		/// <summary>
		/// Initializes the world (global) variables.
		/// </summary>
		public static void InitializeWorldValues()
		{
			// Creates WorldVar1 to WorldVar3 at root level. Each is bound both ways to
			// WorldModel.WorldVariables under its own entity name, so its value lives in
			// WorldModel rather than in the entity. Initialize calls this between Var9 and the
			// game-type entities.
			MissionControlManager manager = MissionControlManager.Instance;
			
			var var1 = new EntityValue("WorldVar1");
			manager.AddRootEntity(var1);
			var1.CustomValueGet = new EntityValue.CustomValueGetDelegate(WorldVarGetter);
            var1.CustomValueSet = new EntityValue.CustomValueSetDelegate(WorldVarSetter);
			
			var var2 = new EntityValue("WorldVar2");
			manager.AddRootEntity(var2);
			var2.CustomValueGet = new EntityValue.CustomValueGetDelegate(WorldVarGetter);
            var2.CustomValueSet = new EntityValue.CustomValueSetDelegate(WorldVarSetter);
			
			var var3 = new EntityValue("WorldVar3");
			manager.AddRootEntity(var3);
			var3.CustomValueGet = new EntityValue.CustomValueGetDelegate(WorldVarGetter);
            var3.CustomValueSet = new EntityValue.CustomValueSetDelegate(WorldVarSetter);
		}

		#endregion
		
		/// <summary>
		/// Creates a value entity starting at 0, binds the given getter, adds the entity under
		/// parent and flags it non-serializable. The getter is attached whether or not a model
		/// exists, so the getter passed in decides what happens when the model is missing.
		/// </summary>
		private static void AddGetEntityNonserialized(IEntity parent, string name, EntityValue.CustomValueGetDelegate customValueGet)
        {
        	var entity = new EntityValue(name, 0);
			entity.CustomValueGet = customValueGet;
        	parent.AddChild(entity);
			entity.IsSerializable = false;
		}
		
		/// <summary>
		/// Used by both HasWon entities. A value whose magnitude is at most Single.Epsilon counts
		/// as zero and clears the win state. Any other value, such as 1 or 0.5, picks the winner
		/// from the parent's name: SpaceMarines gives a marine win, and any other parent gives a
		/// Tyranids win. The value is returned unchanged.
		/// </summary>
		private static float hasWonSetter(EntityValue sender, float value)
        {
            if (Mathf.Abs(value) <= Single.Epsilon)
                Manager.MissionControlManager.GameWinState = MissionControlManager.GameWinStates.None;
            else
            {
                if (sender.Parent.Name == "SpaceMarines")
                    Manager.MissionControlManager.GameWinState = MissionControlManager.GameWinStates.SpaceMarines;
                else
                    Manager.MissionControlManager.GameWinState = MissionControlManager.GameWinStates.Tyranids;
            }
            return value;
        }
        
        /// <summary>
        /// Turns a nonzero value into true and zero into false, then stores it in the EnabledBlip
        /// flag chosen by the sender's name. A sender with any other name changes nothing. With no
        /// model, the value is returned without touching anything.
        /// </summary>
        public static float blipsSetter(EntityValue sender, float value)
        {
            if(SHModel.Instance == null)
                return value;
            bool setValue = false;
            if(Mathf.Abs(value) > Single.Epsilon)
                setValue = true;
            if(sender.Name == "Has1Blips")
                Manager.SHModel.GenestealerData.EnabledBlip1 = setValue;
			else if (sender.Name == "Has2Blips")
				Manager.SHModel.GenestealerData.EnabledBlip2 = setValue;
			else if (sender.Name == "Has3Blips")
				Manager.SHModel.GenestealerData.EnabledBlip3 = setValue;
			return value;
        }
                        
        /// <summary>
        /// Reads 1 when there is no model. Otherwise it reads 1 or 0 from the EnabledBlip flag
        /// matching the sender's name, and 0 for any other name.
        /// </summary>
        public static float blipsGetter(EntityValue sender)
        {
            if(SHModel.Instance == null)
                return 1;
            bool setValue = false;
            if(sender.Name == "Has1Blips")
                setValue = Manager.SHModel.GenestealerData.EnabledBlip1;
			else if (sender.Name == "Has2Blips")
				setValue = Manager.SHModel.GenestealerData.EnabledBlip2;
			else if (sender.Name == "Has3Blips")
				setValue = Manager.SHModel.GenestealerData.EnabledBlip3;
			if(setValue)
				return 1;
			return 0;
        }
        
        /// <summary>
        /// Returns 0 at the first lurk place without marines near it and 1 otherwise, so a level
        /// with no lurk places at all reads 1. It reaches Manager.SHModel directly.
        /// </summary>
        public static float allEntrancesBlockedGetter(EntityValue sender)
        {
            foreach(LurkPlace lurkPlace in Manager.SHModel.GenestealerData.LurkPlaces.Values)
            {
                if(!lurkPlace.HasMarinesNear())
                    return 0;
            }
            return 1;
        }
        
		/// <summary>
		/// Decides whether both M4 rooms are cleansed. A room that qualifies for the first time is
		/// disabled as a side effect of this read, which also logs the change, shows a game-log
		/// message and sends a room-cleansed achievement message.
		/// </summary>
		public static float M4_ZonesCleansedGetter(EntityValue sender)
		{
            if (SHModel.Instance == null)
                return 0;
        
			// Zone_RoomNorth marks a level that has the M4 zones. Once it exists, Zone_RoomSouth
			// and both zones' fired-into counters are assumed present and are cast without checks.
			Entity level = Manager.MissionControlManager.Level;
			if (level.GetChild("Zone_RoomNorth") == null)
				return 0;
			ZoneEntity northRoom = (ZoneEntity)level.GetChild("Zone_RoomNorth");
			ZoneEntity southRoom = (ZoneEntity)level.GetChild("Zone_RoomSouth");
			float firedFlamerNorth = ((EntityValue)northRoom.GetChild("FlamerFiredIntoCount")).Value;
			float firedACNorth = ((EntityValue)northRoom.GetChild("AssaultCannonFiredIntoCount")).Value;
			float firedFlamerSouth = ((EntityValue)southRoom.GetChild("FlamerFiredIntoCount")).Value;
			float firedACSouth = ((EntityValue)southRoom.GetChild("AssaultCannonFiredIntoCount")).Value;
			
			// A room counts as cleansed after at least one flamer shot or at least two
			// assault-cannon shots into it. For example, 0 flamer and 1 cannon shot leaves it
			// enabled, while 0 flamer and 2 cannon shots disable it.
			if (firedFlamerNorth > 0 || firedACNorth > 1)
			{
				// The Enabled check means the disable, log line, game message and achievement
				// message happen once per room, even though this getter runs on every read.
				if (northRoom.Enabled)
				{
					northRoom.Enabled = false;
					Debug.Log((int)DebugSection.Areas.NetworkDebug, "NorthRoom");
					
					SHModel.Instance.GameLogMessage(Localizer.GetText("GAME_TEXT_MCMENTITY_CANNAVAROROOMCLEANSED"));
					Game.Model.Achievements.AchievementsHelper.SendRoomCleansedMessage("north");
				}
			}
			if (firedFlamerSouth > 0 || firedACSouth > 1)
			{
				if (southRoom.Enabled)
				{
					southRoom.Enabled = false;
					Debug.Log((int)DebugSection.Areas.NetworkDebug, "SouthRoom");

                    SHModel.Instance.GameLogMessage(Localizer.GetText("GAME_TEXT_MCMENTITY_AULETIOROOMCLEANSED"));
					Game.Model.Achievements.AchievementsHelper.SendRoomCleansedMessage("south");
                }
			}
			// Reads 1 only once both rooms are disabled, whether by this read or by earlier ones.
			if (!southRoom.Enabled && !northRoom.Enabled)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Returns 1 when each of the two Brother_ marines is dead or has no ammo left in Weapon1,
		/// judged by their entity values under SpaceMarines being within Single.Epsilon of 0. The
		/// Zone_RoomNorth check limits this to the same level as M4_ZonesCleansedGetter, and the
		/// dotted child paths are then cast without null checks.
		/// </summary>
		private static float M4_IsDeadOrAoutOfAmmo(EntityValue sender)
		{
            if (SHModel.Instance == null)
                return 0;
        
			Entity level = Manager.MissionControlManager.Level;
			Entity sm = Manager.MissionControlManager.SpaceMarines;
			if (level.GetChild("Zone_RoomNorth") == null)
				return 0;
				
			bool Zael_is_Dead = Mathf.Abs(((EntityValue)sm.GetChild("Brother_Zael.IsAlive")).Value) <= Single.Epsilon;
			bool Zael_out_of_ammo = Mathf.Abs(((EntityValue)sm.GetChild("Brother_Zael.Weapon1.TotalAmmoLeft")).Value) <= Single.Epsilon;
			
			bool Leon_is_Dead = Mathf.Abs(((EntityValue)sm.GetChild("Brother_Leon.IsAlive")).Value) <= Single.Epsilon;
			bool Leon_out_of_ammo = Mathf.Abs(((EntityValue)sm.GetChild("Brother_Leon.Weapon1.TotalAmmoLeft")).Value) <= Single.Epsilon;
			
			// For example, Zael dead while Leon is alive with 3 ammo reads 0; once Leon's ammo
			// reaches 0, it reads 1.
			if( (Zael_is_Dead || Zael_out_of_ammo) && ( Leon_is_Dead || Leon_out_of_ammo) )
			{
				return 1;
			}
			return 0;
		}
		
        /// <summary>
        /// Counts alive Faction1 units that can extract a sample, checking IsDead again on each
        /// one. Reads 0 with no model.
        /// </summary>
        private static float ExtractorsLeft(EntityValue sender)
        {
            if(SHModel.Instance == null)
                return 0;
            ArrayList units = SHModel.Instance.GetAliveGameUnits(UnitFaction.Faction1);
            float count = 0;
            foreach(SHUnit extractor in units)
            {
                if(extractor.CanExtractSample() && !extractor.IsDead())
                {
                   count++;
                }
            }
            
            return count;
        }
        
		/// <summary>
		/// Looks up the sender's name in WorldModel's world variables. Reads -1 while no value has
		/// been stored under that name, for example WorldVar2 before its first assignment.
		/// </summary>
		private static float WorldVarGetter(EntityValue sender)
		{
			if (!WorldModel.Instance.WorldVariables.ContainsKey(sender.Name))
				return -1;
			return WorldModel.Instance.WorldVariables[sender.Name];
		}
				
		/// <summary>
		/// Stores the value under the sender's name, adding the key on the first write, and returns
		/// the value unchanged.
		/// </summary>
		private static float WorldVarSetter(EntityValue sender, float value)
		{
			WorldModel.Instance.WorldVariables[sender.Name] = value;
			return value;
		}

		//------------------- Local Getters -------------------------
		
		private static float TurnCountGetter(EntityValue sender)
        {
            // Reads the turn controller's current turn. It is bound only when SHModel existed at
            // setup.
            return SHTurnController.Instance.CurrentTurn;
        }
		
		/// <summary>
		/// Translates the model's GameType into the mission GameTypes enum, with P2P reported as
		/// Hotseat. Any other game type, or a missing model, reads -1.
		/// </summary>
		private static float GameTypeGetter(EntityValue sender)
        {
			if (SHModel.Instance == null)
                return -1;

			if (SHModel.Instance.CurrentGameType == GameType.NetworkCOOP)
                return (float)global::EvteLio.MissionControlSystem.GameTypes.COOP;
            else if (SHModel.Instance.CurrentGameType == GameType.NetworkVS)
                return (float)global::EvteLio.MissionControlSystem.GameTypes.VS;
			else if (SHModel.Instance.CurrentGameType == GameType.Single)
                return (float)global::EvteLio.MissionControlSystem.GameTypes.Single;
			else if (SHModel.Instance.CurrentGameType == GameType.P2P)
				return (float)global::EvteLio.MissionControlSystem.GameTypes.Hotseat;
            return -1;
        }
		
		/// <summary>
		/// Returns the current difficulty's enum number, or -1 without a model.
		/// </summary>
		private static float GameDifficultyGetter(EntityValue sender)
        {
			if (SHModel.Instance == null)
                return -1;
			return (int)SHModel.Instance.CurrentGameDifficulty;
        }
        
        /// <summary>
        /// Number of units the model reports as exited. It is bound only when the model existed at
        /// setup, so the model is not checked here.
        /// </summary>
        private static float ExitCountGetter(EntityValue sender)
        {
            return SHModel.Instance.GetExitUnits().Count;
        }
        
        /// <summary>
        /// Counts Faction1 units that are not free, not dead and conscious, while the lambda also
        /// notes whether any unit is deployed. If none is deployed, the result is 1 whatever the
        /// count. For example, no deployed unit reads 1, while four deployed units that are all
        /// dead read 0 and let the end-of-turn trigger fire.
        /// </summary>
        private static float InPlayCountGetter(EntityValue sender)
        {
            bool foundUnit = false;
            int count = SHModel.Instance.CountSHUnits(UnitFaction.Faction1, unit => { if (unit.Deployed) foundUnit = true; return !unit.IsFree() && !unit.IsDead() && unit.Conscious ? 1 : 0; } );
            return foundUnit ? count : 1;
        }
        
        /// <summary>
        /// Number of dead Faction1 units, as listed by the model.
        /// </summary>
        private static float KilledCountGetter(EntityValue sender)
        {
            return SHModel.Instance.GetDeadGameUnits(UnitFaction.Faction1).Count;
        }
        
        /// <summary>
        /// Number of units the model reports as revived.
        /// </summary>
        private static float RevivedCountGetter(EntityValue sender)
        {
            return SHModel.Instance.GetRevivedUnits().Count;
        }
        
        /// <summary>
        /// Number of deployed Faction1 units, with no class filter.
        /// </summary>
        private static float DeployedCountGetter(EntityValue sender)
        {
            return SHModel.Instance.GetDeployedUnitsByFaction(UnitFaction.Faction1).Count;
        }
        
        /// <summary>
        /// Deployed Faction1 units whose class is Sergeant. The Librarian and Apothecary getters
        /// below filter the same list by their own class.
        /// </summary>
        private static float DeployedSergeantsGetter(EntityValue sender)
        {
            return SHModel.Instance.GetDeployedUnitsByFaction(UnitFaction.Faction1).FindAll(unit => unit.ClassID == UnitClassID.Sergeant).Count;
        }
        
        private static float DeployedLibrarianGetter(EntityValue sender)
        {
            return SHModel.Instance.GetDeployedUnitsByFaction(UnitFaction.Faction1).FindAll(unit => unit.ClassID == UnitClassID.Librarian).Count;
        }
        
        private static float DeployedApothecaryGetter(EntityValue sender)
        {
            return SHModel.Instance.GetDeployedUnitsByFaction(UnitFaction.Faction1).FindAll(unit => unit.ClassID == UnitClassID.Apothecary).Count;
        }
        
        /// <summary>
        /// The HaveMoved and HaveTurned getters turn the model's per-action flags into 1 or 0. They
        /// only read the flags and do not reset them.
        /// </summary>
        private static float MarinesHaveMovedGetter(EntityValue sender)
        {
            return SHModel.Instance.marinesHaveMoved ? 1 : 0;
        }
        
        private static float MarinesHaveTurnedGetter(EntityValue sender)
        {
            return SHModel.Instance.marinesHaveTurned ? 1 : 0;
        }
        
        private static float MarinesHaveTurnedLeftGetter(EntityValue sender)
        {
            return SHModel.Instance.marinesHaveTurnedLeft ? 1 : 0;
        }
        
        private static float MarinesHaveTurnedRightGetter(EntityValue sender)
        {
            return SHModel.Instance.marinesHaveTurnedRight ? 1 : 0;
        }
        
        private static float MarinesHaveTurned180Getter(EntityValue sender)
        {
            return SHModel.Instance.marinesHaveTurned180 ? 1 : 0;
        }
        
		/// <summary>
		/// Reads the model's passed-object flag as 1 or 0.
		/// </summary>
		private static float MarinesPassedObjectGetter(EntityValue sender)
        {
            return SHModel.Instance.marinesPassedObject ? 1 : 0;
        }
        
        /// <summary>
        /// Reads 1 if any alive Faction1 unit has a non-default class and a maximum CP above 0, and
        /// 0 otherwise. No distance or position is checked.
        /// </summary>
        private static float MarinesInSergeantCommandRadius(EntityValue sender)
        {
            return SHModel.Instance.GetAliveSHUnitsForFaction(UnitFaction.Faction1).Find(unit => unit.ClassID != default(UnitClassID) && unit.GetMaxCP() > 0) != null ? 1 : 0;
        }
        
        /// <summary>
        /// Sums AP over all alive Faction1 units. For example, three units with 4, 2 and 0 AP read
        /// 6.
        /// </summary>
        private static float MarinesAPGetter(EntityValue sender)
        {
            int ap = 0;
            SHModel.Instance.GetAliveSHUnitsForFaction(UnitFaction.Faction1).ForEach(unit => ap += unit.AP);
            return ap;
        }
        
        /// <summary>
        /// Reads 1 when at least one alive Faction1 unit is in overwatch mode.
        /// </summary>
        private static float MarinesOverwatchGetter(EntityValue sender)
        {
            return SHModel.Instance.GetAliveSHUnitsForFaction(UnitFaction.Faction1).Find(unit => unit.OverwatchMode) != null ? 1 : 0;
        }
        
        /// <summary>
        /// Reads the camera manager's moved flag. It needs CameraManager.Instance but not the
        /// model.
        /// </summary>
        private static float CameraMovedGetter(EntityValue sender)
        {
            return CameraManager.Instance.CameraMoved ? 1 : 0;
        }
        
        /// <summary>
        /// Reads the heat of weapon slot 0 on the first alive Faction1 unit in the model's list.
        /// Reads 0 when there is no alive unit or that unit has no weapon in slot 0.
        /// </summary>
        private static float FirstMarineHeatGetter(EntityValue sender)
        {
            List<SHUnit> marines = SHModel.Instance.GetAliveSHUnitsForFaction(UnitFaction.Faction1);
            if(marines.Count <= 0)
                return 0;
            SHUnit marine = marines[0];
            SHWeapon weapon = marine.GetWeapon(0);
            if(weapon == null)
                return 0;
            return weapon.Heat;
                        
        }
        
        /// <summary>
        /// Reports the model's sustained-fire flag as 1 or 0.
        /// </summary>
        private static float SustainedFireEnabledGetter(EntityValue sender)
        {
           return SHModel.Instance.SustainedFireEnabled ? 1 : 0;
        }
        
        /// <summary>
        /// Only an exact 1 enables sustained fire; any other value, such as 0, 2 or 0.999, disables
        /// it. This differs from the other boolean setters here, which treat any nonzero value as
        /// true.
        /// </summary>
        private static float SustainedFireEnabledSetter(EntityValue sender, float value)
        {
           if(value == 1)
               SHModel.Instance.SustainedFireEnabled = true;
            else
                SHModel.Instance.SustainedFireEnabled = false;
            
            return value;
        }
        
        /// <summary>
        /// Reads 0 unless SceneManager reports the game is in progress, then 1 if the model says
        /// the sample has exited.
        /// </summary>
        private static float HasExitedWithSampleGetter(EntityValue sender)
        {
            if(!SceneManager.Instance.IsInGame)
                return 0;
                
            return SHModel.Instance.SampleHasExited() ? 1 : 0;
        }
        /// <summary>
        /// Uses the same guard as HasExitedWithSampleGetter, then reads 1 if the model reports a
        /// held sample.
        /// </summary>
        private static float HasSampleGetter(EntityValue sender)
        {
            if(!SceneManager.Instance.IsInGame)
                return 0;
                          
            return SHModel.Instance.HasSample() ? 1 : 0;
        }
        
        /// <summary>
        /// Adds 1 for each Faction1 unit that CountSHUnits visits whose IsHeavy is set. With
        /// several heavies it reads a count rather than a plain flag.
        /// </summary>
        private static float HeavyIsAliveGetter(EntityValue sender)
        {
            return SHModel.Instance.CountSHUnits(UnitFaction.Faction1, unit => unit.IsHeavy ? 1 : 0);
        }
        
        /// <summary>
        /// Adds up the ammo left in weapon slot 0 of each heavy unit CountSHUnits visits. For
        /// example, two heavies with 10 and 5 read 15. Slot 0 must hold a weapon for every heavy.
        /// </summary>
        private static float HeavyTotalAmmoGetter(EntityValue sender)
        {
            return SHModel.Instance.CountSHUnits(UnitFaction.Faction1, unit => unit.IsHeavy ? unit.GetWeapon(0).GetTotalAmmoLeft() : 0);
        }
        
        /// <summary>
        /// Reads 1 when at least one heavy Faction1 unit holds an object, and 0 otherwise.
        /// </summary>
        private static float HeavyHasObjectGetter(EntityValue sender)
        {
            return SHModel.Instance.CountSHUnits(UnitFaction.Faction1, unit => (unit.IsHeavy && unit.HasObject()) ? 1 : 0) > 0 ? 1 : 0;
        }
        
        /// <summary>
        /// Reads 1 only while the turn controller's current unit exists and is a heavy.
        /// </summary>
        private static float HeavyIsSelected(EntityValue sender)
        {
            SHUnit currentUnit = SHTurnController.Instance.GetCurrentUnit();
            return currentUnit != null && currentUnit.IsHeavy ? 1 : 0;
        }
        
        /// <summary>
        /// Stores a nonzero value as true and zero as false. It writes through Manager.SHModel
        /// without a null check.
        /// </summary>
        private static float GameOverByGSDeadSetter(EntityValue sender, float value)
        {
            Manager.SHModel.GenestealerData.GameOverByGSDead = Mathf.Abs(value) > Single.Epsilon;
            return value;
        }
        
        /// <summary>
        /// Reports GenestealerData.GameOverByGSDead as 1 or 0.
        /// </summary>
        private static float GameOverByGSDeadGetter(EntityValue sender)
        {
            return Manager.SHModel.GenestealerData.GameOverByGSDead ? 1 : 0;
        }
		
		/// <summary>
		/// A nonzero assignment sets HasBroodlord and zero clears it. The value is returned
		/// unchanged.
		/// </summary>
		private static float HasBroodlordSetter(EntityValue sender, float value)
		{
			if(Mathf.Abs(value) > Single.Epsilon)
				SHModel.Instance.GenestealerData.HasBroodlord = true;
			else
				SHModel.Instance.GenestealerData.HasBroodlord = false;
			return value;
		}
		
		private static float HasBroodlordGetter(EntityValue sender)
		{
			return SHModel.Instance.GenestealerData.HasBroodlord ? 1 : 0;
		}

		/// <summary>
		/// Counts dead Faction2 units, skipping any whose class is Blip. Reads 0 with no model.
		/// </summary>
		private static float KilledTyranidsCountGetter(EntityValue sender)
        {
            float count = 0;
            if (SHModel.Instance != null)
            {
                foreach  (SHUnit unit in SHModel.Instance.Units)
                {
                    if (!unit.IsDead() || unit.Faction != UnitFaction.Faction2 || unit.ClassID == UnitClassID.Blip)
                        continue;
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Reads how many times GenestealerData records the blip stack as emptied.
        /// </summary>
        private static float EmtpyCountGetter(EntityValue sender)
        {
            return SHModel.Instance.GenestealerData.EmptyCount;
        }

		/// <summary>
		/// Reports GenestealerData.RefillStack as 1 or 0.
		/// </summary>
		private static float RefillEnabledGetter(EntityValue sender)
        {
            return SHModel.Instance.GenestealerData.RefillStack ? 1 : 0;
        }

		/// <summary>
		/// A nonzero assignment enables refilling and zero disables it.
		/// </summary>
		private static float RefillEnabledSetter(EntityValue sender, float value)
        {
			if(Mathf.Abs(value) > Single.Epsilon)
                SHModel.Instance.GenestealerData.RefillStack = true;
            else
                SHModel.Instance.GenestealerData.RefillStack = false;
			return value;
        }
                
        /// <summary>
        /// Floors the value before storing it: 2.9 stores 2 and -0.5 stores -1. The unfloored value
        /// is returned.
        /// </summary>
        private static float InitialDrawSetter(EntityValue sender, float value)
        {
            int initialDraw = Mathf.FloorToInt(value);
            SHModel.Instance.GenestealerData.BlipsStart = initialDraw;
            return value;
        }
                
        /// <summary>
        /// Reads the stored start draw back as a float.
        /// </summary>
        private static float InitialDrawGetter(EntityValue sender)
        {
            return SHModel.Instance.GenestealerData.BlipsStart;
        }
                                
        /// <summary>
        /// Uses the same flooring as InitialDrawSetter and stores the result as BlipsGame.
        /// </summary>
        private static float DrawPerTurnSetter(EntityValue sender, float value)
        {
            int blipDraw = Mathf.FloorToInt(value);
            SHModel.Instance.GenestealerData.BlipsGame = blipDraw;
            return value;
        }
                        
        /// <summary>
        /// Reads the per-turn draw back as a float.
        /// </summary>
        private static float DrawPerTurnGetter(EntityValue sender)
        {
            return SHModel.Instance.GenestealerData.BlipsGame;
        }
                                
        /// <summary>
        /// Zero, or any magnitude up to Single.Epsilon, disables lurking; any other value enables
        /// it.
        /// </summary>
        private static float enableLurkingSetter(EntityValue sender, float value)
        {
            if(Mathf.Abs(value) <= Single.Epsilon)
                Manager.SHModel.GenestealerData.EnabledLurking = false;
            else
                Manager.SHModel.GenestealerData.EnabledLurking = true;
            return value;
        }
                                        
        /// <summary>
        /// Reports the lurking flag as 1 or 0.
        /// </summary>
        private static float enableLurkingGetter(EntityValue sender)
        {
            return Manager.SHModel.GenestealerData.EnabledLurking ? 1 : 0;
        }
        
        /// <summary>
        /// A nonzero assignment turns the one-blip-per-area rule on and zero turns it off. No
        /// getter reads it back.
        /// </summary>
        private static float oneBlipInAreaSetter(EntityValue sender, float value)
        {
            if(Mathf.Abs(value) > Single.Epsilon)
                Manager.SHModel.GenestealerData.OneBlipInAreaPerTurn = true;
            else
                Manager.SHModel.GenestealerData.OneBlipInAreaPerTurn = false;
            return value;
        }

		    
        /// <summary>
        /// Casts to int, which truncates toward zero: 2.9 stores 2 and -2.9 stores -2, unlike the
        /// flooring used for the draw settings.
        /// </summary>
        private static float fixedBlipsSetter(EntityValue sender, float value)
        {
			SHModel.Instance.GenestealerData.FixedBlipsCount = (int)value;
            return value;
        }
                        
        /// <summary>
        /// Uses the same truncation and stores the result as FixedGSCount.
        /// </summary>
        private static float fixedGSSetter(EntityValue sender, float value)
        {
           SHModel.Instance.GenestealerData.FixedGSCount = (int)value;
            return value;
        }
                
        /// <summary>
        /// Reads 0 when Manager.SHModel is null, otherwise the model's count of genestealers left.
        /// </summary>
        private static float genstealersLeftGetter(EntityValue sender)
        {
			if(Manager.SHModel == null)
				return 0;
            return Manager.SHModel.GetGenestealersLeft();
        }
        
        /// <summary>
        /// Reads 1 only for Enraged, so any other default state reads 0.
        /// </summary>
        private static float AIEnragedGetter(EntityValue sender)
        {
            return SHModel.Instance.AIData.DefaultUnitState == Game.AI.AIUnitState.Enraged ? 1 : 0;
        }
                
        /// <summary>
        /// A nonzero value selects Enraged and zero selects Defensive. No value selects any other
        /// state.
        /// </summary>
        private static float AIEnragedSetter(EntityValue sender, float value)
        {
            if(Mathf.Abs(value) > Single.Epsilon)
                SHModel.Instance.AIData.DefaultUnitState = Game.AI.AIUnitState.Enraged;
            else
                SHModel.Instance.AIData.DefaultUnitState = Game.AI.AIUnitState.Defensive;
            return value;
        }
                
        /// <summary>
        /// The object getters pass the kit ID's ToString() to the model, matching the entity names
        /// under Objects. IsExited asks ObjectHasExited.
        /// </summary>
        private static float CATIsExitedGetter(EntityValue sender)
        {
            return SHModel.Instance.ObjectHasExited(WeaponKitID.CAT.ToString()) ? 1 : 0;
        }
                
        /// <summary>
        /// The callback only raises a flag, so IsCarried reads 1 if ForeachUnitObjectItem calls it
        /// at least once for this kit name, however many carriers there are.
        /// </summary>
        private static float CATIsCarriedGetter(EntityValue sender)
        {
            bool carried = false;
            SHModel.Instance.ForeachUnitObjectItem(WeaponKitID.CAT.ToString(), (kit) =>
            {
                carried = true;
            });

            return carried ? 1 : 0;
        }

        /// <summary>
        /// Checks exit first and returns 1 without walking the carriers; otherwise it falls back to
        /// the same carried test.
        /// </summary>
        private static float CATIsExitedOrCarriedGetter(EntityValue sender)
        {
            if(SHModel.Instance.ObjectHasExited(WeaponKitID.CAT.ToString()))
                return 1;
            bool carried = false;

            SHModel.Instance.ForeachUnitObjectItem(WeaponKitID.CAT.ToString(), (kit) =>
            {
                carried = true;
            });
            return carried ? 1 : 0;
        }
        /// <summary>
        /// The chalice getters follow the same exited and carried pattern as the CAT ones.
        /// </summary>
        private static float ChaliceIsExitedGetter(EntityValue sender)
        {
            return SHModel.Instance.ObjectHasExited(WeaponKitID.Chalice.ToString()) ? 1 : 0;
        }
        
        private static float ChaliceIsCarriedGetter(EntityValue sender)
        {
            bool carried = false;
            SHModel.Instance.ForeachUnitObjectItem(WeaponKitID.Chalice.ToString(), (kit) =>
            {
                carried = true;   
            });
            
            return carried ? 1 : 0;
        }
        
        private static float ChaliceIsExitedOrCarriedGetter(EntityValue sender)
        {
            if(SHModel.Instance.ObjectHasExited(WeaponKitID.Chalice.ToString()))
                return 1;
            bool carried = false;
            
            SHModel.Instance.ForeachUnitObjectItem(WeaponKitID.Chalice.ToString(), (kit) =>
            {
                carried = true;   
            });
            return carried ? 1 : 0;
        }

        /// <summary>
        /// Walks every unit, skipping other factions, dead units and object units. Reads 1 as soon
        /// as one holds a chalice item that is an SHKit; an item of another type does not count.
        /// </summary>
        private static float ChaliceCarrierAliveGetter(EntityValue sender)
        {
            foreach (SHUnit unit in SHModel.Instance.Units)
            {
                if (unit.Faction != UnitFaction.Faction1 || unit.IsDead() || unit.ObjectUnit)
                    continue;
                SHKit kit = unit.GetItem(WeaponKitID.Chalice.ToString()) as SHKit;
                if(kit != null)
                    return 1;
            }
            return 0;
        }

        /// <summary>
        /// Same exited and carried pattern, for the battle standard.
        /// </summary>
        private static float BattleStandardIsExitedGetter(EntityValue sender)
        {
            return SHModel.Instance.ObjectHasExited(WeaponKitID.BattleStandard.ToString()) ? 1 : 0;
        }
        
        private static float BattleStandardIsCarriedGetter(EntityValue sender)
        {
            bool carried = false;
            
            SHModel.Instance.ForeachUnitObjectItem(WeaponKitID.BattleStandard.ToString(), (kit) =>
            {
                carried = true;   
            });

            return carried ? 1 : 0;
        }

        private static float BattleStandardIsExitedOrCarriedGetter(EntityValue sender)
        {
            if(SHModel.Instance.ObjectHasExited(WeaponKitID.BattleStandard.ToString()))
                return 1;
            bool carried = false;
            
            SHModel.Instance.ForeachUnitObjectItem(WeaponKitID.BattleStandard.ToString(), (kit) =>
            {
                carried = true;   
            });

            return carried ? 1 : 0;
        }
        /// <summary>
        /// Same exited and carried pattern, for the artifact object.
        /// </summary>
        private static float ArtefactIsExitedGetter(EntityValue sender)
        {
            return SHModel.Instance.ObjectHasExited(WeaponKitID.ArtifactObject.ToString()) ? 1 : 0;
        }
        
        private static float ArtefactIsCarriedGetter(EntityValue sender)
        {
            
            bool carried = false;
            SHModel.Instance.ForeachUnitObjectItem(WeaponKitID.ArtifactObject.ToString(), (kit) =>
            {
                carried = true;   
            });
            
            return carried ? 1 : 0;
        }
        
        private static float ArtefactIsExitedOrCarriedGetter(EntityValue sender)
        {
            if (SHModel.Instance.ObjectHasExited(WeaponKitID.ArtifactObject.ToString()))
                return 1;
            bool carried = false;
            SHModel.Instance.ForeachUnitObjectItem(WeaponKitID.ArtifactObject.ToString(), (kit) =>
            {
                carried = true;   
            });
            return carried ? 1 : 0;

        }
        /// <summary>
        /// Same exited and carried pattern, for the pages object.
        /// </summary>
        private static float PagesIsExitedGetter(EntityValue sender)
        {
            return SHModel.Instance.ObjectHasExited(WeaponKitID.PagesObject.ToString()) ? 1 : 0;
        }
        
        private static float PagesIsCarriedGetter(EntityValue sender)
        {
            bool carried = false;
            SHModel.Instance.ForeachUnitObjectItem(WeaponKitID.PagesObject.ToString(), (kit) =>
            {
                carried = true;   
            });
            
            return carried ? 1 : 0;
        }
        
        private static float PagesIsExitedOrCarriedGetter(EntityValue sender)
        {
            if(SHModel.Instance.ObjectHasExited(WeaponKitID.PagesObject.ToString()))
                return 1;
            bool carried = false;
            SHModel.Instance.ForeachUnitObjectItem(WeaponKitID.PagesObject.ToString(), (kit) =>
            {
                carried = true;   
            });
            return carried ? 1 : 0;
        }
        /// <summary>
        /// Same exited and carried pattern, for the salamander object.
        /// </summary>
        private static float SalamanderIsExitedGetter(EntityValue sender)
        {
            return SHModel.Instance.ObjectHasExited(WeaponKitID.SalamanderObject.ToString()) ? 1 : 0;
        }
        
        private static float SalamanderIsCarriedGetter(EntityValue sender)
        {
            bool carried = false;
            SHModel.Instance.ForeachUnitObjectItem(WeaponKitID.SalamanderObject.ToString(), (kit) =>
            {
                carried = true;   
            });
            
            return carried ? 1 : 0;
        }
        private static float SalamanderIsExitedOrCarriedGetter(EntityValue sender)
        {
            if(SHModel.Instance.ObjectHasExited(WeaponKitID.SalamanderObject.ToString()))
                return 1;
			bool carried = false;
            SHModel.Instance.ForeachUnitObjectItem(WeaponKitID.SalamanderObject.ToString(), (kit) =>
            {
                carried = true;   
            });
            return carried ? 1 : 0;
        }
        
        /// <summary>
        /// Same exited and carried pattern, for the genestealer object.
        /// </summary>
        private static float GenestealerIsExitedGetter(EntityValue sender)
        {
            return SHModel.Instance.ObjectHasExited(WeaponKitID.GenestealerObject.ToString()) ? 1 : 0;
        }
        
        private static float GenestealerIsCarriedGetter(EntityValue sender)
        {
            bool carried = false;
            SHModel.Instance.ForeachUnitObjectItem(WeaponKitID.GenestealerObject.ToString(), (kit) =>
            {
                carried = true;   
            });
            
            return carried ? 1 : 0;
        }
        private static float GenestealerIsExitedOrCarriedGetter(EntityValue sender)
        {
            if(SHModel.Instance.ObjectHasExited(WeaponKitID.GenestealerObject.ToString()))
                return 1;
            bool carried = false;
            SHModel.Instance.ForeachUnitObjectItem(WeaponKitID.GenestealerObject.ToString(), (kit) =>
            {
                carried = true;   
            });
            return carried ? 1 : 0;
        }
        
        /// <summary>
        /// Reads 1 once the model reports a VitalComponent object as exited.
        /// </summary>
        private static float VitalIsExitedGetter(EntityValue sender)
        {
            return SHModel.Instance.ObjectHasExited(WeaponKitID.VitalComponent.ToString()) ? 1 : 0;
        }
        
        /// <summary>
        /// Clamps negatives to 0, then gives every item matched by UnitSHID.VitalComponent's name
        /// the localized text whose key ends in the integer part of the value. For example, 3.7
        /// uses key suffix 3 and -1 uses 0. The clamped value is returned.
        /// </summary>
        private static float NameSetter(EntityValue sender, float value)
        {
            value = Mathf.Max(0, value);
            SHModel.Instance.ForeachUnitObjectItem(UnitSHID.VitalComponent.ToString(), kit => kit.Name = Localizer.GetText("GAME_TEXT_MISSION_STRINGINDEX" + (int)value));
            return value;
        }
        
        /// <summary>
        /// Clamps negatives to 0. Only a resulting 0 sets the icon on every VitalComponent item, so
        /// -2 or 0 set it while 1 leaves the icons as they are.
        /// </summary>
        private static float IconSetter(EntityValue sender, float value)
        {
            value = Mathf.Max(0, value);
            SHModel.Instance.ForeachUnitObjectItem(UnitSHID.VitalComponent.ToString(), kit => {if(Mathf.Approximately(value, 0)) kit.Icon = "TeleportHomerIndicator"; });
            return value;
        }
        
        /// <summary>
        /// Same scan as ChaliceCarrierAliveGetter, for a VitalComponent item.
        /// </summary>
        private static float CarrierAliveGetter(EntityValue sender)
        {
            foreach (SHUnit unit in SHModel.Instance.Units)
            {
                if (unit.Faction != UnitFaction.Faction1 || unit.IsDead() || unit.ObjectUnit)
                    continue;
                SHKit kit = unit.GetItem(WeaponKitID.VitalComponent.ToString()) as SHKit;
                if(kit != null)
                    return 1;
            }
            return 0;
        }

        /// <summary>
        /// Number of VitalComponent objects the model reports as exited.
        /// </summary>
        private static float ExitedComponentsGetter(EntityValue sender)
        {
            return SHModel.Instance.ObjectsExited(WeaponKitID.VitalComponent.ToString());
        }

        /// <summary>
        /// Counts dead Faction1 units that did not exit the map, are not object units and still
        /// hold a VitalComponent item of any type.
        /// </summary>
        private static float KilledComponentsGetter(EntityValue sender)
        {
            int count = 0;
            foreach (SHUnit unit in SHModel.Instance.Units)
            {
                if (unit.Faction != UnitFaction.Faction1 || !unit.IsDead() || unit.ExitedMap || unit.ObjectUnit)
                    continue;
                if (unit.GetItem(WeaponKitID.VitalComponent.ToString()) != null)
                    count++;
            }
            return count;
        }

		/// <summary>
		/// Maps an index from 0 to 31 to one tutorial, calling ShowTutorial with its name, an
		/// integer argument and true. The comparisons are exact, so a non-integer such as 2.5, a
		/// negative value or anything above 31 shows nothing. Indices 10 and 13 open the same
		/// tutorial, as do 16 and 25. Every branch is tested, but at most one can match.
		/// </summary>
		private static float ShowTutorialSetter(EntityValue sender, float value)
        {
            if(value == 0)
            {
                TutorialManager.Instance.ShowTutorial("Tut-Deployment", 1, true);
            }
            if(value == 1)
            {
                TutorialManager.Instance.ShowTutorial("Tut-MovementNap", 4, true);
            }
            if(value == 2)
            {
                TutorialManager.Instance.ShowTutorial("Tut-MovementTurn", 4, true);
            }
            if(value == 3)
            {
                TutorialManager.Instance.ShowTutorial("Tut-Attacking", 1, true);
            }
            if(value == 4)
            {
                TutorialManager.Instance.ShowTutorial("Tut-WeaponMode", 4, true);
            }
            if(value == 5)
            {
                TutorialManager.Instance.ShowTutorial("Tut-GenestealerSpawn", 1, true);
            }
            if(value == 6)
            {
                TutorialManager.Instance.ShowTutorial("Tut-OverWatch", 5, true);
            }
            if(value == 7)
            {
                TutorialManager.Instance.ShowTutorial("Tut-WeaponWidget", 5, true);
            }
            if(value == 8)
            {
                TutorialManager.Instance.ShowTutorial("Tut-Genestealers", 1, true);
            }
            if(value == 9)
            {
                TutorialManager.Instance.ShowTutorial("Tut-FlightMarkers", 1, true);
            }
            if(value == 10)
            {
                TutorialManager.Instance.ShowTutorial("Tut-TerminatorTypes", 1, true);
            }
            if(value == 11)
            {
                TutorialManager.Instance.ShowTutorial("Tut-BrokenDoor", 1, true);
            }
            if(value == 12)
            {
                TutorialManager.Instance.ShowTutorial("Tut-Sergeants", 1, true);
            }
            if(value == 13)
            {
                TutorialManager.Instance.ShowTutorial("Tut-TerminatorTypes", 1, true);
            }
            if(value == 14)
            {
                TutorialManager.Instance.ShowTutorial("Tut-Flamer", 1, true);
            }
            if(value == 15)
            {
                TutorialManager.Instance.ShowTutorial("Tut_FlamerCorner", 1, true);
            }
            if(value == 16)
            {
                TutorialManager.Instance.ShowTutorial("Tut-Cleanse", 1, true);
            }
            if(value == 17)
            {
                TutorialManager.Instance.ShowTutorial("Tut-Action", 1, true);
            }
            if(value == 18)
            {
                TutorialManager.Instance.ShowTutorial("Tut-ActionPoints", 1, true);
            }
            if(value == 19)
            {
                TutorialManager.Instance.ShowTutorial("Tut-OverWatchEnd", 1, true);
            }
            if(value == 20)
            {
                TutorialManager.Instance.ShowTutorial("Tut-SergeantsCommandRange", 1, true);
            }
            if(value == 21)
            {
                TutorialManager.Instance.ShowTutorial("Tut-GenestealerSpawnEnd", 1, true);
            }
            if(value == 22)
            {
                TutorialManager.Instance.ShowTutorial("Tut-Passobject", 4, true);
            }
            if(value == 23)
            {
                TutorialManager.Instance.ShowTutorial("Tut-ActionStart", 1, true);
            }
            if(value == 24)
            {
                TutorialManager.Instance.ShowTutorial("Tut-AirDucts", 1, true);
            }
            if(value == 25)
            {
                TutorialManager.Instance.ShowTutorial("Tut-Cleanse", 1, true);
            }
            if(value == 26)
            {
                TutorialManager.Instance.ShowTutorial("Tut-PerceptionRange", 1, true);
            }
            if(value == 27)
            {
                TutorialManager.Instance.ShowTutorial("Tut-Librarian", 1, true);
            }
            if(value == 28)
            {
                TutorialManager.Instance.ShowTutorial("Tut-Bulkhead", 1, true);
            }
            if(value == 29)
            {
                TutorialManager.Instance.ShowTutorial("Tut-PsiPowers", 1, true);
            }
            if(value == 30)
            {
                TutorialManager.Instance.ShowTutorial("Tut-SelectFlamer", 1, true);
            }
            if(value == 31)
            {
                TutorialManager.Instance.ShowTutorial("Tut-Navigation", 2, true);
            }
			return value;
        }
		
		/// <summary>
		/// Random.Range with int arguments excludes the upper bound, so this reads a uniform
		/// integer from 1 to 6.
		/// </summary>
		private static float D6Getter(EntityValue sender)
        {
			return UnityEngine.Random.Range(1, 7);
		}
		
		/// <summary>
		/// Sum of two independent values from 1 to 6: the result runs from 2 to 12, and 7 is the
		/// most likely at 6 of 36 combinations.
		/// </summary>
		private static float D6x2Getter(EntityValue sender)
        {
			return UnityEngine.Random.Range(1, 7) + UnityEngine.Random.Range(1, 7);
		}
		/// <summary>
		/// Sum of three independent values from 1 to 6, running from 3 to 18.
		/// </summary>
		private static float D6x3Getter(EntityValue sender)
        {
			return UnityEngine.Random.Range(1, 7) + UnityEngine.Random.Range(1, 7) + UnityEngine.Random.Range(1, 7);
		}
		private static float D6x2_10Getter(EntityValue sender)
        {
			// The two-value sum is capped at 10, so 11 and 12 read as 10, and 10 comes up in 6 of
			// 36 cases (3 for 10, 2 for 11, 1 for 12).
			return Mathf.Min(UnityEngine.Random.Range(1, 7) + UnityEngine.Random.Range(1, 7), 10);
		}
    }
}
