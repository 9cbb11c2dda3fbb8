/*
 * Collects asset prefabs by name and prepares asset data when the component wakes. Init stores
 * itself as the static Instance and returns at once if a model instance already exists. Otherwise
 * it builds the name-to-prefab map from both arrays and lets each prefab's AssetSetup fill its
 * Asset. It then hands every text asset under Resources/Data/Assets to Asset.FromXML. Lookups read
 * the map afterwards, and OnDestroy clears Instance.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using EvteLio.TXEditor;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

public class AssetsManager : MonoBehaviour {
	public GameObject[] NormalAssetsPrefabs;
	public GameObject[] SpecialAssetsPrefabs;

    private Dictionary<string, GameObject> assetPrefabs;

	public string DataPath = "Resources/Data/Assets";
	public string PrefabPath = "AssetPrefabs";

    public Dictionary<Guid, Asset> AssetsById = new Dictionary<Guid, Asset>();
    public List<Asset> AssetsByIndex = new List<Asset>();

	public static AssetsManager Instance { get; private set; }
	void Awake( )
	{
		Init();
	}

	public void Init()
	{
		Instance = this; 
		if (GarroTix.NetworkedCombatSystem.Model.SHModel.Instance != null)
			return; // bugfix: dirty, but works. Do not know why it's initialized second time.

		assetPrefabs = new Dictionary<string, GameObject>();
		for (int i = 0; i < NormalAssetsPrefabs.Length; i++)
		{
			GameObject o = NormalAssetsPrefabs[i];
			GameObject prefab;
			// For normal prefabs, a repeated name logs both objects and keeps the first one.
			if (assetPrefabs.TryGetValue(o.name, out prefab))
			{
				Debug.LogError("Asset prefabs already contains an object with the name: " + o.name, prefab);
				Debug.LogError("Linked duplicating object", o);
				continue;
			}
			assetPrefabs.Add(o.name, o);
		}
		
		foreach (GameObject obj in SpecialAssetsPrefabs)
		{
			// Special prefab names are not checked here, so a name that matches an earlier one
			// makes Dictionary.Add throw.
			assetPrefabs.Add(obj.name, obj);
		}

		// first setup the static prefabs
		foreach (var item in assetPrefabs)
		{
			// The component setups run first, so they are applied before any XML data is read.
			var assetSetup = item.Value.GetComponent<EvteLio.SpaceHulk.TXEditor.AssetSetup>();
			if (assetSetup != null)
			{
				assetSetup.ToAsset();
			}
		}

		UnityEngine.Object[] assetDataXmls = Resources.LoadAll("Data/Assets");
		for (int i = 0; i < assetDataXmls.Length; i++)
		{
			XmlDocument doc = new XmlDocument();
			// Every object in that folder must be a TextAsset, or this cast throws.
			TextAsset assetData = (TextAsset)assetDataXmls[i];
			doc.LoadXml(assetData.text);
			Asset.FromXML(doc.DocumentElement);
		}
	}

	public GameObject GetPrefabByName(string name)
	{
		// Returns null for an unknown name instead of throwing.
		if (!assetPrefabs.ContainsKey(name))
			return null;
		
		return assetPrefabs[name];
	}

	public Dictionary<string, GameObject> GetAssetsPrefabs()
	{
		// Returns the live map rather than a copy, so changes made by callers affect later
		// lookups.
		return assetPrefabs;
	}

    protected void OnDestroy() {
        Instance = null;
    }
}
