/*
 * Describes one group of level modules read from XML: its id, whether it is exclusive, how many
 * more times it may be used, and which members act as work, safe or final end caps. The builder
 * asks it for modules not yet excluded and draws one at random with the builder's own random
 * source. DecreaseCount counts uses down to zero.
 */
using System.Collections.Generic;
using System.Xml;
using GarroTix.Core;

public class ModulesGroup
{
	private string id ;
	private bool exclusive ;
	
	private PieceType pieceType ;
	
	private PieceDefinition workEndCap ;
	private PieceDefinition safeEndCap ;
	private PieceDefinition finalEndCap ;
	
	private List<PieceDefinition> modules = new List<PieceDefinition>() ;
	
	private int count = 1 ;
	
	public ModulesGroup(XmlNode groupNode)
	{
		id = XmlHelper.GetAttribute<string>(groupNode, "id") ;
		
		// The exclusive flag defaults to false and count to 1 when the attribute is absent.
		exclusive = XmlHelper.GetAttribute<bool>(groupNode, "exclusive", false) ;
		count = XmlHelper.GetAttribute<int>(groupNode, "count", 1); 
		
		XmlNodeList pieceNodes = groupNode.SelectNodes("Piece") ;
		foreach(XmlNode pieceNode in pieceNodes)
		{
			// Every Piece child joins modules, end caps included; a piece takes at most one
			// end-cap role, in the order work, safe, final, and a later piece with the same flag
			// replaces an earlier one.
			bool workEndCap = XmlHelper.GetAttribute<bool>(pieceNode, "workEndCap", false) ;
			bool finalEndCap = XmlHelper.GetAttribute<bool>(pieceNode, "finalEndCap", false) ;
			bool safeEndCap = XmlHelper.GetAttribute<bool>(pieceNode, "safeEndCap", false) ;
			
			PieceDefinition pieceDef = EndlessModeManager.Instance.LoadPieceDefinition(pieceNode.InnerText) ;
			modules.Add(pieceDef) ;
			if (workEndCap)				
			{
				this.workEndCap = pieceDef ;
			}
			else if (safeEndCap)
			{
				this.safeEndCap = pieceDef ;
			}
			else if (finalEndCap)
			{
				this.finalEndCap = pieceDef ;
			}
		}
		
		// The group's type is taken from its first module, so the node needs at least one Piece
		// child.
		pieceType = modules[0].PieceType ;
	}
	
	public string Id
	{
		get
		{
			return id ;
		}
	}

	public List<PieceDefinition> Modules
	{
		get
		{
			return modules ;
		}
	}
	
	public bool Exclusive
	{
		get
		{
			return exclusive ;
		}
	}
	
	public int Count
	{
		get
		{
			return count ;
		}
	}
	
	public PieceType PieceType
	{
		get
		{
			return pieceType ;
		}
	}
	
	public PieceDefinition WorkEndCap
	{
		get
		{
			return workEndCap ;
		}
	}
	
	public PieceDefinition SafeEndCap
	{
		get
		{
			return safeEndCap ;
		}
	}
	
	public PieceDefinition FinalEndCap
	{
		get
		{
			return finalEndCap ;
		}
	}
	
	/// <summary>
	/// Returns the modules which can be used (that means which was not exluded
	/// by exclusion rule and which is not on the unsuccessfullmodule list)
	/// </summary>
	/// <returns>
	/// The remaining modules.
	/// </returns>
	/// <param name='unsuccessfullModules'>
	/// Unsuccessfull modules - modules dubiously excluded before by another exclusion rule
	/// </param>
	public List<PieceDefinition> GetRemainingModules(Dictionary<string, bool> unsuccessfullModules = null)
	{
		List<PieceDefinition> res = new List<PieceDefinition>() ;
		
		foreach(PieceDefinition pieceDef in modules)
		{
			if (EndlessModeBuilder.Instance.IsExcluded(pieceDef))
			{
				continue ;
			}
			
			bool markUnexcluded ;
			// Only the presence of the name as a key matters; the stored bool is ignored.
			if (unsuccessfullModules != null && unsuccessfullModules.TryGetValue(pieceDef.Name, out markUnexcluded))
			{
				continue ;
			}
			
			res.Add(pieceDef) ;
		}
		
		return res ;
	}
	
	public PieceDefinition GetRandomModule()
	{
		List<PieceDefinition> remainingModules = GetRemainingModules() ;
		if (remainingModules.Count == 0)
		{
			Debug.LogError("Called GetRandomModule, but no remaining definitions are found for the group " + Id) ;
			return null ;
		}
		
		
		// Returns null with a logged error when nothing remains.
		return EndlessModeBuilder.Instance.Rnd.RandomFromList(remainingModules) ;
	}
	
	public void DecreaseCount()
	{
		// The count never goes below zero; a call at zero logs an error and changes nothing.
		if (count <= 0)
		{
			Debug.LogError("Called DecreaseCount for group, but the count is " + count + " for the group " + Id) ;
			return ;
		}
		
		count -- ;
	}
}
