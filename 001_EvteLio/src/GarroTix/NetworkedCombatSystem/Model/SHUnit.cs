/*
 * Holds the per-unit state of the tactical combat model on top of GameUnit. It covers
 * faction-specific action point and command point accounting, dormant, frozen and unconscious
 * states, overwatch and guard modes, and weapon and kit lookup in the unit's Container. It also
 * handles skill and gain bonuses, sample extraction and leaving the map. Every stat read goes
 * through GetStatValue, which stacks the PlayerUnit template, the GeneratedUnit, one-turn deltas
 * and toughness effects. Many members read the SHModel.Instance singleton and push events into
 * Combat.ActionResolver.ResultEvents. The skill getters need skillStats, which only
 * UpdateSkillBonuses assigns (it runs from InitGeneratedUnit), so that call must come before any
 * skill property is read.
 */
using System;
using Game.AI;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Stats;
using GarroTix.NetworkedCombatSystem;
using EvteLio.SpaceHulk.MissionGains;

namespace GarroTix.NetworkedCombatSystem.Model
{
    [Serializable]
    public class SHUnit : GameUnit, ISerializable
    {
        /// <summary>
        /// Checked by IsOutOfPlay: a Faction2 unit that is not placed and has no lurk place counts
        /// as out of play.
        /// </summary>
        private LurkPlace lurkPlace;
        /// <summary>
        /// MaxPsiPoints multiplies the GeneratedUnit rank by this for apothecaries, so rank 3 gives
        /// 15 points.
        /// </summary>
        private readonly int apothecaryPointsPerRank = 5;
        private bool mustLurk;
        private bool exitedMap;
        private int blipCapacity = 1;
        private double attackAngle;
        private bool selectedOnTurn;
        private bool unconscious;
        private bool dormant;
        private bool stuck;
        private bool attackWake;
        private bool skipTurn;
        private bool revived;
        private bool pickable = true;
        private int placeTurn;
        /// <summary>
        /// Command points, refilled by RegenerateCP and capped by GetMaxCP. For Faction1 non-object
        /// units the AP property adds them on top of personal AP.
        /// </summary>
        private int cp;
        private int psiPoints;
        private bool psiPowerUsed;
        private bool overwatchMode;
        private bool guardMode;
        private bool hasFreeTurn;
        private bool extractingSample;
        private bool extractedSample;
        private bool hookUsed;
        private int turnsLeftToExtract;
        /// <summary>
        /// Holds a tile id rather than a tile reference; -1 means no deploy tile. TileToDeploy
        /// resolves it through SHModel on every read.
        /// </summary>
        private int tileToDeployId = -1;
        private string deployZone = string.Empty;
        private SHUnit freeShotTargetUnit;
        private SHDoor freeShotTargetDoor;
        private AIUnitData aiData;
        private bool activeForTurn;
        private SHUnit objectOwner;
        /// <summary>
        /// Additive per-stat deltas applied by GetStatValue; null means no one-turn effect is
        /// active.
        /// </summary>
        private UnitStatsBase oneTurnModifiedStats;
        private bool armor;
        private int killCount;
        /// <summary>
        /// Four kill buckets indexed by GetKillTypeId (0 weak, 1 special, 2 armored, 3 broodlord)
        /// and weighted by GetKillTypeTotalXp.
        /// </summary>
        private int[] killCountByType = new int[]{0, 0, 0, 0};
        private GeneratedUnit generatedUnit;
        private bool frozen = false;
        private bool suppressed = false;
        /// <summary>
        /// Set to 2 by the Tendrilled setter and decremented in OnAPReset; the unit counts as
        /// tendrilled while this is above zero.
        /// </summary>
        private int tendrilledTurns = 0;
        private UnitVisibility visibility = UnitVisibility.Visible;
        private bool shieldOfSanguinius;
        /// <summary>
        /// Added to Toughness in GetStatValue only while shieldOfSanguinius is set;
        /// ClearMagicShield leaves this value in place because the flag alone gates it.
        /// </summary>
        private int magicShieldToughness;
        /// <summary>
        /// Stage of the auto-unjam sequence, written by SetAutoUnjam and ResetAutoUnjam and
        /// advanced by TryAutoUnjam.
        /// </summary>
        private int autoUnjam;

        /// <summary>
        /// The body reads nothing from info. Field initializers still run, so values such as
        /// pickable = true and tileToDeployId = -1 apply here. The [NonSerialized] caches further
        /// down are rebuilt lazily on first access.
        /// </summary>
        protected SHUnit(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// SHID is assigned before GetPlayerUnit because that lookup is keyed by SHID.
        /// InitInteractiveLogic runs last because it reads template stats and hands this finished
        /// instance to the LogicObject constructor.
        /// </summary>
        public SHUnit(UnitSHID shid, int id) : base(UnitsLoader.Instance.PlayerUnits[shid].ClassID.ToString())
        {
            this.SHID = shid;
            this.Id = id;
            playerUnit = GetPlayerUnit();
            ClassID = playerUnit.ClassID;

            InitInteractiveLogic();
        }

        public UnitSHID SHID { get; private set; }
        public UnitClassID ClassID { get; private set; }
        public int BlipId { get; set; }

        public int KillCount
        {
            get { return killCount; }
            set { killCount = value; }
        }

        public SHUnit ObjectOwner
        {
            get { return objectOwner; }
        }

        /// <summary>
        /// Any type id that is -1 or past the last bucket is counted as bucket 0. For example, an
        /// unrecognised class still adds one weak-enemy kill.
        /// </summary>
        public void AddKillCountByType(UnitClassID id, bool armor)
        {
            int type = GetKillTypeId(id, armor);
            if (type == -1 || type > killCountByType.Length - 1)
                type = 0;
            killCountByType[type]++;
        }

        /// <summary>
        /// The order of the checks decides overlaps. A Broodlord is always bucket 3, even when
        /// armored. Any other armored unit, a plain Genestealer included, lands in bucket 2 before
        /// its class is looked at.
        /// </summary>
        private int GetKillTypeId(UnitClassID id, bool armor)
        {
            if (id == UnitClassID.Broodlord)
                return 3; // critical ultra enemy
            if (armor)
                return 2; // ultra tougher enemy
            if (id == UnitClassID.GenestealerAcidMaw || id == UnitClassID.GenestealerFeederTendrils ||
                id == UnitClassID.GenestealerFleshHooks || id == UnitClassID.GenestealerScythingTalons)
                return 1; // special enemy
            if (id == UnitClassID.Genestealer)
                return 0; // weak enemy
            Debug.LW("Enemy type xp not implemented.");
            return -1;
        }

        /// <summary>
        /// Each bucket's count is multiplied by its XP constant. The running total is clamped to
        /// 500 after every bucket's contribution, so the returned value never exceeds 500.
        /// </summary>
        public int GetKillTypeTotalXp()
        {
            int xp = 0;
            for (int i = 0; i < killCountByType.Length; i++)
            {
                int count = killCountByType[i];
                if (i == 0)
                    xp += count*GameConstants.EnemyXpType0;
                if (i == 1)
                    xp += count*GameConstants.EnemyXpType1;
                if (i == 2)
                    xp += count*GameConstants.EnemyXpType2;
                if (i == 3)
                    xp += count*GameConstants.EnemyXpType3;
                if (xp > 500)
                    xp = 500;
            }
            return xp;
        }

        public bool TUTORIAL_NotSelectable { get; set; }
        public bool TUTORIAL_DisableMovement { get; set; }
        public bool TUTORIAL_DisableQuickAttack { get; set; }

        public Squad Squad { get; private set; }

        public InteractiveObject InteractiveLogic { get; private set; }

        public LogicObject LogicObject { get; private set; }

        public SHUnit Killer { get; set; }

        /// <summary>
        /// Returns null for the -1 sentinel. Setting null stores -1, and setting a tile stores only
        /// its Id.
        /// </summary>
        public SHTileModel TileToDeploy
        {
            get
            {
                if (tileToDeployId == -1)
                    return null;
                return SHModel.Instance.GetTile(tileToDeployId);
            }
            set
            {
                if (value == null)
                    tileToDeployId = -1;
                else
                    tileToDeployId = value.Id;
            }
        }

        public string DeployZone
        {
            get { return deployZone; }
            set { deployZone = value; }
        }

        private string uniqueId = string.Empty;
        public string UniqueId
        {
            get { return uniqueId; }
            set { uniqueId = value; }
        }

        public GeneratedUnit GeneratedUnit
        {
            get { return generatedUnit; }
            set { generatedUnit = value; }
        }

        public int BlipCapacity
        {
            get { return blipCapacity; }
            set { blipCapacity = value; }
        }

        public LurkPlace LurkPlace
        {
            get { return lurkPlace; }
            set { lurkPlace = value; }
        }

        public bool MustLurk
        {
            get { return mustLurk; }
            set { mustLurk = value; }
        }

        public bool ExitedMap
        {
            get { return exitedMap; }
        }

        /// <summary>
        /// A unit that left through Exit is also dead (Exit calls KillUnit), so this separates real
        /// losses from evacuations.
        /// </summary>
        public bool IsReallyDead()
        {
            return IsDead() && !ExitedMap;
        }

        /// <summary>
        /// The two bonuses stack. A Faction1 sergeant when the chapter is Space Wolves gets 2; a
        /// sergeant or librarian of any faction gets at least 1.
        /// </summary>
        public int GetCloseAttackBonus()
        {
            int bonus = 0;
            if (Faction == UnitFaction.Faction1 && SHModel.Instance.Chapter == UnitChapter.SpaceWolves)
                bonus++;
            if (ClassID == UnitClassID.Sergeant || ClassID == UnitClassID.Librarian)
                bonus++;
            return bonus;
        }

        /// <summary>
        /// Sets the back-reference first, then registers with the squad. The unit is not removed
        /// from any squad it was in before.
        /// </summary>
        public void PutToSquad(Squad squad)
        {
            Squad = squad;
            squad.AddUnit(this);
        }

        public SHTileModel SafeTile
        {
            get { return base.SafeTile as SHTileModel; }
        }

        /// <summary>
        /// Returns the first shield weapon in container order, or null if the unit carries none.
        /// </summary>
        public SHWeapon GetShield()
        {
            List<SHWeapon> items = GetItems<SHWeapon>();
            foreach (SHWeapon wp in items)
            {
                if (wp.Shield)
                    return wp;
            }
            return null;
        }

        public double AttackAngle
        {
            get { return attackAngle; }
            set { attackAngle = value; }
        }

        /// <summary>
        /// The facing as an angle in degrees (East 0, South 90, West 180, North 270).
        /// </summary>
        public float Angle
        {
            get { return (float)TileModel.GetDirectionAngle(Direction); }
        }

        private int lastTileId = -1;
        /// <summary>
        /// Stores the unit's current tileId, not the incoming argument, as lastTileId.
        /// MovementDirection8 only reports the last step if this runs while tileId still holds the
        /// previous tile. A first placement from -1 leaves lastTileId unchanged.
        /// </summary>
        public override void SetTileIdCallback(int tileId)
        {
            if (this.tileId != -1)
            {
                lastTileId = this.tileId;
            }
        }

        /// <summary>
        /// Returns None until the unit has a recorded previous tile and a current tile. Otherwise
        /// it gives the 8-way direction from the previous tile to the current one.
        /// </summary>
        public UnitDirections8 MovementDirection8
        {
            get
            {
                SHTileModel safeTile = SafeTile;
                if (lastTileId == -1 || safeTile == null)
                    return UnitDirections8.None;
                SHTileModel lastTile = SHModel.Instance.GetTile(lastTileId);
                return lastTile.GetDirection8(safeTile);
            }
        }

        public bool SelectedOnTurn
        {
            get { return selectedOnTurn; }
            set { selectedOnTurn = value; }
        }

        public bool ActiveForTurn
        {
            get { return activeForTurn; }
        }

        public AIUnitData AIData
        {
            get { return aiData; }
            set { aiData = value; }
        }

        public bool Unconscious
        {
            get { return unconscious; }
            set { unconscious = value; }
        }

        /// <summary>
        /// Inverse view of Unconscious; writing either property updates the same field.
        /// </summary>
        public bool Conscious
        {
            get { return !Unconscious; }
            set { Unconscious = !value; }
        }

        public bool Dormant
        {
            get { return dormant; }
            set { dormant = value; }
        }

        /// <summary>
        /// Frozen dead units never count as really dormant. A frozen living unit or any dormant
        /// unfrozen unit does. For example, dormant + frozen + dead gives false.
        /// </summary>
        public bool ReallyDormant
        {
            get { return dormant && (!frozen || !IsDead()); }
        }

        public bool Stuck
        {
            get { return stuck; }
            set { stuck = value; }
        }

        public bool AttackWake
        {
            get { return attackWake; }
        }

        public bool Frozen
        {
            get { return frozen; }
        }

        /// <summary>
        /// Setting true gives two turns. OnAPReset decrements before it tests Tendrilled, so the
        /// next reset takes 2 to 1 and still halves AP, and the reset after that takes 1 to 0 and
        /// restores full AP. Toughness is halved while the count is above zero.
        /// </summary>
        public bool Tendrilled
        {
            get { return tendrilledTurns > 0; }
            set { tendrilledTurns = value ? 2 : 0; }
        }

        public bool MagicShield
        {
            get { return shieldOfSanguinius; }
        }

        public bool Suppressed
        {
            get { return suppressed; }
            set { suppressed = value; }
        }

        public UnitVisibility Visibility
        {
            get { return visibility; }
            set { visibility = value; }
        }

        public int PlaceTurn
        {
            get { return placeTurn; }
            set { placeTurn = value; }
        }

        public bool Revived
        {
            get { return revived; }
        }

        public bool SkipTurn
        {
            get { return skipTurn; }
            set { skipTurn = value; }
        }

        /// <summary>
        /// Every assignment of true adds one life, so setting it true twice adds two. Setting false
        /// only clears the flag and leaves life unchanged.
        /// </summary>
        public bool Armor
        {
            get { return armor; }
            set
            {
                armor = value;
                if (value)
                    life += 1;
            }
        }

        public int CP
        {
            get { return cp; }
        }

        /// <summary>
        /// Applies only to placed, living Faction1 units whose hand-0 weapon exists and has range
        /// above 1. A HeavyMarine or a unit with any combi-flamer/bolter variant qualifies.
        /// </summary>
        public bool IsHeavy
        {
            get
            {
                if (Faction == UnitFaction.Faction1 && !IsFree() && !IsDead())
                {
                    SHWeapon wp = GetWeapon(0);
                    if (wp == null || wp.Range <= 1)
                        return false;
                    if (ClassID == UnitClassID.HeavyMarine || wp.Id == WeaponKitID.CombiFlamerBolter.ToString() ||
                        wp.Id == WeaponKitID.CombiFlamerBolterMod1.ToString() ||
                        wp.Id == WeaponKitID.CombiFlamerBolterMod2.ToString())
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// BaseAP plus Agility, both read through GetStatValue, so one-turn deltas and the tutorial
        /// agility overrides apply. Only Faction1 gets a difficulty bonus: Easy and Normal use
        /// constants, and Custom uses the world setting truncated to int. Other difficulties add
        /// nothing.
        /// </summary>
        public override int MaxAP
        {
            get
            {
                int diffBonus = 0;
                if (Faction == UnitFaction.Faction1)
                {
                    if (SHModel.Instance.CurrentGameDifficulty == GameDifficulty.Easy)
                        diffBonus = GameConstants.EasyAPBonus;
                    else if (SHModel.Instance.CurrentGameDifficulty == GameDifficulty.Normal)
                        diffBonus = GameConstants.NormalAPBonus;
                    else if (SHModel.Instance.CurrentGameDifficulty == GameDifficulty.Custom)
                        diffBonus = (int) WorldModel.Instance.GameDifficultyApBonus;
                }
                return GetStatValue(UnitStatsBase.BaseAP) + GetStatValue(UnitStatsBase.Agility) + diffBonus;
            }
        }

        public override int MaxHealth
        {
            get { return GetStatValue(UnitStatsBase.Wounds); }
        }

        public int Wounds
        {
            get { return life; }
        }

        /// <summary>
        /// Always 0 for this unit type.
        /// </summary>
        public override int Initiative
        {
            get { return 0; }
        }

        /// <summary>
        /// SkipTurn or unconsciousness zeroes AP whatever is stored. For Faction1 non-object units
        /// command points count as extra AP. For example, ap 2 and cp 1 give 3. A negative stored
        /// ap is clamped to 0 through PersonalAP.
        /// </summary>
        public override int AP
        {
            get
            {
                if (SkipTurn)
                    return 0;
                if (Unconscious)
                    return 0;
                if (Faction == UnitFaction.Faction1 && !ObjectUnit)
                {
                    return PersonalAP + Math.Max(0, CP);
                }
                return PersonalAP;
            }
        }

        /// <summary>
        /// A unit is idle only when it has no AP, no psi points, no free turn and no ready
        /// free-shot weapon.
        /// </summary>
        public bool HasNothingToDo()
        {
            return AP <= 0 && psiPoints <= 0 && !HasFreeTurn && !HasFreeShot();
        }

        public int PersonalAP
        {
            get { return Math.Max(0, ap); }
        }

        /// <summary>
        /// Non-positive amounts are ignored, and there is no cap against MaxAP.
        /// </summary>
        public void AddAP(int amount)
        {
            if (amount <= 0)
                return;
            ap += amount;
        }

        /// <summary>
        /// Spends personal AP first and then command points. Example: PersonalAP 1, CP 2, cost 3
        /// gives fromCP 2, so ap becomes 0 and cp 0. A cost of 4 needs 3 CP, so it logs an error
        /// and removes nothing. Dead, object or non-positive cases go straight to the base removal.
        /// </summary>
        protected void MarineRemoveAP(int val)
        {
            if (IsDead() || val <= 0 || ObjectUnit)
            {
                base.RemoveAP(val);
                return;
            }
            if (PersonalAP < val)
            {
                int fromCP = val - PersonalAP;
                if (CP < fromCP)
                {
                    Debug.LogError("Cannot remove more than CP left !");
                    return;
                }
                ap = 0;
                UseCP(fromCP);
            }
            else
            {
                ap -= val;
                if (ap < 0)
                    ap = 0;
            }
        }

        /// <summary>
        /// The comparison uses AP, which reads 0 while SkipTurn or Unconscious, not the stored ap,
        /// so with a free turn held the stored ap is zeroed. Either branch otherwise ends at ap
        /// minus the cost, floored at 0.
        /// </summary>
        protected void GSRemoveAP(int val)
        {
            if (IsDead() || val <= 0)
            {
                base.RemoveAP(val);
                return;
            }
            if (AP <= val && hasFreeTurn)
            {
                ap = 0;
            }
            else
            {
                ap -= val;
                if (ap < 0)
                    ap = 0;
            }
            // A genestealer-side unit stays active for the turn while it still holds a free turn,
            // even at 0 AP.
            if (!hasFreeTurn && ap == 0)
            {
                activeForTurn = false;   
            }
        }

        /// <summary>
        /// Float division, so a MaxAP of 0 yields Infinity or NaN instead of throwing.
        /// </summary>
        public float ApPercent
        {
            get { return ((float) AP)/MaxAP; }
        }

        /// <summary>
        /// Refills command points to the current GetMaxCP value, floored at 0.
        /// </summary>
        public void RegenerateCP()
        {
            int mcp = GetMaxCP();
            if (mcp > 0)
                cp = mcp;
            else
                cp = 0;
        }

        /// <summary>
        /// Non-positive amounts are ignored. The cap is recomputed with GetMaxCP, which scans every
        /// unit on the map.
        /// </summary>
        public void AddCP(int amount)
        {
            if (amount <= 0)
                return;
            cp += amount;
            if (cp > GetMaxCP())
                cp = GetMaxCP();
        }

        /// <summary>
        /// Overspending clamps cp to 0 instead of failing. The achievement message is sent on every
        /// call with a positive amount.
        /// </summary>
        public void UseCP(int amount)
        {
            if (amount <= 0)
                return;
            if (amount > cp)
                cp = 0;
            else
                cp -= amount;
            Game.Model.Achievements.AchievementsHelper.SendCPUsedMessage();
        }

        /// <summary>
        /// Takes the best single source, not a sum. A sergeant in range grants 2 at rank 3 and 1
        /// otherwise. A unit with AllyMoralityBoost in its own range grants the boost constant.
        /// Only living, placed, conscious Faction1 units with a GeneratedUnit count, and the unit
        /// itself may be its own source.
        /// </summary>
        public int GetMaxCP()
        {
            int cpLeft = 0;
            foreach (SHUnit unit in SHModel.Instance.Units)
            {
                if (unit.IsDead() || unit.IsFree() || unit.Unconscious ||
                    unit.Faction != UnitFaction.Faction1 || unit.GeneratedUnit == null)
                    continue;

                if (unit.ClassID == UnitClassID.Sergeant)
                {
                    // Example: a rank-3 sergeant within SergeantCPRange raises cpLeft to 2. A
                    // later boost unit replaces it only if the boost constant is greater than 2.
                    int candidateCp = unit.GeneratedUnit.Rank == 3 ? 2 : 1;
                    if (cpLeft < candidateCp &&
                        unit.SafeTile.GetBoxDistance(SafeTile) <= GameConstants.SergeantCPRange)
                        cpLeft = candidateCp;
                }
                else if (unit.AllyMoralityBoost && cpLeft < GameConstants.AllyMoralityBoostCPBonus &&
                         unit.SafeTile.GetBoxDistance(SafeTile) <= GameConstants.AllyMoralityBoostCPRange)
                    cpLeft = GameConstants.AllyMoralityBoostCPBonus;
            }
            return cpLeft;
        }

        /// <summary>
        /// True once the unit is placed, and stays true after death, when it may no longer be on a
        /// tile.
        /// </summary>
        public bool Deployed
        {
            get { return !IsFree() || IsDead(); }
        }

        /// <summary>
        /// Only Faction1 gets a hit-chance bonus by difficulty. Easy and Normal map to constants,
        /// Custom takes the world setting truncated to int, and anything else gives 0.
        /// </summary>
        public int CTHBonus
        {
            get
            {
                int diffBonus = 0;
                if (Faction == UnitFaction.Faction1)
                {
                    if (SHModel.Instance.CurrentGameDifficulty == GameDifficulty.Easy)
                        diffBonus = GameConstants.EasyCTHBonus;
                    if (SHModel.Instance.CurrentGameDifficulty == GameDifficulty.Normal)
                        diffBonus = GameConstants.NormalCTHBonus;
                    else if (SHModel.Instance.CurrentGameDifficulty == GameDifficulty.Custom)
                        diffBonus = (int) WorldModel.Instance.GameDifficultyCTHBonus;
                }
                return diffBonus;
            }
        }

        public int PsiPoints
        {
            get { return psiPoints; }
            set { psiPoints = value; }
        }

        public bool PsiPowerUsed
        {
            get { return psiPowerUsed; }
            set { psiPowerUsed = value; }
        }

        /// <summary>
        /// Apothecaries use rank times 5 and need a non-null GeneratedUnit. Everyone else gets
        /// Willpower times 5 plus the skill PsiBonus, plus a librarian bonus under Blood Angels or
        /// Flesh Tearers. For example, Willpower 4 with no bonuses gives 20.
        /// </summary>
        public int MaxPsiPoints
        {
            get
            {
                if (ClassID == UnitClassID.Apothecary)
                {
                    int rank = GeneratedUnit.Rank;
                    return rank*apothecaryPointsPerRank;
                }
                else
                {
                    int psi = GetStatValue(UnitStatsBase.Willpower) * 5 + PsiBonus;
                    if (SHModel.Instance.Chapter == UnitChapter.BloodAngels ||
                        SHModel.Instance.Chapter == UnitChapter.FleshTearers)
                    {
                        if (ClassID == UnitClassID.Librarian)
                            psi += GameConstants.BloodAngelLibrarianPSIBonus;
                    }
                    return psi;
                }
            }
        }

        /// <summary>
        /// Same stat and skill bonus as PerceptionRange, but with the line-of-sight base constant
        /// instead of the perception base.
        /// </summary>
        public int LineOfSightRange
        {
            get { return GetStatValue(UnitStatsBase.Perception) + PerceptionBonus + GameConstants.LineOfSightBaseRange; }
        }

        /// <summary>
        /// Object units take a fixed range by object id. An unrecognised object id logs an error
        /// and falls back to the default object range. Regular units use Perception plus
        /// PerceptionBonus plus a base range.
        /// </summary>
        public int PerceptionRange
        {
            get
            {
                if (ObjectUnit)
                {
                    if (GetObjectId() == UnitSHID.ServoSkullScanner.ToString())
                    {
                        return GameConstants.ServoSkullScannerPerceptionRange;
                    }
                    else if (GetObjectId() == UnitSHID.TarantulaSentryGun.ToString() ||
                             GetObjectId() == UnitSHID.TarantulaSentryGunHigh.ToString())
                    {
                        return GameConstants.TarantulaSentryGunPerceptionRange;
                    }
                    else if (GetObjectId() == UnitSHID.CAT.ToString())
                    {
                        return GameConstants.CATPerceptionRange;
                    }
                    Debug.LogError(GetObjectId() + " has no perception range!");
                    return GameConstants.DefaultObjectPerceptionRange;
                }
                else
                    return GetStatValue(UnitStatsBase.Perception) + PerceptionBonus + GameConstants.PerceptionBaseRange;
            }
        }

        /// <summary>
        /// Needs a non-null GeneratedUnit for Rank.
        /// </summary>
        public int CommandRange
        {
            get { return CommandRangeBonus + GeneratedUnit.Rank + GameConstants.CommandBaseRange; }
        }

        private SHWeapon selectedWeapon;
        public SHWeapon SelectedWeapon
        {
            get { return selectedWeapon; }
            set { selectedWeapon = value; }
        }

        /// <summary>
        /// -1 means no extended fire mode is selected; SelectedExtendedMode then returns null and
        /// SelectedWeaponApCost uses the plain ApCost.
        /// </summary>
        private int selectedExtendedMode = -1;
        public int SelectedExtendedModeIndex
        {
            get { return selectedExtendedMode; }
        }

        public WeaponKit.ExtendedModeClass SelectedExtendedMode
        {
            get
            {
                if (selectedExtendedMode == -1 || SelectedWeapon == null)
                    return null;
                return SelectedWeapon.GetExtendedMode(selectedExtendedMode);
            }
        }

        public void SetSelectedExtendedMode(int mode)
        {
            selectedExtendedMode = mode;
        }

        public void ClearSelectedExtendedMode()
        {
            selectedExtendedMode = -1;
        }

        /// <summary>
        /// Needs a weapon in hand 0, since its CombiBolter flag is read right away. With a
        /// combi-bolter the secondary weapon is tried before the main one. The first candidate with
        /// non-zero range that passes the optional shot check and has an available activate action
        /// wins. If none does, weapons[0] is selected even when unusable.
        /// </summary>
        private void ResetSelectedWeapon(SHTileModel tile, bool checkShotAllowed)
        {
            // ensure the proper order of weapons
            SHWeapon[] weapons;
            SHWeapon wp0 = GetWeapon(0);
            if (wp0.CombiBolter)
                weapons = new[] {GetSecondaryWeapon(0), wp0, GetWeapon(1)};
            else
                weapons = new[] {wp0, GetSecondaryWeapon(0), GetWeapon(1)};

            // Extended mode indices belong to the previous weapon, so they are cleared before a
            // new weapon is chosen.
            ClearSelectedExtendedMode();

            for (int i = 0; i < weapons.Length; i++)
            {
                SelectedWeapon = weapons[i];
                if (SelectedWeapon == null || SelectedWeapon.Range == 0) continue;
                bool inShotRange = !checkShotAllowed ||
                                   AttackHelper.ShotAllowed(this, tile, SelectedWeapon.RangeMin, SelectedWeapon.Range,
                                                            SelectedWeapon.AirDuctAttack, SelectedWeapon);
                if (SelectedWeapon != null && inShotRange &&
                    ActionManager.Instance.IsActionAvailable<ActivateItemActionView>(SelectedWeapon))
                    break;
                SelectedWeapon = null;
            }

            if (SelectedWeapon == null)
                SelectedWeapon = weapons[0];
        }

        /// <summary>
        /// Reselects when the current weapon can no longer be activated in its mode, or when it
        /// uses a fire template or is a Cyclone missile launcher. The last two cases always trigger
        /// a reselection, which may land on the same weapon again.
        /// </summary>
        public void ResetSelectedWeaponIfRequired()
        {
            if (SelectedWeapon != null)
            {
                if (!ActionManager.Instance.IsActionAvailable<ActivateItemActionView>(SelectedWeapon, selectedExtendedMode) ||
                    SelectedWeapon.GetTemplateId() != FireTemplateId.None ||
                    WeaponKitHelper.IsCycloneMissileLauncher(SelectedWeapon.Id))
                {
                    ResetSelectedWeapon(null, false);
                }
            }
        }

        /// <summary>
        /// Same rule as the overload above, except that reachability of the given tile through
        /// AttackHelper.ShotAllowed replaces the action-availability test, and the reselection
        /// checks shots against that tile.
        /// </summary>
        public void ResetSelectedWeaponIfRequired(SHTileModel tile)
        {
            if (SelectedWeapon != null)
            {
                if (!AttackHelper.ShotAllowed(this, tile, SelectedWeapon.RangeMin, SelectedWeapon.Range,
                                              SelectedWeapon.AirDuctAttack, SelectedWeapon) ||
                    SelectedWeapon.GetTemplateId() != FireTemplateId.None ||
                    WeaponKitHelper.IsCycloneMissileLauncher(SelectedWeapon.Id))
                {
                    ResetSelectedWeapon(tile, true);
                }
            }
        }

        public bool IsSelectedWeaponAvailable()
        {
            return ActionManager.Instance.IsActionAvailable<ActivateItemActionView>(SelectedWeapon, SelectedExtendedModeIndex);
        }

        /// <summary>
        /// Returns 0 with no weapon, the weapon's plain cost with no extended mode, or the extended
        /// mode's own cost.
        /// </summary>
        public int SelectedWeaponApCost()
        {
            if (SelectedWeapon == null)
                return 0;
            if (selectedExtendedMode == -1)
                return SelectedWeapon.ApCost;
            return SelectedWeapon.GetExtendedModeApCost(selectedExtendedMode);
        }

        /// <summary>
        /// A player revive marks the unit revived and sets SkipTurn, so AP reads 0 until SkipTurn
        /// is cleared. A non-player revive, as used by SetWake, only restores consciousness.
        /// </summary>
        public void Revive(bool byPlayer)
        {
            Unconscious = false;
            if (byPlayer)
            {
                revived = true;
                SkipTurn = true;
                if (Faction == UnitFaction.Faction1)
                {
                    Game.Model.Achievements.AchievementsHelper.SendMarineAwokenMessage(this);
                }
            }
        }

        public void Hibernate()
        {
            Unconscious = true;
        }

        /// <summary>
        /// Both dormant transitions return early when already in the target state, so attackWake is
        /// only cleared on a real change. Going dormant also knocks the unit unconscious.
        /// </summary>
        public void SetDormant()
        {
            if (dormant)
                return;
            dormant = true;
            attackWake = false;
            Hibernate();
        }

        /// <summary>
        /// Waking uses Revive(false), so it does not set SkipTurn or revived.
        /// </summary>
        public void SetWake()
        {
            if (!dormant)
                return;
            dormant = false;
            attackWake = false;
            Revive(false);
        }

        /// <summary>
        /// Only flags the wake; the unit stays dormant and unconscious until SetWake runs.
        /// </summary>
        public void SetAttackWake()
        {
            if (!dormant)
                return;
            attackWake = true;
        }

        /// <summary>
        /// Writes the fields directly with no guards and leaves attackWake untouched. SetUnfrozen
        /// clears all three flags, even a dormancy set separately through SetDormant.
        /// </summary>
        public void SetFrozen()
        {
            unconscious = true;
            frozen = true;
            dormant = true;
        }

        public void SetUnfrozen()
        {
            unconscious = false;
            frozen = false;
            dormant = false;
        }

        /// <summary>
        /// Read from the template stats on every access, unlike the cached BlockMovement and
        /// BlockLoS.
        /// </summary>
        public override bool ObjectUnit
        {
            get
            {
                var init = GetPlayerUnit();
                return init.Stats.GetBoolValue(UnitStatsBase.ObjectUnit);
            }
        }

        [NonSerialized]
        private bool blockMovementSet;
        [NonSerialized]
        private bool blockMovement;

        /// <summary>
        /// The template value is cached on first read. The cache fields are [NonSerialized], so a
        /// deserialized unit recomputes them.
        /// </summary>
        public bool BlockMovement
        {
            get
            {
                if (!blockMovementSet)
                {
                    var init = GetPlayerUnit();
                    blockMovement = init.Stats.GetBoolValue(UnitStatsBase.BlockMovement);
                    blockMovementSet = true;
                }
                return blockMovement;
            }
        }

        [NonSerialized]
        private bool blockLoSSet;
        [NonSerialized]
        private bool blockLoS;

        public bool BlockLoS
        {
            get
            {
                if (!blockLoSSet)
                {
                    var init = GetPlayerUnit();
                    blockLoS = init.Stats.GetBoolValue(UnitStatsBase.BlockLoS);
                    blockLoSSet = true;
                }
                return blockLoS;
            }
        }

        public bool Pickable
        {
            get { return pickable; }
            set { pickable = value; }
        }

        public string GetObjectId()
        {
            return (string) GetPlayerUnit().Stats.GetValue(UnitStatsBase.ObjectId);
        }

        public void DumpStats()
        {
            Debug.LogError("Stats DUMP is not implemented");
        }

        public string GetStatsText()
        {
            return "NOT IMPLEMENTED";
        }

        /// <summary>
        /// Order matters. Template and generated-unit modifiers come first, then the one-turn
        /// delta, then for Toughness the shield bonus before the tendril halving. For example,
        /// Toughness 4 with shield 2 while tendrilled gives (4 + 2) / 2 = 3. The tutorial agility
        /// overrides return early for Faction1 and drop any one-turn delta.
        /// </summary>
        public int GetStatValue(string statName)
        {
            int value = GetPlayerUnit().GetModifiedStatValue(statName, generatedUnit);
            if (oneTurnModifiedStats != null)
                value = ApplyOneTurnModifiedStats(statName, value);
            if (statName == UnitStatsBase.Toughness)
            {
                if (MagicShield)
                    value = value + magicShieldToughness;
                if (Tendrilled)
                    value = value/2;
            }
            else if (statName == UnitStatsBase.Agility && faction == UnitFaction.Faction1 && SHModel.Instance.LevelName == "Tutorial/Intro 1")
            {
                return 3;
            }
            else if (statName == UnitStatsBase.Agility && faction == UnitFaction.Faction1 && SHModel.Instance.LevelName == "Tutorial/Intro 2")
            {
                return 4;
            }

            return value;
        }

        public bool GetBoolStatValue(string statName)
        {
            return GetPlayerUnit().Stats.GetBoolValue(statName);
        }

        /// <summary>
        /// The test value is the stat times 10, so a stat of 4 tests against 40. The roll and its
        /// outcome come from SHModel.GetRollTestOld.
        /// </summary>
        public bool GetStatRollTest(string statName, out int roll, out int testValue)
        {
            testValue = GetStatValue(statName)*10;
#pragma warning disable CS0618 // Type or member is obsolete
            return SHModel.GetRollTestOld(testValue, out roll);
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary>
        /// Willpower times 5 minus the penalty: Willpower 6 with penalty 5 tests against 25.
        /// </summary>
        public bool FailedWillpowerTest(int penalty, out int roll, out int testValue)
        {
            testValue = GetStatValue(UnitStatsBase.Willpower)*5 - penalty;
#pragma warning disable CS0618 // Type or member is obsolete
            return SHModel.GetRollTestOld(testValue, out roll);
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary>
        /// Same formula as the willpower test, applied to Toughness as read through GetStatValue,
        /// so a magic shield or tendrils change the test value.
        /// </summary>
        public bool FailedToughnessTest(int penalty, out int roll, out int testValue)
        {
            testValue = GetStatValue(UnitStatsBase.Toughness)*5 - penalty;
#pragma warning disable CS0618 // Type or member is obsolete
            return SHModel.GetRollTestOld(testValue, out roll);
#pragma warning restore CS0618 // Type or member is obsolete
        }

        public bool OverwatchMode
        {
            get { return overwatchMode; }
            set { overwatchMode = value; }
        }

        public bool GuardMode
        {
            get { return guardMode; }
        }

        /// <summary>
        /// Does nothing while either mode is active, so switching between overwatch and guard needs
        /// ResetOverwatch first. Exactly one of the two modes is set, and the switch event carries
        /// both.
        /// </summary>
        public void SetOverwatch(bool guard)
        {
            if (overwatchMode || guardMode)
                return;
            overwatchMode = !guard;
            guardMode = guard;
            Combat.ActionResolver.ResultEvents.Add(new OverwatchModeSwitchedEvent(this, overwatchMode, guardMode,
                                                                           false, false, false));
        }

        /// <summary>
        /// The event is built before the flags are cleared, so it reports which mode was switched
        /// off.
        /// </summary>
        public void ResetOverwatch(bool playAsync)
        {
            if (!overwatchMode && !guardMode)
                return;
            Combat.ActionResolver.ResultEvents.Add(new OverwatchModeSwitchedEvent(this, false, false, overwatchMode, guardMode,
                                                                           playAsync));
            overwatchMode = false;
            guardMode = false;
        }

        /// <summary>
        /// A weapon that fired on overwatch keeps Overheated through this call but loses its
        /// OverwatchShooting flag, so the next call clears its overheat.
        /// </summary>
        public void ResetOverheat()
        {
            List<SHWeapon> weapons = GetOverheatWeapons();
            foreach (SHWeapon wp in weapons)
            {
                if (!wp.OverwatchShooting)
                    wp.Overheated = false;
                wp.OverwatchShooting = false;
            }
        }

        public void Turn(TurnType turnType)
        {
            switch (turnType)
            {
                case TurnType.Left:
                    TurnLeft();
                    break;
                case TurnType.Right:
                    TurnRight();
                    break;
                case TurnType.Turn180:
                    Turn180();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs only outside Faction1's turn and only for non-blip units of other factions. The
        /// shooters are every model unit plus Tarantula sentry object units. Each enemy that is
        /// alive, placed, in overwatch, not in guard and holding a weapon able to hit this unit
        /// fires, so several shots can resolve. Returns true if any fired.
        /// </summary>
        public bool CheckOverwatchAttacksOnMe(bool sendEvents, out List<AttackEvent> overwatchEvents)
        {
            overwatchEvents = new List<AttackEvent>();
            if (Combat.TurnController.GetCurrentPlayer().Faction == UnitFaction.Faction1)
                return false;
            if (Faction == UnitFaction.Faction1)
                return false;
            if (ClassID == UnitClassID.Blip)
                return false;

            bool foundOverwatch = false;
            List<GameUnit> plUnits = new List<GameUnit>(SHModel.Instance.Units);
            plUnits.AddRange(
                SHModel.Instance.ObjectUnits.FindAll(
                    unit =>
                    ((SHUnit) unit).SHID == UnitSHID.TarantulaSentryGun || ((SHUnit) unit).SHID == UnitSHID.TarantulaSentryGunHigh));
            foreach (SHUnit pl in plUnits)
            {
                if (!pl.IsEnemy(this))
                    continue;
                if (pl.IsDead())
                    continue;
                if (pl.IsFree())
                    continue;
                if (!pl.OverwatchMode)
                    continue;
                if (pl.GuardMode)
                    continue; // frozen overwatch
                SHWeapon wp = pl.GetOverwatchWeapon();
                if (wp == null)
                    continue;
                if (!wp.CanDoOverwatchAttack(this))
                    continue;
                // With sendEvents the attack's events go to the result events; without, they are
                // collected in overwatchEvents.
                List<AttackEvent> events = Game.Model.Actions.ActivateItemAction.ProcessOverwatchAttack(pl, this, sendEvents);
                if (!sendEvents)
                {
                    overwatchEvents.AddRange(events);
                }
                foundOverwatch = true;
            }
            return foundOverwatch;
        }

        /// <summary>
        /// On a non-Faction1 turn a Faction2 unit reports true as soon as one living, placed
        /// Faction1 unit or sentry gun has the tile inside its facing sector and line of sight to
        /// it. The LoS cache is shared across the loop by reference.
        /// </summary>
        public bool CheckTerminatorLoSOnMe(SHTileModel tile)
        {
            if (Combat.TurnController.GetCurrentPlayer().Faction == UnitFaction.Faction1)
                return false;
            if (faction != UnitFaction.Faction2)
                return false;

            bool foundOverwatch = false;
            Dictionary<int, bool> LoSCash = null;
            List<GameUnit> plUnits = new List<GameUnit>(SHModel.Instance.Units);
            plUnits.AddRange(
                SHModel.Instance.ObjectUnits.FindAll(
                    unit =>
                    ((SHUnit) unit).SHID == UnitSHID.TarantulaSentryGun || ((SHUnit) unit).SHID == UnitSHID.TarantulaSentryGunHigh));
            foreach (SHUnit pl in plUnits)
            {
                if (pl.faction != UnitFaction.Faction1)
                    continue;
                if (pl.IsDead())
                    continue;
                if (pl.IsFree())
                    continue;
                SHTileModel MyTile = pl.SafeTile;
                if (!MyTile.IsTileInSector(tile, pl.Direction))
                    continue;
                if (!ActionHelper.SHLoSCheck(MyTile, tile, null, ref LoSCash))
                    continue;
                foundOverwatch = true;
                break;
            }
            return foundOverwatch;
        }

        public void ActivateForTurn()
        {
            activeForTurn = true;
        }

        /// <summary>
        /// Ends the unit's turn outright: zeroes AP and drops any free turn, unlike
        /// ResetActiveForTurn, which only clears the flag.
        /// </summary>
        public void DeactivateForTurn()
        {
            activeForTurn = false;
            SetAP(0);
            ResetFreeTurn();
        }

        public void ResetActiveForTurn()
        {
            activeForTurn = false;
        }

        /// <summary>
        /// Acts as a toggle: choosing the current unit or door target again clears the target. A
        /// tile with no valid target logs an error and keeps the old target.
        /// </summary>
        public void SetFreeShotTarget(SHTileModel tile)
        {
            SHUnit unit;
            SHDoor door;
            GetFreeShotTarget(tile, this, out unit, out door);
            if (unit == null && door == null)
            {
                Debug.LogError("Cannot set any shot target from tile: " + tile.Dump());
                return;
            }
            SHUnit currentUnit;
            SHDoor currentDoor;
            GetCurrentFreeShotTarget(out currentUnit, out currentDoor);
            if (currentUnit != null && currentUnit == unit)
            {
                ResetFreeShotTarget();
                return;
            }
            if (currentDoor != null && currentDoor == door)
            {
                ResetFreeShotTarget();
                return;
            }
            freeShotTargetUnit = unit;
            freeShotTargetDoor = door;
        }

        /// <summary>
        /// An occupied tile yields its Faction2 unit if the unit is not a blip or is dormant, and
        /// yields nothing else. A door is considered only on an empty tile, and only if it can be
        /// attacked with forUnit's range weapon.
        /// </summary>
        public static void GetFreeShotTarget(SHTileModel tile, SHUnit forUnit, out SHUnit unit, out SHDoor door)
        {
            unit = null;
            door = null;
            if (!tile.IsEmpty() && tile.Unit.Faction == UnitFaction.Faction2)
            {
                if (tile.Unit.ClassID != UnitClassID.Blip || tile.Unit.Dormant)
                {
                    unit = tile.Unit;
                    return;
                }
            }
            if (tile.IsEmpty())
            {
                SHDoor levelObject = tile.GetLevelObject<SHDoor>();
                if (levelObject != null && levelObject.CanBeAttacked(forUnit, forUnit.GetRangeWeapon()))
                {
                    door = levelObject;
                }
            }
        }

        /// <summary>
        /// A unit target takes priority over a door. A dead unit, or a door that is crashed or
        /// opened, reads as null without clearing the stored fields.
        /// </summary>
        public void GetCurrentFreeShotTarget(out SHUnit currentUnit, out SHDoor currentDoor)
        {
            if (freeShotTargetUnit != null && !freeShotTargetUnit.IsDead())
                currentUnit = freeShotTargetUnit;
            else
                currentUnit = null;
            if (currentUnit == null && freeShotTargetDoor != null && !freeShotTargetDoor.Crashed &&
                !freeShotTargetDoor.Opened)
                currentDoor = freeShotTargetDoor;
            else
                currentDoor = null;
        }

        private void ResetFreeShotTarget()
        {
            freeShotTargetUnit = null;
            freeShotTargetDoor = null;
        }

        /// <summary>
        /// 0 - not allow, 1 - set autounjam after movement, 2 - do autounjam
        /// </summary>
        public void SetAutoUnjam()
        {
            autoUnjam = 1;
        }

        public void ResetAutoUnjam()
        {
            autoUnjam = 0;
        }

        /// <summary>
        /// Acts only on Faction2's turn. At stage 1 it moves to stage 2 and returns false. At any
        /// other stage it resets to 0.
        /// </summary>
        public bool TryAutoUnjam(bool duringMovement)
        {
            bool jammed = false;
            if (SHTurnController.Instance.GetCurrentPlayer().Faction != UnitFaction.Faction2)
                return false;
            if (autoUnjam == 1)
            {
                autoUnjam++;
                return false;
            }
            ResetAutoUnjam();
            return jammed;
        }

        /// <summary>
        /// UpdateSkillBonuses must come before the psi refill because MaxPsiPoints reads PsiBonus
        /// from the rebuilt skill stats. A null unit still resets skill stats to their defaults but
        /// leaves psiPoints unchanged.
        /// </summary>
        public void InitGeneratedUnit(GeneratedUnit unit)
        {
            GeneratedUnit = unit;
            UpdateSkillBonuses();
            if (unit != null)
                psiPoints = MaxPsiPoints;
        }

        public override void OnTurnStarted()
        {
        }

        [NonSerialized]
        private PlayerUnit playerUnit;
        /// <summary>
        /// Lazily resolved from UnitsLoader by SHID. The field is [NonSerialized], so deserialized
        /// units fetch it again on first use.
        /// </summary>
        public PlayerUnit GetPlayerUnit()
        {
            if (playerUnit == null)
            {
                playerUnit = UnitsLoader.Instance.PlayerUnits[SHID];
            }
            return playerUnit;
        }

        /// <summary>
        /// Returns the SustainedFireObject of the first weapon with sustained fire active, or null.
        /// </summary>
        public object GetSustainedFireObject()
        {
            List<SHUnitItem> items = GetItems<SHUnitItem>();
            foreach (SHUnitItem item in items)
            {
                SHWeapon weapon = item as SHWeapon;
                if (weapon != null)
                {
                    if (weapon.SustainedFire)
                        return weapon.SustainedFireObject;
                }
            }
            return null;
        }

        public SHTileModel GetFacingTile()
        {
            return SafeTile.GetTileInDirection(Direction);
        }

        public ArrayList Get3FacingTiles()
        {
            return SafeTile.Get3FacingTiles(Direction);
        }

        public bool HasItem(SHUnitItem item)
        {
            return Container.GetObject(item.Id) != null;
        }

        /// <summary>
        /// Only Faction2 units can be out of play. An unplaced unit with no lurk place is out. A
        /// genestealer or broodlord whose BlipId blip is still alive is out too, since the blip
        /// stands for it on the map.
        /// </summary>
        public bool IsOutOfPlay()
        {
            if (Faction != UnitFaction.Faction2)
                return false;
            if (IsFree() && LurkPlace == null)
                return true;
            if (GenestealerHelper.IsGenestealer(ClassID) || ClassID == UnitClassID.Broodlord)
            {
                SHUnit blip = SHModel.Instance.GetUnit(BlipId);
                if (blip != null && (!blip.IsDead() || (blip.IsDead() && IsFree() && LurkPlace == null)))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The stat message is sent only when something was actually healed. Its bundle keys
        /// "healer", "haled" and "hp" are what message consumers read.
        /// </summary>
        public override int Heal(int hp, GameUnit healer)
        {
            int healed = base.Heal(hp, healer);
            if (healed > 0)
            {
                Hashtable bundle = new Hashtable();
                bundle["healer"] = healer;
                bundle["haled"] = this;
                bundle["hp"] = healed;
                MessageBroker.Instance.SendMessage(SystemQueues.StatMessages, this, StatMessages.UnitHealed, bundle);
            }
            return healed;
        }

        /// <summary>
        /// Scans the sector of the given range around the given tile in the unit's facing, which
        /// need not be the unit's own tile. The origin tile is skipped and one LoS cache is shared
        /// for the call. The ArrayList holds SHTileModel entries.
        /// </summary>
        public static ArrayList GetLoSTiles(SHUnit unit, SHTileModel tile, int range, SHUnit ignoreUnit)
        {
            ArrayList tiles = new ArrayList();
            List<SHTileModel> sectorTiles = tile.GetTilesInSector(range, unit.Direction);
            Dictionary<int, bool> LoSCash = new Dictionary<int, bool>();
            foreach (SHTileModel tileToCheck in sectorTiles)
            {
                if (tileToCheck.Id == tile.Id)
                    continue;
                if (!ActionHelper.SHLoSCheck(tile, tileToCheck, ignoreUnit, ref LoSCash))
                    continue;
                tiles.Add(tileToCheck);
            }
            return tiles;
        }

        /// <summary>
        /// Considers only placed living enemies inside the facing sector, and stops at the first
        /// one in line of sight.
        /// </summary>
        public bool HasEnemyInLoS()
        {
            ArrayList units = SHModel.Instance.GetAlivePlayingGameUnits(GetEnemyFaction());
            Dictionary<int, bool> LoSCash = new Dictionary<int, bool>();
            foreach (SHUnit unit in units)
            {
                if (unit.IsFree())
                    continue;
                var target = unit.SafeTile;
                if (!SafeTile.IsTileInSector(target, Direction))
                    continue;
                bool check = ActionHelper.SHLoSCheck(SafeTile, target, null, ref LoSCash);
                if (check)
                    return true;
            }
            return false;
        }

        public ArrayList GetLoSTiles()
        {
            return GetLoSTiles(null);
        }

        public ArrayList GetLoSTiles(SHUnit ignoreUnit)
        {
            // Passes int.MaxValue as the range, so only the sector shape and line of sight limit
            // the result.
            return GetLoSTiles(this, SafeTile, int.MaxValue, ignoreUnit);
        }

        public SHWeapon GetWeapon(int handId)
        {
            return GetItemInHand(handId) as SHWeapon;
        }

        /// <summary>
        /// Finds the hand weapon's linked secondary by id among carried weapons. Returns null if
        /// the hand is empty, has no linked id, or the linked weapon is not carried.
        /// </summary>
        public SHWeapon GetSecondaryWeapon(int handId)
        {
            SHWeapon wp = GetWeapon(handId);
            if (wp == null)
                return null;
            if (string.IsNullOrEmpty(wp.SecondaryWeaponId))
                return null;
            List<SHWeapon> wps = GetItems<SHWeapon>();
            foreach (SHWeapon w in wps)
            {
                if (w.Id == wp.SecondaryWeaponId)
                    return w;
            }
            return null;
        }

        /// <summary>
        /// Carried weapons that are not marked as secondary, in container order.
        /// </summary>
        public List<SHWeapon> GetMainWeapons()
        {
            return GetItems<SHWeapon>().FindAll(weapon => !weapon.SecondaryWeapon);
        }

        public List<SHWeapon> GetPsiWeapons()
        {
            return GetItems<SHWeapon>().FindAll(weapon => weapon.Id == WeaponKitID.ForceAxe.ToString() ||
                                                          weapon.Id == WeaponKitID.ForceAxeMod1.ToString() ||
                                                          weapon.Id == WeaponKitID.ForceAxeMod2.ToString() ||
                                                          weapon.Id == WeaponKitID.ForceSword.ToString() ||
                                                          weapon.Id == WeaponKitID.ForceSwordMod1.ToString() ||
                                                          weapon.Id == WeaponKitID.ForceSwordMod2.ToString());
        }

        public SHWeapon GetOverwatchWeapon()
        {
            List<SHWeapon> wps = GetItems<SHWeapon>();
            foreach (SHWeapon wp in wps)
            {
                if (wp.Overwatch)
                    return wp;
            }
            return null;
        }

        public SHWeapon GetAutoFireWeapon()
        {
            List<SHWeapon> wps = GetItems<SHWeapon>();
            foreach (SHWeapon wp in wps)
            {
                if (wp.MoveCombine)
                    return wp;
            }
            return null;
        }

        /// <summary>
        /// Melee weapons are split by the Hook flag: this returns the first non-hook range-1
        /// weapon, and GetCloseHookWeapon the first hook one.
        /// </summary>
        public SHWeapon GetCloseWeapon()
        {
            List<SHWeapon> wps = GetItems<SHWeapon>();
            foreach (SHWeapon wp in wps)
            {
                if (wp.Range == 1 && !wp.Hook)
                    return wp;
            }
            return null;
        }

        public SHWeapon GetCloseHookWeapon()
        {
            List<SHWeapon> wps = GetItems<SHWeapon>();
            foreach (SHWeapon wp in wps)
            {
                if (wp.Range == 1 && wp.Hook)
                    return wp;
            }
            return null;
        }

    public SHWeapon GetCloseFeederTendrilWeapon()
    
    {
            List<SHWeapon> wps = GetItems<SHWeapon>();
            foreach (SHWeapon wp in wps)
            {
                if (wp.Range == 1 && wp.Id == WeaponKitID.FeederTendrils.ToString())
                    return wp;
            }
            return null;
        }

        /// <summary>
        /// Keeps only the first weapon of each Id, so duplicate melee kits appear once.
        /// </summary>
        public List<SHWeapon> GetCloseWeapons()
        {
            List<SHWeapon> weapons = new List<SHWeapon>();
            foreach (SHUnitItem item in Container.Objects)
            {
                SHWeapon wp = item as SHWeapon;
                if (wp == null || wp.Range != 1)
                    continue;
                if (weapons.Find(weapon => weapon.Id == wp.Id) != null)
                    continue;
                weapons.Add(wp);
            }
            return weapons;
        }

        public SHWeapon GetRangeWeapon()
        {
            List<SHWeapon> wps = GetItems<SHWeapon>();
            foreach (SHWeapon wp in wps)
            {
                if (wp.Range > 1)
                    return wp;
            }
            return null;
        }

        public SHWeapon GetHeavyWeapon()
        {
            List<SHWeapon> wps = GetItems<SHWeapon>();
            foreach (SHWeapon wp in wps)
            {
                if (wp.Heavy)
                    return wp;
            }
            return null;
        }

        public List<SHWeapon> GetOverheatWeapons()
        {
            List<SHWeapon> weapons = new List<SHWeapon>();
            foreach (SHUnitItem item in Container.Objects)
            {
                SHWeapon wp = item as SHWeapon;
                if (wp != null)
                {
                    if (wp.Overheat > 0)
                        weapons.Add(wp);
                }
            }
            return weapons;
        }

        /// <summary>
        /// Returns the first container item assignable to T, or null.
        /// </summary>
        public T GetItem<T>() where T : SHUnitItem
        {
            foreach (SHUnitItem item in Container.Objects)
            {
                T asClass = item as T;
                if (asClass != null)
                    return asClass;
            }
            return null;
        }

        public SHUnitItem GetItem(string id)
        {
            return Container.GetObject(id) as SHUnitItem;
        }

        public List<T> GetItems<T>() where T : SHUnitItem
        {
            List<T> arr = new List<T>();
            foreach (SHUnitItem item in Container.Objects)
            {
                T asClass = item as T;
                if (asClass != null)
                {
                    arr.Add(asClass);
                    continue;
                }
            }
            return arr;
        }

        /// <summary>
        /// The hand's kit id comes from the GeneratedUnit loadout when there is one, otherwise from
        /// the template. Null is returned when the hand is empty or that kit is not in the
        /// container.
        /// </summary>
        public SHUnitItem GetItemInHand(int handId)
        {
            string wpId = string.Empty;
            if (generatedUnit == null)
            {
                PlayerUnit init = GetPlayerUnit();
                wpId = init.GetWeaponKitId(handId);
            }
            else
            {
                wpId = generatedUnit.GetWeaponKitId(handId);
            }
            if (string.IsNullOrEmpty(wpId))
                return null;
            return GetItem(wpId);
        }

        /// <summary>
        /// Turns a pickable object unit on the tile into a fresh kit item built from its object id.
        /// The object is removed from the tile and the item added to this unit's container.
        /// </summary>
        public void PickObject(SHTileModel fromTile)
        {
            if (fromTile.ObjectUnit == null)
                return;
            if (!fromTile.ObjectUnit.Pickable)
                return;
            var unit = fromTile.ObjectUnit;
            string kitId = unit.GetObjectId();
            SHUnitItem item = WeaponKitsLoader.Instance.GetWeaponKit(kitId).CreateItem();
            fromTile.RemoveObjectUnit(unit);
            Container.Add(item);
            Game.Model.Achievements.AchievementsHelper.SendPickObjectMessage(this, item);
        }

        /// <summary>
        /// The reverse of PickObject: takes a free pooled object unit matching the kit, records
        /// this unit as owner and places it facing objectDirection. If no free object exists it
        /// logs an error, returns null and the kit stays in the container.
        /// </summary>
        public SHUnit DropObject(SHKit objectItem, SHTileModel toTile, UnitDirections objectDirection)
        {
            string objectKitId = objectItem.GetObjectId();
            SHUnit unit = SHModel.Instance.GetFreeObjectUnit(objectKitId);
            if (unit == null)
            {
                Debug.LogError("Free object unit is not found: " + objectKitId);
                return null;
            }
            unit.objectOwner = this;
            toTile.PoseObjectUnit(unit);
            unit.Direction = objectDirection;
            Container.Remove(objectItem);
            return unit;
        }

        public bool HasCat()
        {
            List<SHKit> items = GetItems<SHKit>();
            foreach (SHKit kit in items)
            {
                if (kit.Id == WeaponKitID.CAT.ToString())
                    return true;
            }
            return false;
        }

        public bool HasObject()
        {
            return GetMissionItem() != null;
        }

        public List<SHKit> GetActivatableKits()
        {
            List<SHKit> kits = new List<SHKit>();
            List<SHKit> items = GetItems<SHKit>();
            foreach (SHKit kit in items)
            {
                if (kit.CanActivate())
                    kits.Add(kit);
            }
            return kits;
        }

        public SHKit GetKit(string kitId)
        {
            List<SHKit> items = GetItems<SHKit>();
            foreach (SHKit kit in items)
            {
                if (kit.Id == kitId)
                    return kit;
            }
            return null;
        }

        public string GetObjectIcon()
        {
            SHKit kit = GetMissionItem();
            if (kit == null)
                return string.Empty;
            return kit.Icon;
        }

        public SHKit GetMissionItem()
        {
            List<SHKit> items = GetItems<SHKit>();
            foreach (SHKit kit in items)
            {
                if (kit.IsMissionItem())
                    return kit;
            }
            return null;
        }

        /// <summary>
        /// Called from ProcessDeath for units that did not exit, so a carried mission item falls to
        /// the death tile in a random direction when the kit allows dropping.
        /// </summary>
        private void CheckDropObject()
        {
            SHKit kit = GetMissionItem();
            if (kit != null && kit.CanDrop())
            {
                DropObject(kit, SafeTile, GameUnit.RandomDirection);
            }
        }

        public SHWeapon GetWeaponKit(string weaponId)
        {
            List<SHWeapon> items = GetItems<SHWeapon>();
            foreach (SHWeapon wp in items)
            {
                if (wp.Id == weaponId)
                    return wp;
            }
            return null;
        }

        /// <summary>
        /// Tiles with an attackable object unit are always blocked. Faction1 may also enter a tile
        /// whose occupant is hidden; IsEmpty is checked first, so the occupant is only read when
        /// present.
        /// </summary>
        public bool CanWalkToTile(SHTileModel tile)
        {
            if (TUTORIAL_DisableMovement)
                return false;
            if (tile.AttackableObjectUnit != null)
                return false;
            return tile.IsEmpty() || (Faction == UnitFaction.Faction1 && tile.Unit.visibility == UnitVisibility.Hidden);
        }

        /// <summary>
        /// Only Faction1 units carrying a move-and-fire weapon qualify.
        /// </summary>
        public bool CanDoFreeShot()
        {
            return faction == UnitFaction.Faction1 && HasMoveCombineWeapon();
        }

        /// <summary>
        /// A free-shot weapon that is overheated is skipped, so HasFreeShot also turns false while
        /// it cools.
        /// </summary>
        public SHWeapon GetFreeShotWeapon()
        {
            List<SHWeapon> wps = GetItems<SHWeapon>();
            foreach (SHWeapon wp in wps)
            {
                if (wp.FreeShot && !wp.Overheated)
                    return wp;
            }
            return null;
        }

        /// <summary>
        /// Only loaded move-and-fire weapons get a free shot. ResetFreeShot clears it on every
        /// move-and-fire weapon, loaded or not.
        /// </summary>
        public void SetFreeShot()
        {
            List<SHWeapon> wps = GetItems<SHWeapon>();
            foreach (SHWeapon wp in wps)
            {
                if (wp.MoveCombine && wp.IsLoaded())
                    wp.SetFreeShot();
            }
        }

        public void ResetFreeShot()
        {
            List<SHWeapon> wps = GetItems<SHWeapon>();
            foreach (SHWeapon wp in wps)
            {
                if (wp.MoveCombine)
                    wp.ResetFreeShot();
            }
        }

        public bool HasFreeShot()
        {
            SHWeapon wp = GetFreeShotWeapon();
            return wp != null;
        }

        private bool HasMoveCombineWeapon()
        {
            List<SHWeapon> wps = GetItems<SHWeapon>();
            foreach (SHWeapon wp in wps)
            {
                if (wp.MoveCombine)
                    return true;
            }
            return false;
        }

        public void SetMagicShield(int toughness)
        {
            shieldOfSanguinius = true;
            magicShieldToughness = toughness;
        }

        public void ClearMagicShield()
        {
            shieldOfSanguinius = false;
        }

        /// <summary>
        /// The baseline is read with the old modifier still in place, so the AP delta measures
        /// the new effect against the one it replaces and AP already granted is not given again.
        /// </summary>
        public void SetOneTurnStatsEffect(UnitStatsBase modifiedStats)
        {
            int maxap = MaxAP; // max ap before update
            // The stats are cloned, so later per-turn edits such as
            // ClearOneTurnModifiedStatsAPRelated do not touch the caller's object.
            oneTurnModifiedStats = modifiedStats.Clone();
            int maxap2 = MaxAP; // max ap after update
            if (maxap2 != maxap)
            {
                int diffMaxAp = maxap2 - maxap;
                // Example: MaxAP rising from 6 to 8 with 3 AP left gives 5. Falling from 6 to 4
                // with 1 AP left gives max(0, -1) = 0.
                int newap = Math.Max(0, AP + diffMaxAp);
                SetAP(newap);
            }
        }

        private int ApplyOneTurnModifiedStats(string statName, int value)
        {
            int changeValue = oneTurnModifiedStats.GetIntValue(statName);
            return value + changeValue;
        }

        /// <summary>
        /// Run at AP reset so that Agility and BaseAP deltas stop raising MaxAP for the new turn.
        /// The other one-turn deltas stay until ClearOneTurnModifiedStats drops the whole set.
        /// </summary>
        private void ClearOneTurnModifiedStatsAPRelated()
        {
            if (oneTurnModifiedStats != null)
            {
                oneTurnModifiedStats.SetValue(UnitStatsBase.Agility, 0);
                oneTurnModifiedStats.SetValue(UnitStatsBase.BaseAP, 0);
            }
        }

        public void ClearOneTurnModifiedStats()
        {
            oneTurnModifiedStats = null;
        }

        public bool HasFreeTurn
        {
            get { return hasFreeTurn; }
        }

        public void ResetFreeTurn()
        {
            hasFreeTurn = false;
        }

        /// <summary>
        /// Only non-blip Faction2 units can hold a free turn; SetFreeTurn forces the flag off for
        /// everyone else.
        /// </summary>
        public bool CanDoFreeTurn()
        {
            return faction == UnitFaction.Faction2 && !(ClassID == UnitClassID.Blip);
        }

        public void SetFreeTurn()
        {
            if (!CanDoFreeTurn())
            {
                hasFreeTurn = false;
                return;
            }
            hasFreeTurn = true;
        }

        /// <summary>
        /// Faction1 pays 2 AP for a 180 and 1 for a 90-degree turn. Other non-blip units pay 1 for
        /// a 180 and lose any free turn. A 90-degree turn uses the free turn if held, and is free
        /// before moving, otherwise costing 1. Blips pay nothing.
        /// </summary>
        public void RemoveAPForTurn(TurnType turnType, bool beforeMove)
        {
            if (Faction == UnitFaction.Faction1)
            {
                if (turnType == TurnType.Turn180)
                {
                    RemoveAP(2);
                }
                else
                {
                    RemoveAP(1);
                }
            }
            else if (ClassID != UnitClassID.Blip)
            {
                if (turnType == TurnType.Turn180)
                {
                    RemoveAP(1);
                    hasFreeTurn = false;
                }
                else if (hasFreeTurn)
                {
                    UseFreeTurn();
                }
                else if (!beforeMove)
                {
                    RemoveAP(1);
                    hasFreeTurn = false;
                }
            }
        }

        /// <summary>
        /// Marines may dip into command points through MarineRemoveAP. Everyone else goes through
        /// GSRemoveAP, which also handles free turns and deactivation.
        /// </summary>
        public override void RemoveAP(int val)
        {
            if (Faction == UnitFaction.Faction1)
            {
                MarineRemoveAP(val);
            }
            else
            {
                GSRemoveAP(val);
            }
        }

        /// <summary>
        /// The AP charge for the free turn is queued on the turn controller instead of taken here.
        /// </summary>
        private void UseFreeTurn()
        {
            hasFreeTurn = false;
            Combat.TurnController.UnitRemoveAPQueued(this);
        }

        public bool HasMoveOrShootAP
        {
            get { return AP > 0; }
        }

        /// <summary>
        /// Builds optional behaviour objects by reflection from names in the template stats,
        /// prefixed with the NetworkedCombatSystem namespace. The LogicObject constructor receives
        /// this unit. Type.GetType without an assembly name only searches the calling assembly and
        /// the core library. Any failure is logged and leaves the property null instead of
        /// throwing.
        /// </summary>
        private void InitInteractiveLogic()
        {
            var init = GetPlayerUnit();
            string il = (string) init.Stats.GetValue(UnitStatsBase.Interact);
            if (il != string.Empty)
            {
                try
                {
                    string typeName = "GarroTix.NetworkedCombatSystem." + il;
                    Type type = Type.GetType(typeName);
                    InteractiveLogic = Activator.CreateInstance(type) as InteractiveObject;
                    if (InteractiveLogic == null)
                        throw new Exception("Cannot cast to InteractiveObject or object is null !");
                }
                catch (Exception exc)
                {
                    Debug.LogError("Exception creating interactive logic for Unit: " + SHID + " " + exc.Message + " " + exc.StackTrace);
                }
            }
            string ll = (string) init.Stats.GetValue(UnitStatsBase.LogicObject);
            if (ll != string.Empty)
            {
                try
                {
                    string typeName = "GarroTix.NetworkedCombatSystem." + ll;
                    Type type = Type.GetType(typeName);
                    LogicObject = Activator.CreateInstance(type, new object[] {this}) as LogicObject;
                    if (LogicObject == null)
                        throw new Exception("Cannot cast to LogicObject or object is null !");
                }
                catch (Exception exc)
                {
                    Debug.LogError("Exception creating LogicObject for Unit: " + SHID + " " + exc.Message + " " + exc.StackTrace);
                }
            }
        }

        public bool ExtractedSample
        {
            get { return extractedSample; }
            set { extractedSample = value; }
        }

        public bool ExtractingSample
        {
            get { return extractingSample; }
            set { extractingSample = value; }
        }

        public int TurnsLeftToExtract
        {
            get { return turnsLeftToExtract; }
            set { turnsLeftToExtract = value; }
        }

        /// <summary>
        /// Only non-object Faction1 units can extract, and sergeants and librarians are excluded.
        /// </summary>
        public bool CanExtractSample()
        {
            if (Faction != UnitFaction.Faction1)
                return false;
            if (ObjectUnit)
                return false;
            if (ClassID == UnitClassID.Sergeant || ClassID == UnitClassID.Librarian)
                return false;
            return true;
        }

        public void StartExtraction()
        {
            if (extractingSample)
                return;
            extractingSample = true;
            // The counter starts at 1, so DecreaseExtractionCounter needs two calls: the first
            // takes it to 0 and the second completes the extraction and raises the success event.
            turnsLeftToExtract = 1;
            Combat.ActionResolver.ResultEvents.Add(new ExtractionSwitchEvent(this, true));
            SHModel.Instance.GameLogMessage(string.Format(Localizer.GetText("GAME_TEXT_SHUNIT_EXTRACTING_STARTSAMPLE"),LocalizedName));
        }

        public void StopExtraction()
        {
            if (!extractingSample)
                return;
            extractingSample = false;
            Combat.ActionResolver.ResultEvents.Add(new ExtractionSwitchEvent(this, false));
            SHModel.Instance.GameLogMessage(string.Format(Localizer.GetText("GAME_TEXT_SHUNIT_EXTRACTING_STOPSAMPLE"), LocalizedName));
        }

        public void DecreaseExtractionCounter()
        {
            if (turnsLeftToExtract > 0)
            {
                --turnsLeftToExtract;
            }
            else
            {
                extractedSample = true;
                extractingSample = false;
                Combat.ActionResolver.ResultEvents.Add(new ExtractionSuccessEvent(this));
                SHModel.Instance.GameLogMessage(string.Format(Localizer.GetText("GAME_TEXT_SHUNIT_EXTRACTING_DECREASESAMPLE"),LocalizedName));
            }
        }

        public bool CanHook()
        {
            return !hookUsed;
        }

        public void ResetHook()
        {
            hookUsed = false;
        }

        public void SetHookDone()
        {
            hookUsed = true;
        }

        /// <summary>
        /// exitedMap is set before KillUnit and ProcessDeath, so IsReallyDead stays false and no
        /// mission item is dropped. Object units are instead removed from their tile, with their
        /// last tile id kept in oldTileId.
        /// </summary>
        public void Exit()
        {
            exitedMap = true;
            KillUnit();
            if (!ObjectUnit)
            {
                ProcessDeath(false);
                SHModel.Instance.GameLogMessage(string.Format(Localizer.GetText("GAME_TEXT_SHUNIT_EXTRACTING_EXITMISSION"), LocalizedName));
                if (Faction == UnitFaction.Faction1)
                {
                    Game.Model.Achievements.AchievementsHelper.SendMarineExitMessage(this);
                }
            }
            else
            {
                oldTileId = SafeTileId;
                SafeTile.RemoveObjectUnit(this);
            }
        }

        /// <summary>
        /// In network co-op the turn ends when the last living marine of the squad dies. The
        /// follow-up drop and reveal checks run only when the base reports the death was processed.
        /// In single player a marine death during Faction2's turn resets the AI plan's distance
        /// cache.
        /// </summary>
        public override bool ProcessDeath(bool finishTurn)
        {
            bool proc = base.ProcessDeath(finishTurn);
            if (SHModel.Instance.CurrentGameType == GameType.NetworkCOOP && Faction == UnitFaction.Faction1 && !ObjectUnit)
            {
                Squad squad = Squad;
                if (squad.GetAliveUnits().Count == 0)
                {
                    Combat.TurnController.EndTurn();
                }
            }
            if (proc)
            {
                if (!ExitedMap)
                    CheckDropObject();
                SHModel.Instance.CheckInvoluntaryRevealing();
                SHModel.Instance.CheckInvoluntaryHiddenGSRevealing();
            }
            if (SHModel.Instance.CurrentGameType == GameType.Single && Faction == UnitFaction.Faction1 &&
                SHTurnController.Instance.GetCurrentPlayer().Faction == UnitFaction.Faction2)
            {
                if (SHPlan.Instance != null)
                    SHPlan.Instance.ResetDistanceCache();
            }
            return proc;
        }

        /// <summary>
        /// Returns true when the unit stands on a flamed tile and is not invulnerable. It then
        /// burns the unit, and died and the event report the outcome.
        /// </summary>
        public bool CheckMovingToFlamingTile(out bool died, out AttackEvent diedInFlameEvent)
        {
            diedInFlameEvent = null;
            died = false;

            SHTileModel tile = SafeTile;
            if (!tile.Flamed)
                return false;
            if (AttackHelper.IsInvulnerable(this))
                return false;
            died = AttackHelper.BurnUnit(this, out diedInFlameEvent);
            return true;
        }

        /// <summary>
        /// Empty for placed units; unplaced units get the must-lurk or lurking text.
        /// </summary>
        public string GetPlacementText()
        {
            if (!IsFree())
                return string.Empty;
            if (MustLurk)
                return Localizer.GetText("GAME_TEXT_SHUNIT_PLACEMENT_MUSTLURK");
            else
                return Localizer.GetText("GAME_TEXT_SHUNIT_PLACEMENT_LURKING");
        }

        /// <summary>
        /// AP-related one-turn deltas are cleared before MaxAP is read, so they do not carry over.
        /// The tendril counter is decremented before it is tested. Tendrils and suppression each
        /// halve MaxAP with integer division and do not stack: MaxAP 7 gives 3 either way.
        /// Overwatch upkeep is then subtracted and can push ap below zero, which PersonalAP floors
        /// at 0. The cheat overrides everything.
        /// </summary>
        public override void OnAPReset(bool nextTurn)
        {
            ClearOneTurnModifiedStatsAPRelated();

            base.OnAPReset(nextTurn);
            int maxAP = MaxAP;
            ap = maxAP;
            if (tendrilledTurns > 0)
                tendrilledTurns--;
            if (Tendrilled)
                ap = maxAP/2;
            if (Suppressed)
            {
                ap = maxAP/2;
                Suppressed = false;
            }
            if (OverwatchMode)
                ap -= GameConstants.OverwatchAPCost;
            if (faction == UnitFaction.Faction1 && SHModel.Instance.Cheats.DevilCommander)
            {
                ap = 666;
            }
        }

        /// <summary>
        /// Any value other than the two factions maps to the random-faction text.
        /// </summary>
        public static string GetFactionName(UnitFaction faction)
        {
            switch (faction)
            {
                case UnitFaction.Faction1:
                    return Localizer.GetText("GAME_TEXT_SHUNIT_FACTION_TERMINATORS");
                case UnitFaction.Faction2:
                    return Localizer.GetText("GAME_TEXT_SHUNIT_FACTION_GENESTEALERS");
                default:
                    return Localizer.GetText("GAME_TEXT_SHUNIT_FACTION_RANDOM");
            }
        }

        public string LocalizedName
        {
            get { return Name; }
        }

        public UnitManager View
        {
            get { return UnitManager.GetInstance(this); }
        }

        /// <summary>
        /// Assigned only by UpdateSkillBonuses; every skill getter below dereferences it.
        /// </summary>
        SkillDataStatsBase skillStats;
        public bool QuickTurn { get { return skillStats.GetBoolValue(SkillDataStatsBase.QuickTurn); } }
        public bool SwiftMove { get { return skillStats.GetBoolValue(SkillDataStatsBase.SwiftMove); } }
        public bool NoAimPenaltyWhenMoving { get { return skillStats.GetBoolValue(SkillDataStatsBase.NoAimPenaltyWhenMoving); } }
        public bool PermanentSustainedFire { get { return skillStats.GetBoolValue(SkillDataStatsBase.PermanentSustainedFire); } }
        public bool AllyMoralityBoost { get { return skillStats.GetBoolValue(SkillDataStatsBase.AllyMoralityBoost); } }
        /// <summary>
        /// &amp;&amp; binds tighter than ||, so Salamanders Faction1 units are always fire-proof
        /// and anyone else needs the skill.
        /// </summary>
        public bool FireProof { get { return SHModel.Instance.Chapter == UnitChapter.Salamanders && Faction == UnitFaction.Faction1 || skillStats.GetBoolValue(SkillDataStatsBase.FireProof); } }
        public bool AcidProof { get { return skillStats.GetBoolValue(SkillDataStatsBase.AcidProof); } }
        public bool PerceiveEnemyTypes { get { return skillStats.GetBoolValue(SkillDataStatsBase.PerceiveEnemyTypes); } }
        public bool BreachDoors { get { return skillStats.GetBoolValue(SkillDataStatsBase.BreachDoors); } }
        public int RangedHitChanceBonus { get { return skillStats.GetIntValue(SkillDataStatsBase.RangedHitChanceBonus); } }
        public int SustainedFireHitChanceBonus { get { return skillStats.GetIntValue(SkillDataStatsBase.SustainedFireHitChanceBonus); } }
        public int OverwatchHitChanceBonus { get { return skillStats.GetIntValue(SkillDataStatsBase.OverwatchHitChanceBonus); } }
        public int AssaultCannonHitChanceBonus { get { return skillStats.GetIntValue(SkillDataStatsBase.AssaultCannonHitChanceBonus); } }
        public int PlasmaCannonHitChanceBonus { get { return skillStats.GetIntValue(SkillDataStatsBase.PlasmaCannonHitChanceBonus); } }
        public int BolterHitChanceBonus { get { return skillStats.GetIntValue(SkillDataStatsBase.BolterHitChanceBonus); } }
        public int PlasmaVolatileChanceBonus { get { return skillStats.GetIntValue(SkillDataStatsBase.PlasmaVolatileChanceBonus); } }
        public int MeleeHitChanceBonus { get { return skillStats.GetIntValue(SkillDataStatsBase.MeleeHitChanceBonus); } }
        public int SwordHitChanceBonus { get { return skillStats.GetIntValue(SkillDataStatsBase.SwordHitChanceBonus); } }
        public int AxeHitChanceBonus { get { return skillStats.GetIntValue(SkillDataStatsBase.AxeHitChanceBonus); } }
        public int HammerHitChanceBonus { get { return skillStats.GetIntValue(SkillDataStatsBase.HammerHitChanceBonus); } }
        public int ClawsHitChanceBonus { get { return skillStats.GetIntValue(SkillDataStatsBase.ClawsHitChanceBonus); } }
        public int CommandRangeBonus { get { return skillStats.GetIntValue(SkillDataStatsBase.CommandRangeBonus); } }
        public int PsiBonus { get { return skillStats.GetIntValue(SkillDataStatsBase.PsiBonus); } }
        public int PerceptionBonus
        {
            get { return skillStats.GetIntValue(SkillDataStatsBase.PerceptionBonus); }
            set { skillStats.SetValue(SkillDataStatsBase.PerceptionBonus, value); }
        }
        public int HeavyFlamerAmmoBonus { get { return skillStats.GetIntValue(SkillDataStatsBase.HeavyFlamerAmmoBonus); } }
        public int BroodlordDamageMultiplier { get { return skillStats.GetIntValue(SkillDataStatsBase.BroodlordDamageMultiplier); } }
        public int HeatDecreaseMultiplier { get { return skillStats.GetIntValue(SkillDataStatsBase.HeatDecreaseMultiplier); } }
        /// <summary>
        /// Multipliers are stored as percentages: 125 becomes 1.25.
        /// </summary>
        public float BroodlordDamagePercent { get { return BroodlordDamageMultiplier / 100.0f; } }
        public float HeatDecreasePercent { get { return HeatDecreaseMultiplier / 100.0f; } }

        /// <summary>
        /// Rebuilt from scratch on each call, so repeated calls do not accumulate. Any combat buffs
        /// added later by UpdateGains or values written through the PerceptionBonus setter are
        /// wiped, so gains must be applied after this runs. Imperial Fists and Crimson Fists start
        /// heat decrease at 125 instead of 100.
        /// </summary>
        public void UpdateSkillBonuses()
        {
            skillStats = SkillDataStatsBase.FromXml(new XmlDocument());
            skillStats.SetValue(SkillDataStatsBase.BroodlordDamageMultiplier, 100);
            int heatDecreaseMultiplier = SHModel.Instance.Chapter == UnitChapter.ImperialFists || SHModel.Instance.Chapter == UnitChapter.CrimsonFists ? 125 : 100;
            skillStats.SetValue(SkillDataStatsBase.HeatDecreaseMultiplier, heatDecreaseMultiplier);

            if (GeneratedUnit == null)
                return;

            // Integer stats are summed across all selected skills on top of the defaults: 125 from
            // the chapter plus a skill's 25 gives 150. Boolean stats are ORed.
            foreach (string skillId in generatedUnit.SelectedSkillsNotEmpty)
            {
                SkillData skill = SkillDataLoader.Instance.GetSkill(skillId);
                StatsHolder stats = skill.Stats;

                ReadSkillBoolValue(stats, SkillDataStatsBase.QuickTurn);
                ReadSkillBoolValue(stats, SkillDataStatsBase.SwiftMove);
                ReadSkillBoolValue(stats, SkillDataStatsBase.NoAimPenaltyWhenMoving);
                ReadSkillBoolValue(stats, SkillDataStatsBase.PermanentSustainedFire);
                ReadSkillBoolValue(stats, SkillDataStatsBase.AllyMoralityBoost);
                ReadSkillBoolValue(stats, SkillDataStatsBase.FireProof);
                ReadSkillBoolValue(stats, SkillDataStatsBase.AcidProof);
                ReadSkillBoolValue(stats, SkillDataStatsBase.PerceiveEnemyTypes);
                ReadSkillBoolValue(stats, SkillDataStatsBase.BreachDoors);
                ReadSkillIntValue(stats, SkillDataStatsBase.RangedHitChanceBonus);
                ReadSkillIntValue(stats, SkillDataStatsBase.SustainedFireHitChanceBonus);
                ReadSkillIntValue(stats, SkillDataStatsBase.OverwatchHitChanceBonus);
                ReadSkillIntValue(stats, SkillDataStatsBase.AssaultCannonHitChanceBonus);
                ReadSkillIntValue(stats, SkillDataStatsBase.BolterHitChanceBonus);
                ReadSkillIntValue(stats, SkillDataStatsBase.PlasmaVolatileChanceBonus);
                ReadSkillIntValue(stats, SkillDataStatsBase.MeleeHitChanceBonus);
                ReadSkillIntValue(stats, SkillDataStatsBase.SwordHitChanceBonus);
                ReadSkillIntValue(stats, SkillDataStatsBase.AxeHitChanceBonus);
                ReadSkillIntValue(stats, SkillDataStatsBase.HammerHitChanceBonus);
                ReadSkillIntValue(stats, SkillDataStatsBase.ClawsHitChanceBonus);
                ReadSkillIntValue(stats, SkillDataStatsBase.BroodlordDamageMultiplier);
                ReadSkillIntValue(stats, SkillDataStatsBase.HeatDecreaseMultiplier);
                ReadSkillIntValue(stats, SkillDataStatsBase.CommandRangeBonus);
                ReadSkillIntValue(stats, SkillDataStatsBase.PsiBonus);
                ReadSkillIntValue(stats, SkillDataStatsBase.PerceptionBonus);
                ReadSkillIntValue(stats, SkillDataStatsBase.HeavyFlamerAmmoBonus);
            }
        }

        /// <summary>
        /// Only ever turns a flag on, so one skill granting it is enough and no skill can revoke
        /// it.
        /// </summary>
        private void ReadSkillBoolValue(StatsHolder stats, string stat)
        {
            if (stats.GetBoolValue(stat))
                skillStats.SetValue(stat, true);
        }

        private void ReadSkillIntValue(StatsHolder stats, string stat)
        {
            int curValue = skillStats.GetIntValue(stat);
            int newValue = stats.GetIntValue(stat);
            skillStats.SetValue(stat, curValue + newValue);
        }

        /// <summary>
        /// Every gain passed in is marked used, even when it is then skipped as an unknown or
        /// unmatched buff. Combat buffs add to the hit-chance bonuses. Weapon buffs overwrite the
        /// matching gain field, so a later buff of the same kind wins. The weapon is flagged as a
        /// relic and its values recomputed with InitValues.
        /// </summary>
        public void UpdateGains(List<Gain> gains)
        {
            if (gains == null || faction != UnitFaction.Faction1 || ObjectUnit)
                return; // has no effect

            foreach (Gain gain in gains)
            {
                gain.Used = true; // never highlight again
                if (gain.GainType == GainType.CombatBuff)
                {
                    CombatBuff gainCombatBuff = gain.AsCombatBuff();
                    if (gainCombatBuff == null) continue;
                    if (gainCombatBuff.BuffType == CombatBuffType.MeleeAttackBonus)
                        skillStats.AddValueInt(SkillDataStatsBase.MeleeHitChanceBonus, gainCombatBuff.Bonus);
                    else if (gainCombatBuff.BuffType == CombatBuffType.RangedAttackBonus)
                        skillStats.AddValueInt(SkillDataStatsBase.RangedHitChanceBonus, gainCombatBuff.Bonus);
                }
                else if (gain.GainType == GainType.WeaponBuff)
                {
                    WeaponBuff gainWeaponBuff = gain.AsWeaponBuff();
                    if (gainWeaponBuff == null) continue;
                    SHWeapon targetWeapon = GetWeaponKit(gainWeaponBuff.WeaponId);
                    if (targetWeapon == null) continue;

                    targetWeapon.RelicWeapon = true;
                    switch (gainWeaponBuff.BuffType)
                    {
                        case WeaponBuffType.Attacks: targetWeapon.GainAttacks = gainWeaponBuff.Bonus; break;
                        case WeaponBuffType.AttackBonus: targetWeapon.GainAttackBonus = gainWeaponBuff.Bonus; break;
                        case WeaponBuffType.Ammo: targetWeapon.GainAmmo = gainWeaponBuff.Bonus; break;
                        case WeaponBuffType.Range: targetWeapon.GainRange = gainWeaponBuff.Bonus; break;
                        case WeaponBuffType.Damage: targetWeapon.GainDamage = gainWeaponBuff.Bonus; break;
                        case WeaponBuffType.Overheat: targetWeapon.GainOverheat = gainWeaponBuff.Bonus; break;
                    }

                    targetWeapon.InitValues();
                }
            }
        }
    }
}
