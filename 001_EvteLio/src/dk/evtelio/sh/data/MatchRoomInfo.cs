/*
 * Holds the state of a four-slot match room (a player id, squad value, ready flag and invitation
 * per slot) together with the attached GameData, as a SmartFox SerializableSFSType. Slot 0 is the
 * owner, and the -1 defaults mark empty slots and missing invitations. Each array property copies
 * its backing ArrayList into a new typed array, so callers get snapshots. IsMatchRoomReady
 * combines per-slot checks with ArePlayersReady to decide whether a match can start for a given
 * squad count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Protocol.Serialization;

namespace dk.evtelio.sh.data
{
    [System.Serializable]
    public class MatchRoomInfo : SerializableSFSType
    {	
        #region member
        public static readonly int PlayerCount = 4;
		
        private GameData gameData = null;
        /// <summary>
        /// -1 marks a free slot, and the readiness checks treat only ids above 0 as occupied.
        /// </summary>
        private ArrayList playerID = new ArrayList(new int[]{-1, -1, -1, -1});
        /// <summary>
        /// Squads default to 0, which IsMatchRoomReady counts as AI.
        /// </summary>
        private ArrayList playerSquad = new ArrayList(new int[PlayerCount]);
        private ArrayList playerReady = new ArrayList(new bool[PlayerCount]);
        private ArrayList playerInvitations = new ArrayList(new int[]{-1, -1, -1, -1});
        #endregion
		
        #region accessors

        /// <summary>
        /// ToArray allocates a new array on every read, so each indexed access in IsMatchRoomReady
        /// copies the whole list. Writing to the returned array does not change the room.
        /// </summary>
        public int[] PlayerID 
        {
            get {return playerID.ToArray(typeof(int)) as int[];}
        }

        public int[] PlayerSquad 
        {
            get {return playerSquad.ToArray(typeof(int)) as int[];}
        }

        public bool[] PlayerReady 
        {
            get {return playerReady.ToArray(typeof(bool)) as bool[];}
        }

        public int[] PlayerInvitations 
        {
            get {return playerInvitations.ToArray(typeof(int)) as int[];}
        }

        public GameData GameData
        {
            get { return gameData;}
        }
        #endregion
		
        /// <summary>
        /// Reports only whether GameData is set, not its contents, and leaves out invitations.
        /// </summary>
        public override string ToString() 
        {
            return string.Format("[MatchRoomInfo: PlayerID0={0}, PlayerID1={1}, PlayerID2={2}, PlayerID3={3}, PlayerSquad0={4}, PlayerSquad1={5}, PlayerSquad2={6}, PlayerSquad3={7}, PlayerReady0={8}, PlayerReady1={9}, PlayerReady2={10}, PlayerReady3={11}, gameData={12}]]",
                                PlayerID[0], PlayerID[1], PlayerID[2], PlayerID[3],
                                PlayerSquad[0], PlayerSquad[1], PlayerSquad[2], PlayerSquad[3],
                                PlayerReady[0], PlayerReady[1], PlayerReady[2], PlayerReady[3],
                                this.GameData != null);
        }

        /// <summary>
        /// Holds slot 0's id, which stays -1 while that slot is unset.
        /// </summary>
        public int OwnerID
        {
            get { return (int)playerID[0];}
        }

        /// <summary>
        /// Fails at once if any occupied non-owner slot is not ready. Otherwise, for counted slots
        /// (the owner or a ready slot), squad 0 adds to the AI count, squad 1 flags a human
        /// opponent, and squad 2 or more is kept as a distinct id. Example: with squadCount 1,
        /// owner squad 3 and slot 1 empty, ArePlayersReady is false, there is no human, and 1 id
        /// plus 0 AI is below the required 2, so the result is false.
        /// </summary>
        public bool IsMatchRoomReady(int squadCount) 
        {
            int aiCount = 0;
            bool hasHumanOpponent = false;
            HashSet<int> squadIds = new HashSet<int>();
			
            // squadCount + 1 covers the owner plus squadCount other slots, capped at the four
            // stored slots.
            for( int i = 0; i < playerID.Count && i < squadCount + 1; i++)
            {
                if(PlayerID[i] > 0 && !PlayerReady[i] && i > 0)
                {
                    return false;
                }

                if(PlayerID[i] > 0 )
                {
                    if( PlayerReady[i] || i == 0  )
                    {
                        if( PlayerSquad[i] == 0 )
                        {
                            aiCount++;
                        }
                        else if( PlayerSquad[i] == 1 )
                        {
                            hasHumanOpponent = true ;
                        }
                        else if( PlayerSquad[i] >= 2 )
                        {
                            squadIds.Add( PlayerSquad[i] );
                        }
                    }
                }
            }
            // This depends only on ready flags, not ids, and it takes precedence over the counts
            // below.
            if (ArePlayersReady(squadCount))
            {
                return true;
            }
            else if(hasHumanOpponent)
            {
                return false;	
            }
            else if(squadIds.Count + aiCount >= squadCount + ( squadCount == 1? 1: 0)  ) 
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Skips slot 0 so the owner never needs a ready flag. It returns true for squadCount 0
        /// because the loop does not run.
        /// </summary>
        private bool ArePlayersReady( int squadCount )
        {
            //start at 1, everything that is not 0 or equal to ownerID is a player
            for( int i = 1; i < playerReady.Count && i < squadCount + 1; i++)
            {
                if( (bool)playerReady[i] == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the ready flag of the first slot holding userID, or false if no slot matches.
        /// </summary>
        public bool IsPlayerIDReady(int userID)
        {
            for(int i = 0; i < playerID.Count; i++)
            {
                if((int)playerID[i] == userID )
                {
                    return (bool)playerReady[i];
                }
            }
            return false;
        }
        /// <summary>
        /// An invitation exists when the slot's value is 0 or more. An index outside 0..3 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public bool HasInvitation(int index)
        {
            return PlayerInvitations[index] >= 0;	
        }
    }
}
