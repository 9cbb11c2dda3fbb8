/*
 * Builds and tags the Unity object hierarchy that displays a scene asset. CreateContainer makes
 * the root object from the asset's prefab or from an empty object, names it by the asset's UId,
 * puts it under the scene container and applies the asset's transform. CreateView then adds one
 * child per sub-asset, recursively. Outside the game, objects go on the editor model layer and get
 * trigger mesh colliders where the asset asks for them. Selected switches the whole hierarchy
 * between the editor model layer and the selected layer.
 */
using System;
using System.Linq;
using EvteLio.Helpers;
using EvteLio.TXEditor;
using UnityEngine;

public class SceneAssetContainer : MonoBehaviour
{
	public SceneAsset SceneAsset;

	public static SceneAssetContainer CreateContainer(SceneAsset sceneAsset)
	{
		Transform trans;

		if (sceneAsset.Asset.Prefab != null)
		{
			trans = (Instantiate(sceneAsset.Asset.Prefab) as GameObject).transform;
			
			if (sceneAsset.Asset.CreateMeshCollider)
			{
				AddMeshCollider(trans);
			}
		}
		else
		{
            trans = new GameObject().transform;
		}
		trans.name = sceneAsset.UId;
		trans.parent = SceneManager.Instance.SceneContainer;
		SceneAssetContainer cont = trans.gameObject.AddComponent<SceneAssetContainer>();
		// Tagging runs before CreateView, so it covers only the prefab's own objects; sub-asset
		// children are tagged in CreateView with their own tags.
		cont.SetTagRecursively(trans, sceneAsset.Asset.Tag);
		cont.CreateView(sceneAsset.Asset.SubAssets, trans);
		cont.SceneAsset = sceneAsset;
		trans.localPosition = sceneAsset.Offset;
		trans.localRotation = sceneAsset.Rotation;
		trans.localScale = sceneAsset.Scale;
		if (!SceneManager.Instance.IsInGame)
		{
			NGUITools.SetLayer(trans.gameObject, LayerMask.NameToLayer("editorModels"));
		}
		return cont;
	}
	private void CreateView(SceneAsset[] sceneAssets, Transform parent)
	{
		foreach (SceneAsset subAsset in sceneAssets)
		{
			Transform trans;
			if (subAsset.Asset.Prefab != null)
			{
				Debug.Log("Adding child from prefab: " + subAsset.Asset.Prefab, subAsset.Asset.Prefab.gameObject);
				trans = NGUITools.AddChild(parent.gameObject, subAsset.Asset.Prefab).transform;
				Debug.Log("Result: " + trans.name, trans);

				if (!SceneManager.Instance.IsInGame)
				{ 
					// In the editor, mesh renderers on the roof layer are destroyed, so those
					// objects show no mesh.
					Renderer[] renderers = trans.GetComponentsInChildren<MeshRenderer>();
					foreach (var r in renderers)
					{
						if (r.gameObject.layer == LayerMask.NameToLayer("roofLayer"))
						{
							Destroy(r);
						}
					}
				}
			}
			else
			{
				trans = new GameObject().transform;
				trans.parent = parent;
			}

			trans.name = subAsset.UId;
			SetTagRecursively(trans, subAsset.Asset.Tag);
			trans.localPosition = subAsset.Offset; 
			trans.localRotation = subAsset.Rotation;
			trans.localScale = subAsset.Scale;
			if (subAsset.Asset.CreateMeshCollider)
			{
				AddMeshCollider(trans);
			}

			CreateView(subAsset.Asset.SubAssets, trans);
		}
	}

	/// <summary>
	/// Adds a trigger MeshCollider to each mesh object below target that has no collider, skipping
	/// names that contain _lod0 or _lod1 in any letter case; nothing is added in game.
	/// </summary>
	private static void AddMeshCollider(Transform target)
	{
		if (SceneManager.Instance.IsInGame)
		{
			return;
		}
		MeshFilter[] meshFilters = target.GetComponentsInChildren<MeshFilter>();
		foreach (MeshFilter meshFilter in meshFilters)
		{
			if (meshFilter.gameObject.collider == null)
			{
				if (meshFilter.name.ToLower().Contains("_lod0"))
				{
					continue;
				}
				else if (meshFilter.name.ToLower().Contains("_lod1"))
				{
					continue;
				}

				MeshCollider meshCollider = meshFilter.gameObject.AddComponent<MeshCollider>();
				meshCollider.isTrigger = true;
				meshCollider.sharedMesh = meshFilter.sharedMesh;
			}
		}
	}

	public bool Selected
	{
		set
		{
			if (value)
			{
				NGUITools.SetLayer(gameObject, LayerMask.NameToLayer("editorSelected"));
			}
			else
			{
				NGUITools.SetLayer(gameObject, LayerMask.NameToLayer("editorModels"));
			}
		}
	}

	private void SetTagRecursively(Transform target, string tag)
	{
		// Renderers whose tag is switched off in the filter start disabled.
		if (target.GetComponent<Renderer>() != null && !SceneManager.Instance.TagFilter[tag])
			target.GetComponent<Renderer>().enabled = false;
		
		// In game, objects with the Model tag keep their tag; in every other case the tag gets the
		// Editor prefix, so a tag X becomes EditorX.
		if (SceneManager.Instance.IsInGame && tag == "Model")
		{ }
		else
		{
			target.tag = "Editor" + tag;
		}

		int count = target.childCount;
		while (count > 0)
		{
			count -= 1;
			SetTagRecursively(target.GetChild(count), tag);
		}
	}

	/// <summary>
	/// Returns the SceneComponent on the child at relativePath, or null when that child is missing.
	/// </summary>
	public SceneComponent GetChildComponent(string relativePath)
	{
		Transform trans = transform.FindChildRecursively(relativePath);
		if (trans != null)
		{
			return trans.GetComponent<SceneComponent>();
		}
		return null;
	}
}
