/*
 * Extends item data for a skill with a view class, an action-type string and modified stats. The
 * numeric values are read from the inherited Stats using SkillDataStatsBase keys. AttackType
 * parses the action type into a PsychicAttackType the first time it is read and reuses that result
 * afterwards.
 */
using System;
using GarroTix.NetworkedCombatSystem.GameActions;

public class SkillData : ItemBaseData {
    private string viewClass = string.Empty;
    private string actionType = string.Empty;    

    private UnitStatsBase modifiedStats;

    private PsychicAttackType? _attackType = null;

    public SkillData() {
    }

    public string ViewClass {
        get { return viewClass; }
        set { viewClass = value; }
    }

    public string ActionType {
        // The getter is private, so outside code can set the action type but can read it only
        // through AttackType.
        private get { return actionType; }
        set { actionType = value; }
    }

    public UnitStatsBase ModifiedStats
    {
        get
        {
            return modifiedStats;
        }
        set
        {
            modifiedStats = value;
        }
    }

    public PsychicAttackType AttackType { 
        get {
            // The result is cached on the first read, so setting ActionType afterwards does not
            // change AttackType. An empty or null string gives None. Any other text must exactly
            // match an enum member name, because Enum.Parse is case-sensitive here and throws
            // ArgumentException otherwise.
            if( _attackType == null) {
                 _attackType = PsychicAttackType.None;
                if( !string.IsNullOrEmpty( actionType )) {
                    _attackType = (PsychicAttackType)Enum.Parse(typeof(PsychicAttackType), actionType);
                }
            }
            return (PsychicAttackType)_attackType;
        }
    }
    public int APCost {
        get { return Stats.GetIntValue( SkillDataStatsBase.APCost ); }
    }
    public int PSICost {
        get { return Stats.GetIntValue( SkillDataStatsBase.PSICost ); }
    }
    public int Range {
        get { return Stats.GetIntValue( SkillDataStatsBase.Range ); }
    }
    public int MinRange {
        get { return Stats.GetIntValue( SkillDataStatsBase.MinRange ); }
    }
    public int Damage {
        get { return Stats.GetIntValue( SkillDataStatsBase.Damage ); }
    }
    public int Protection {
        get { return Stats.GetIntValue( SkillDataStatsBase.Protection ); }
    }

    public override string ToString(){
        return "Skill Data: " + LocalizedName + " : " + Id;
    }
}
