/*
 * Reads one object state from an XML node: its id attribute, an optional TurnType, an animation
 * name, an optional audio clip loaded from Unity Resources under Audio/, and tile offsets from
 * Tiles/Tile children. Everything is read once in the constructor and exposed read-only, though
 * TileOffsets returns the live list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
    public class ObjectStateDefinition
    {
        private string stateName;
        private TurnType turn;
        private string animationName;
        private AudioClip audio;
        private List<int> tileOffsets;
        
        public ObjectStateDefinition(XmlNode stateNode)
        {
			stateName = XmlHelper.GetAttribute<string>(stateNode, "id");
			turn = XmlHelper.ReadTextNode<TurnType>(stateNode, "TurnType", TurnType.None);
			animationName = XmlHelper.ReadTextNode<string>(stateNode, "Animation", string.Empty);
			string audioFile = XmlHelper.ReadTextNode<string>(stateNode, "Audio", string.Empty);
			// Empty Audio text skips loading, and a name that does not resolve to an AudioClip is
			// logged while audio stays null.
			if (audioFile != string.Empty)
			{
				audio = UnityEngine.Resources.Load("Audio/" + audioFile) as AudioClip;
				if (audio == null)
				{
					Debug.LogError("Audio file not found: " + audioFile);
				}
			}
			XmlNodeList tilesDefinition = stateNode.SelectNodes("Tiles/Tile");
			tileOffsets = new List<int>();
			LoadTileDefinitions(tilesDefinition, tileOffsets);
		}
        
        /// <summary>
        /// Splits each Tile text on commas and appends its first two numbers as a pair, so "2, -1"
        /// adds 2 then -1 and any extra values are ignored. A line that fails to parse is logged
        /// and clears the whole list, earlier pairs included, and later lines are still read.
        /// </summary>
        public static void LoadTileDefinitions(XmlNodeList tilesDefinition, List<int> tileOffsets)
        {	
			foreach (XmlNode tileDef in tilesDefinition)
			{
				string lineVal = tileDef.InnerText.Trim();
				try
				{
					string[] values = lineVal.Split(',');
                    tileOffsets.Add(Convert.ToInt32(values[0].Trim()));
                    tileOffsets.Add(Convert.ToInt32(values[1].Trim()));
				}
				catch (Exception ex)
				{
					Debug.LogError("Incorrect meta tile definition " + lineVal + "; ==> " + ex.Message + " " + ex.StackTrace);
					tileOffsets.Clear();
				}
			}
        }
    
        public string StateName
        {
            get
            {
                return stateName;
            }
        }
        
        public TurnType Turn
        {
            get
            {
                return turn;
            }
        }
        
        public string AnimationName
        {
            get
            {
                return animationName;
            }
        }
        
        public AudioClip Audio
        {
            get
            {
                return audio;
            }
        }
        
        public List<int> TileOffsets
        {
            get
            {
                return tileOffsets;
            }
        }
	}
}
