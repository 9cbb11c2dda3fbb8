/*
 * Coroutine that loads a mission's scene from its campaign asset bundle in StreamingAssets. The
 * bundle and a hex CRC text file are both named by the campaign key, the cache version is fixed at
 * 1, and a failed parse leaves the CRC at 0. A download error clears the cache and returns to the
 * main menu. Otherwise the scene loads additively, the bundle unloads keeping loaded objects, and
 * unused assets and memory are released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using UnityEngine;

public class SceneAssetBundleManagerStandalone
{
	public static readonly bool UseSceneAssetBundles = false;

	public static IEnumerator LoadSceneAddiative(string missionKey)
	{

		// Example: key "c1/m2" gives scene name "c1_m2".
		var sceneName = missionKey.Replace('/','_');
		var missionData = MissionController.Instance.GetMission(missionKey);
        var campaignKey = missionData.Campaign.CampaignKey;
        var url = Path.Combine("file://" + Application.streamingAssetsPath, campaignKey + ".unity3d");
        var version = 1;
        var crcHex = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, campaignKey + "-crc.txt"));
        uint crc;
        UInt32.TryParse(crcHex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out crc);
		Debug.LW("CampaignKey: " + campaignKey + " Version: " + version + " Crc: " + crc);
		// Wait for the Caching system to be ready
		while (!Caching.ready)
		{
			yield return null;
		}
		
		using (WWW www = WWW.LoadFromCacheOrDownload (url, version, crc))
		{
			yield return www;
			
			if(www.error != null)
			{
				Debug.LogError("WWW download had an error:" + www.error);
                Caching.CleanCache();
				Scenes.LoadLevel(Scenes.MainMenu);
				yield break;
			}
			
			AssetBundle bundle = www.assetBundle;
			
			AsyncOperation load = Application.LoadLevelAdditiveAsync(sceneName);
			
			yield return load;
			
			bundle.Unload(false);
		}
		
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}
}
