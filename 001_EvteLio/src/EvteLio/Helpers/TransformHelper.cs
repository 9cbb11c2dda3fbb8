using System.Text;
using UnityEngine;

namespace EvteLio.Helpers
{
	/// <summary>
	/// Lookups and clean-up in the Transform hierarchy.
	/// </summary>
	public static class TransformHelper
	{
		/// <summary>
		/// Finds the child at the given path ("A" or "A/B") below parent: first directly under
		/// parent, then under each child in turn, depth first. A leading "/" is ignored and an
		/// empty path gives parent itself. Returns null when nothing matches.
		/// </summary>
		public static Transform FindChildRecursively(this Transform parent, string path)
		{
			path = path.TrimStart('/');
			if (path.Length == 0)
			{
				return parent;
			}

			Transform found = parent.Find(path);
			if (found != null)
			{
				return found;
			}

			for (int i = 0; i < parent.childCount; i++)
			{
				found = FindChildRecursively(parent.GetChild(i), path);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Destroys every child of parent. With immediate the children are gone when this returns,
		/// so a list can be rebuilt in the same frame; otherwise they go at the end of the frame.
		/// </summary>
		public static void DestroyAllChildren(this Transform parent, bool immediate = false)
		{
			// Backwards, so the indices stay valid while children are removed.
			for (int i = parent.childCount - 1; i >= 0; i--)
			{
				GameObject child = parent.GetChild(i).gameObject;
				if (immediate)
				{
					Object.DestroyImmediate(child);
				}
				else
				{
					Object.Destroy(child);
				}
			}
		}

		/// <summary>
		/// The names from the root object down to obj joined by "/", e.g. "Scene/Root/A/B".
		/// </summary>
		public static string GetHierarchy(GameObject obj)
		{
			StringBuilder path = new StringBuilder(obj.name);
			for (Transform t = obj.transform.parent; t != null; t = t.parent)
			{
				path.Insert(0, t.name + "/");
			}
			return path.ToString();
		}
	}
}
