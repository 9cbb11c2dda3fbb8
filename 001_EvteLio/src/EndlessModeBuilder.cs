/*
 * Builds a random level as a grid of connected pieces, using definitions read from the manager's
 * XML profile. GenerateLevel resets the shared state and the seeded generator, places an entrance
 * at the origin and caps every open connector with a work end cap. It then keeps swapping end caps
 * for random pieces until an exit is placed or no more caps can be replaced. Snake mode grows from
 * the newest piece and Spider mode from a pool of earlier pieces. Each new piece is rotated and
 * shifted so its connector meets the old one, is rejected on overlap, and is kept only if it can
 * be fully capped; leftover work caps finally become final or safe caps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using Random = System.Random;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;

public class EndlessModeBuilder
{
    public const string EntrancePrefix = "Ent";
    public const string EndCapPrefix = "EC";
    public const string ModulePrefix = "Mod";
    public const string CorridorPrefix = "Cor";
    public const string ExitPrefix = "Exit";
    private static EndlessModeBuilder instance = null;

    private EndlessModeModel model;
    private Mode buildMode;
    private Random rnd;
    private ModulesGroup entranceGroup, exitsGroup, corridorsGroup, endCapsGroup;
    private PieceDefinition workEndCap, safeEndCap, finalEndCap;
    private Dictionary<string, ModulesGroup> moduleGroups;
    /// <summary>
    /// Names of modules from exclusive groups that have already been placed. IsExcluded checks only
    /// whether a key is present.
    /// </summary>
    private Dictionary<string, bool> excludedModules;
    /// <summary>
    /// Bounds for the number of corridors drawn between modules. LoadDefinitions overwrites them
    /// from profile attributes.
    /// </summary>
    private int minimumCorridorsBetween = 1;
    private int maximumCorridorsBetween = 3;
    /// <summary>
    /// Number of corridors required before the next module. It is redrawn whenever extension starts
    /// from a piece whose DistanceToClosestModule is 0, and otherwise kept across calls.
    /// </summary>
    private int corridorsBetween;
    /// <summary>
    /// Set when an exit piece is placed. It stops all further extension in ConnectRandomSections,
    /// including recursive calls still waiting on the stack.
    /// </summary>
    private bool exitInstalled;
    /// <summary>
    /// Counter behind GetId. It is shared by all piece types and reset per level, so numbers are
    /// unique within a level and are not reused after a piece is removed.
    /// </summary>
    private int pieceId;
    /// <summary>
    /// Spider mode pool of pieces that may still be extended. A piece leaves the pool when none of
    /// its connectors accepted a new piece.
    /// </summary>
    private List<PieceModel> lastModels;

    private EndlessModeBuilder() { }

    public static EndlessModeBuilder Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new EndlessModeBuilder();
            }
            return instance;
        }
    }

    public EndlessModeModel Model { get { return model; } }
    public Random Rnd { get { return rnd; } }

    /// <summary>
    /// Builds a fresh model that holds only the named piece, at the origin with the given rotation.
    /// Unlike GenerateLevel, it loads no definitions and leaves the generator and counters
    /// untouched.
    /// </summary>
    public void SetSinglePiece(string pieceName, string pieceId, UnitDirections direction)
    {
        model = new EndlessModeModel(EndlessModeManager.Instance.ProfileName, 0);
        PieceModel piece = model.AddPiece(pieceName, pieceId);
        piece.Place(0, 0);
        piece.Rotate(direction);
        model.RecalculateGrid();
    }

    /// <summary>
    /// Rotates and moves model2 so that connector2 sits in the cell next to connector1, facing back
    /// at it, then links the two if model2 overlaps nothing. On overlap it returns false and leaves
    /// model2 rotated, moved and unlinked; callers then remove it or retry with another connector.
    /// The DetachAllConnections call at the start clears any link left from an earlier try.
    /// </summary>
    public bool TryConnectPieces(PieceModel model1, PieceModel model2, PieceTileDefinition connector1, PieceTileDefinition connector2)
    {
        model2.DetachAllConnections();
        // Turns the first connector into a world direction; the second connector must end up
        // pointing the opposite way.
        UnitDirections worldStartDir = model1.RotateDirection(connector1.Direction);
        UnitDirections newPieceStartDir = TileModel.GetOppositeDirection(worldStartDir);
        UnitDirections newPieceEndDir = model2.RotateDirection(connector2.Direction);
        // Rotates model2 by the step between where its connector points now and where it must
        // point.
        int dirDiff = SHTileModel.GetDirectionDifference(newPieceStartDir, newPieceEndDir);
        UnitDirections newPieceDirection = SHTileModel.AppendDirection(model2.Direction, dirDiff);
        model2.Rotate(newPieceDirection);

        // get offset pos in world space
        GridPoint offsetWorld = model1.OffsetTileCoordinates(connector1.IPos, connector1.JPos);
        // The target cell is one step beyond the first connector's tile.
        GridPoint startWorld = offsetWorld + worldStartDir;

        GridPoint offsetDst = model2.OffsetTileCoordinates(connector2.IPos, connector2.JPos);
        // Shifts model2 by the gap between its connector tile and the target. For example, a
        // connector tile at (1,2) and a target at (4,0) give a shift of (3,-2).
        GridPoint endDst = startWorld - offsetDst;
        model2.Place(model2.Position + endDst);

        if (Model.CheckPieceIntersection(model2))
        {
            return false;   
        }

        model1.SetConnection(model2, connector1, connector2);
        return true;
    }

    /// <summary>
    /// A negative seed asks for a random seed, and firstSeed is stored in the new model. If the
    /// entrance cannot be fully capped, its caps are removed and generation stops with only the
    /// entrance in the model.
    /// </summary>
    public void GenerateLevel(int seed, int firstSeed)
    {
        ResetRandomGenerator(seed, firstSeed);
        // Create the first piece with ability to close it fully to make buildings to occur only between the corridors and not inside
        PieceDefinition entrance = entranceGroup.GetRandomModule();
        PieceModel entranceModel = model.AddPiece(entrance, GetId(entrance));
        entranceModel.Place(0, 0);
        entranceModel.Rotate(GetRandomDirection());
        bool result = TryCloseSection(entranceModel);
        if (!result)
        {
            Debug.LogError("Random generator failed. Cannot close the first section. Check you have an appropriate geometry / endcaps size");
            model.RecalculateGrid();
            return;
        }

        // In Spider mode the entrance is the first member of the pool the generator spreads from.
        if (buildMode == Mode.Spider)
        {
            lastModels.Add(entranceModel);
        }
        ConnectRandomSections(entranceModel);
        // Runs after all extension has finished, so only caps that were never replaced become
        // final or safe caps.
        ExchangeEndCaps();

        model.RecalculateGrid();
        model.GenerateNextSeed();
    }

    /// <summary>
    /// True when UpdateStateLists recorded the definition's name for an exclusive group. The stored
    /// bool is never read.
    /// </summary>
    public bool IsExcluded( PieceDefinition def )
    {
        bool value;
        return excludedModules.TryGetValue(def.Name, out value);
    }

    /// <summary>
    /// For each end cap, tries a final cap, then a safe cap, then the original cap on the same
    /// connector of the neighbouring piece. It iterates a copy because pieces are removed and added
    /// during the loop, and caps added here are not in the copy, so they are not revisited.
    /// </summary>
    private void ExchangeEndCaps()
    {
        List<PieceModel> pieces = new List<PieceModel>(Model.Pieces);
        foreach (PieceModel model in pieces)
        {
            if (model.Definition.PieceType != PieceType.EndCap) continue;
            // An end cap links through its first connector. The neighbour is read before the cap
            // is removed.
            PieceModel connectedModel = model.GetConnectedModel(model.Definition.AllConnectors[0]);
            Model.RemovePiece(model);
            PieceModel finalEndCapModel = Model.AddPiece(finalEndCap, GetId(finalEndCap));
            bool result = TryConnectPieces(connectedModel, finalEndCapModel,
                connectedModel.GetOpenConnector(), finalEndCapModel.Definition.AllConnectors[0]);
            if (result) continue;

            Model.RemovePiece(finalEndCapModel);
            finalEndCapModel = Model.AddPiece(safeEndCap, GetId(safeEndCap));
            result = TryConnectPieces(connectedModel, finalEndCapModel, connectedModel.GetOpenConnector(),
                finalEndCapModel.Definition.AllConnectors[0]);
            if (result) continue;
            Model.RemovePiece(finalEndCapModel);

            // Neither replacement fits, so the original cap object is added back and reconnected.
            Model.AddPiece(model);
            TryConnectPieces(connectedModel, model,
                connectedModel.GetOpenConnector(), model.Definition.AllConnectors[0]);
        }
    }

    /// <summary>
    /// Chooses which connectors of toModel may meet fromConnector, based on the type fromModel
    /// reports for it. Any accepts every connector and Exit accepts Entrance and Any connectors.
    /// Any other type yields an empty list, so nothing can attach there.
    /// </summary>
    private List<PieceTileDefinition> GetCandidateConnectors(PieceModel fromModel, PieceTileDefinition fromConnector, PieceModel toModel)
    {
        List<PieceTileDefinition> candidates = new List<PieceTileDefinition>();
        ConnectorType type = fromModel.GetConnectorType(fromConnector);
        if(type == ConnectorType.Any)
        {
            candidates.AddRange(toModel.Definition.AllConnectors);
        }
        else if(type == ConnectorType.Exit)
        {
            candidates.AddRange(toModel.Definition.GetConnectors(ConnectorType.Entrance));
            candidates.AddRange(toModel.Definition.GetConnectors(ConnectorType.Any));
        }
        return candidates;
    }

    /// <summary>
    /// When seed is negative, a seed drawn from Unity's generator replaces both seed and firstSeed
    /// and is logged. The generator must exist before LoadDefinitions, which may draw from it to
    /// resolve Mode.Random. All groups are cleared so that definitions are reloaded from the
    /// current profile.
    /// </summary>
    private void ResetRandomGenerator(int seed, int firstSeed)
    {
        if( seed < 0 )
        {
            firstSeed = seed = UnityEngine.Random.Range(0, int.MaxValue);
            Debug.LW("Random seed: " + seed);
        }
        else
        {
            Debug.LW("Fixed seed: " + seed);
        }
        rnd = new System.Random(seed);
        pieceId = 0;
        exitInstalled = false;
        model = new EndlessModeModel(EndlessModeManager.Instance.ProfileName, firstSeed);
        moduleGroups = new Dictionary<string, ModulesGroup>();
        excludedModules = new Dictionary<string, bool>();
        entranceGroup = null;
        exitsGroup = null;
        corridorsGroup = null;
        endCapsGroup = null;
        safeEndCap = null;
        workEndCap = null;
        finalEndCap = null;
        lastModels = new List<PieceModel>();
        LoadDefinitions();
    }

    /// <summary>
    /// Puts a work end cap on each connector of the model that has no neighbour yet, which is every
    /// connector except any already linked, such as the one back to the previous piece. If any cap
    /// does not fit, every cap added in this call is removed and false is returned.
    /// </summary>
    private bool TryCloseSection(PieceModel model)
    {
        List<PieceModel> addedModels = new List<PieceModel>();
        foreach (PieceTileDefinition tileDef in model.Definition.AllConnectors)
        {
            PieceModel connectedModel = model.GetConnectedModel(tileDef);
            if(connectedModel != null) continue;
            PieceModel endCapModel = Model.AddPiece(workEndCap, GetId(workEndCap));
            addedModels.Add(endCapModel);
            bool result = TryConnectPieces(model, endCapModel, tileDef, endCapModel.Definition.AllConnectors[0]);
            if (!result)
            {
                foreach (PieceModel am in addedModels)
                {
                    Model.RemovePiece(am);
                }
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Replaces the end caps on the model's connectors with new pieces. The model must already be
    /// fully capped, because every connector's neighbour is dereferenced; GenerateLevel and
    /// TryConnectRandom ensure this through TryCloseSection. Recursion depth grows with the number
    /// of pieces placed.
    /// </summary>
    private void ConnectRandomSections(PieceModel model)
    {
        bool modelsPlaced = false;
        foreach(PieceTileDefinition tileDef in model.Definition.AllConnectors)
        {
            if( exitInstalled ) break;
            // Connectors that lead to real pieces, including the one back to the parent, are
            // skipped.
            if(model.GetConnectedModel(tileDef).Definition.PieceType != PieceType.EndCap) continue;
            PieceModel newPiece = TryConnectRandom(model, tileDef);
            if (newPiece != null)
            {
                modelsPlaced = true;
                if( newPiece.Definition.PieceType == PieceType.Exit )
                {
                    Debug.LW("Exit installed. The generator finished. Pieces number: " + Model.Pieces.Count);
                    exitInstalled = true;
                    break;
                }
                // Snake goes depth-first into the new piece, so growth follows one branch and only
                // returns to earlier pieces when a piece cannot be extended.
                if (buildMode == Mode.Snake)
                {
                    ConnectRandomSections(newPiece);
                }
                else if (buildMode == Mode.Spider)
                {
                    // Spider adds the piece to the pool and continues from a member chosen by
                    // GetRandomModelForSpiderMode, which need not be this piece.
                    lastModels.Add(newPiece);
                    ConnectRandomSections(GetRandomModelForSpiderMode());
                }
            }
        }
        // A Spider piece that took nothing is dropped from the pool and growth resumes elsewhere.
        // Once the pool is empty, the recursion unwinds.
        if (buildMode == Mode.Spider && !modelsPlaced)
        {
            lastModels.Remove(model);
            if (lastModels.Count > 0)
            {
                ConnectRandomSections(GetRandomModelForSpiderMode());
            }
        }
    }

    /// <summary>
    /// Swaps the end cap on one connector for a new random piece and returns that piece. It returns
    /// null when the connector holds no cap or nothing fits, and in the second case it puts the
    /// original cap back.
    /// </summary>
    private PieceModel TryConnectRandom(PieceModel previousModel, PieceTileDefinition connector)
    {
        PieceModel endCap = previousModel.GetConnectedModel(connector);
        if (endCap == null)
        {
            Debug.LogError("The section " + previousModel.Id + " is not correctly closed !");
            return null;
        }
        if (endCap.Definition.PieceType != PieceType.EndCap)
        {
            return null;
        }

        Model.RemovePiece(endCap);
        // Candidate groups arrive in priority order. Modules whose connectors all fail are
        // remembered by name so GetRandomCandidate skips them.
        List<ModulesGroup> candidates = GetNextCandidatesList(previousModel);
        Dictionary<string, bool> unsuccessfullModules = new Dictionary<string, bool>();
        while (true)
        {
            PieceDefinition candidate;
            ModulesGroup candidateGroup;
            GetRandomCandidate(candidates, unsuccessfullModules, out candidate, out candidateGroup);
            if (candidate == null) break;
            PieceModel newPieceModel = Model.AddPiece(candidate, GetId(candidate));
            // Try connect each candidate pt into random order until found a first one which can be placed
            List<PieceTileDefinition> cTiles = GetCandidateConnectors(previousModel, connector, newPieceModel);
            while(cTiles.Count > 0)
            {
                PieceTileDefinition tmpDef = rnd.RandomFromList(cTiles);
                cTiles.Remove(tmpDef);
                bool connected = TryConnectPieces(previousModel, newPieceModel, connector, tmpDef);
                if (!connected)
                {
                    continue;
                }

                // A placed piece is kept only if all its other connectors can be capped. Otherwise
                // the next connector is tried, and TryConnectPieces first detaches the failed
                // link.
                bool closed = TryCloseSection(newPieceModel);
                if (!closed)
                {
                    continue;
                }
                // Distances, connector overrides and group quotas are updated only for the piece
                // that is kept.
                newPieceModel.UpdateDistances(previousModel);
                newPieceModel.UpdateOverridenConnectors(previousModel, connector, tmpDef );
                UpdateStateLists(newPieceModel, candidateGroup);
                return newPieceModel;
            }
            Model.RemovePiece(newPieceModel);
            unsuccessfullModules[candidate.Name] = true;
        }

        // No candidate fits, so the removed cap returns to its original connector.
        Model.AddPiece(endCap);
        bool result = TryConnectPieces(previousModel, endCap, connector, endCap.Definition.AllConnectors[0]);
        if(!result) {
            Debug.LogError("Cannot reconnect end cap to the piece " + previousModel.Id);
        }
        return null;
    }


    private string GetPrefix(PieceDefinition piece)
    {
        if (piece.PieceType == PieceType.Corridor) return CorridorPrefix;
        if (piece.PieceType == PieceType.EndCap) return EndCapPrefix;
        if (piece.PieceType == PieceType.Entrance) return EntrancePrefix;
        if (piece.PieceType == PieceType.Exit) return ExitPrefix;
        else return ModulePrefix;
    }
    /// <summary>
    /// Returns the prefix plus the pre-incremented counter. For example, right after a reset the
    /// entrance gets "Ent_1" and its first work cap gets "EC_2".
    /// </summary>
    private string GetId(PieceDefinition piece)
    {
        return GetPrefix(piece) + "_" + ++pieceId;
    }

    /// <summary>
    /// Builds candidate groups in priority order. Once enough corridors have been placed, it adds
    /// the modules with quota left, or the exit if none remain. The corridor group always comes
    /// last as a fallback.
    /// </summary>
    private List<ModulesGroup> GetNextCandidatesList(PieceModel model)
    {
        List<ModulesGroup> candidates = new List<ModulesGroup>();
        if (model.DistanceToClosestModule == 0)
        {
            // A uniform draw in [min, max]. With bounds 1 and 3, Next(3) yields 0 to 2, giving 1
            // to 3 corridors.
            corridorsBetween = minimumCorridorsBetween + rnd.Next(maximumCorridorsBetween - minimumCorridorsBetween + 1);
        }

        if (model.DistanceToClosestModule >= corridorsBetween)
        {
            List<ModulesGroup> mtp = GetModulesToPlace();
            candidates.AddRange(mtp);
            if (mtp.Count == 0)
            {
                // The exit becomes a candidate only after every module group is used up.
                candidates.Add(exitsGroup);
            }
        }
        candidates.Add(corridorsGroup);
        return candidates;
    }

    /// <summary>
    /// Splits the candidates into runs of consecutive equal PieceType, keeping their order. It
    /// picks from the first run that still has a group with modules not in unsuccessfullModules: a
    /// random such group, then a module from it via GetRandomModule. Both outputs stay null when
    /// the list is empty or every run is exhausted.
    /// </summary>
    private void GetRandomCandidate(List<ModulesGroup> candidates,
        Dictionary<string, bool> unsuccessfullModules, out PieceDefinition candidate, out ModulesGroup candidateGroup)
    {
        candidate = null;
        candidateGroup = null;
        if(candidates.Count == 0)
        {
            return;
        }
        int listPos = 0;
        PieceType curType = candidates[0].PieceType;
        List<List<ModulesGroup>> typesGroups = new List<List<ModulesGroup>>(10);
        // i advances only when a group joins the current run. On a type change, listPos moves on
        // and the same group is handled again, which opens a new run. For [ModA, ModB, Corridor]
        // this yields [[ModA, ModB], [Corridor]].
        for(int i = 0; i < candidates.Count; )
        {
            if(typesGroups.Count == listPos )
            {
                typesGroups.Add(new List<ModulesGroup>(candidates.Count));
            }
            ModulesGroup group = candidates[i];
            if (curType == group.PieceType )
            {
                typesGroups[listPos].Add(group);
                ++i;
            }
            else
            {
                curType = group.PieceType;
                ++listPos;
            }
        }

        for(int i = 0; i < typesGroups.Count; i++)
        {
            if(typesGroups[i].Count == 0)
            {
                continue;
            }
            List<ModulesGroup> candTypeGroups = new List<ModulesGroup>();
            foreach (ModulesGroup group in typesGroups[i])
            {
                List<PieceDefinition> remaining = group.GetRemainingModules(unsuccessfullModules);
                if (remaining.Count == 0)
                {
                    continue;
                }
                candTypeGroups.Add(group);
            }
            if(candTypeGroups.Count == 0)
            {
                continue;
            }
            candidateGroup = rnd.RandomFromList(candTypeGroups);
            candidate = candidateGroup.GetRandomModule();
            break;
        }
    }

    /// <summary>
    /// Returns the module groups whose Count is above zero and that still have remaining modules.
    /// HasNotPlacedGroups applies the same test.
    /// </summary>
    private List<ModulesGroup> GetModulesToPlace()
    {
        List<ModulesGroup> candidates = new List<ModulesGroup>();
        foreach (ModulesGroup group in moduleGroups.Values)
        {
            if (group.Count <= 0) continue;
            List<PieceDefinition> remaining = group.GetRemainingModules(null);
            if (remaining.Count == 0) continue;
            candidates.Add(group);
        }
        return candidates;
    }
    

    /// <summary>
    /// Only Normal pieces use quota. Each placement decreases its group's count, and a piece from
    /// an exclusive group is recorded by name for IsExcluded.
    /// </summary>
    private void UpdateStateLists(PieceModel connectedModel, ModulesGroup connectedGroup)
    {
        if (connectedModel.Definition.PieceType == PieceType.Normal)
        {
            if (connectedGroup.Exclusive)
            {
                excludedModules[connectedModel.Definition.Name] = true;
            }
            connectedGroup.DecreaseCount();
        }
    }

    private bool HasNotPlacedGroups()
    {
        foreach (ModulesGroup group in moduleGroups.Values)
        {
            if (group.Count <= 0) continue;
            List<PieceDefinition> remaining = group.GetRemainingModules(null);
            if (remaining.Count == 0) continue;
            return true;
        }
        return false;
    }

    /// <summary>
    /// While module groups still have quota, a random pool member is returned; after that, the
    /// member with the largest NumberOfModulesBack. The pool must be non-empty, and both callers
    /// ensure this.
    /// </summary>
    private PieceModel GetRandomModelForSpiderMode()
    {
        if( HasNotPlacedGroups() )
        {
            return rnd.RandomFromList(lastModels);
        }
        else
        {
            return lastModels.MaxObject(mod => mod.NumberOfModulesBack);
        }
    }

    private UnitDirections GetRandomDirection()
    {
        // Next(4) gives 0 to 3, which is cast to the first four UnitDirections values.
        int dir = rnd.Next(4);
        return (UnitDirections)dir;
    }

    /// <summary>
    /// Reads /Profile/Pieces, where missing attributes default to 1, 3 and Snake. Each Group node
    /// becomes a ModulesGroup stored by type: a later group of the same type replaces an earlier
    /// one, and Normal groups are keyed by Id. Throws if any required group or any of the three end
    /// cap definitions is missing.
    /// </summary>
    private void LoadDefinitions()
    {
        XmlDocument profile = EndlessModeManager.Instance.Profile;
        XmlNode piecesNode = profile.SelectSingleNode("/Profile/Pieces");
        minimumCorridorsBetween = XmlHelper.GetAttribute<int>(piecesNode, "minCorridorsBetween", 1);
        maximumCorridorsBetween = XmlHelper.GetAttribute<int>(piecesNode, "maxCorridorsBetween", 3);
        buildMode = XmlHelper.GetAttribute<Mode>(piecesNode, "mode", Mode.Snake);
        if (buildMode == Mode.Random)
        {
            // Mode.Random resolves to Snake for 0 and Spider for 1. The value is drawn from the
            // seeded generator, so a fixed seed always gives the same mode.
            buildMode = (Mode)rnd.Next(2);
            Debug.LW("Random build mode resolved to " + buildMode);
        }
        Debug.LW("Loaded data: " + minimumCorridorsBetween + " " + maximumCorridorsBetween + " " + buildMode );

        XmlNodeList groupsNode = piecesNode.SelectNodes("Group");
        foreach(XmlNode node in groupsNode)
        {
            ModulesGroup group = new ModulesGroup(node);
            if(group.PieceType == PieceType.Entrance)
            {
                entranceGroup = group;
            }
            else if(group.PieceType == PieceType.Exit)
            {
                exitsGroup = group;
            }
            else if(group.PieceType == PieceType.Corridor)
            {
                corridorsGroup = group;
            }
            else if(group.PieceType == PieceType.EndCap)
            {
                endCapsGroup = group;
                workEndCap = group.WorkEndCap;
                finalEndCap = group.FinalEndCap;
                safeEndCap = group.SafeEndCap;
            }
            else if(group.PieceType == PieceType.Normal)
            {
                moduleGroups[group.Id] = group;
            }
        }
        if( entranceGroup == null || exitsGroup == null || corridorsGroup == null || endCapsGroup == null || moduleGroups.Count == 0 )
        {
            throw new Exception("One of the build groups is missing ! Check your profile.");
        }
        if( workEndCap == null || safeEndCap == null || finalEndCap == null )
        {
            throw new Exception("End cap sections are not correctly included into profile ! Cannot continue");
        }

    }

    /// <summary>
    /// Snake grows from the newest piece and Spider from pieces chosen out of a pool.
    /// LoadDefinitions replaces Random with one of the two.
    /// </summary>
    public enum Mode
    {
        Snake = 0,
        Spider = 1,
        Random = 2
    }

}
