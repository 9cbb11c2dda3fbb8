// Part of the engine stand-in: colliders as shapes, raycasts against the colliders that exist, rigidbodies as holders, layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public class Collider : Component
	{
		bool m_enabled = true;
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool isTrigger;
		/// <summary>
		/// Both are plain fields in this stub. In Unity, reading material hands back an instance of
		/// the shared material that belongs to this collider.
		/// </summary>
		public PhysicMaterial sharedMaterial, material;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		/// <summary>The shape in the collider's local space (before the transform).</summary>
		internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.one); } }
		/// <summary>World-space axis-aligned bounds.</summary>
		public Bounds bounds
		{
			get
			{
				Bounds lb = LocalBox;
				Vector3 e = lb.extents;
				Bounds b = new Bounds(transform.TransformPoint(lb.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(lb.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}

		/// <summary>Ray against the collider's shape (in its local space, so rotation and scale count).</summary>
		public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Vector3 lo = transform.InverseTransformPoint(ray.origin);
			Vector3 ld = transform.InverseTransformPoint(ray.origin + ray.direction) - lo;
			if (ld.sqrMagnitude < 1e-12f) return false;
			Bounds box = LocalBox;
			float t;
			Vector3 localHit;
			if (!IntersectLocal(new Ray(lo, ld), box, out localHit)) return false;
			Vector3 world = transform.TransformPoint(localHit);
			t = Vector3.Dot(world - ray.origin, ray.direction);
			if (t < 0f || t > maxDistance) return false;
			hitInfo = new RaycastHit { point = world, distance = t, collider = this, normal = NormalAt(localHit, box) };
			return true;
		}

		internal bool IntersectLocal(Ray localRay, Bounds box, out Vector3 localHit)
		{
			float d;
			if (box.IntersectRay(localRay, out d)) { localHit = localRay.GetPoint(d); return true; }
			localHit = Vector3.zero;
			return false;
		}

		Vector3 NormalAt(Vector3 localHit, Bounds box)
		{
			Vector3 rel = localHit - box.center, e = box.extents;
			Vector3 n = Vector3.zero;
			float best = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				if (e[i] <= 0f) continue;
				float dist = Mathf.Abs(Mathf.Abs(rel[i]) - e[i]);
				if (dist < best) { best = dist; n = Vector3.zero; n[i] = Mathf.Sign(rel[i]); }
			}
			return transform.TransformDirection(n).normalized;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
		internal override Bounds LocalBox { get { return new Bounds(center, size); } }
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		internal override Bounds LocalBox
		{
			get
			{
				// The mesh's bounding box stands in for the mesh, so rays hit the box around it.
				// Unity's MeshCollider tests the mesh triangles themselves.
				if (sharedMesh == null || sharedMesh.vertices.Length == 0) return base.LocalBox;
				sharedMesh.RecalculateBounds();
				return sharedMesh.bounds;
			}
		}
	}

	public sealed class PhysicMaterial : Object
	{
	}

	/// <summary>Holds its values; nothing is simulated.</summary>
	public sealed class Rigidbody : Component
	{
		public bool freezeRotation;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
	}

	/// <summary>Raycasts test every enabled collider on an active object whose layer is in the mask (the
	/// "Ignore Raycast" layer is left out of the default mask).</summary>
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public static bool queriesHitTriggers = true;

		public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Engine.FindObjects(typeof(Collider), false).Cast<Collider>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !queriesHitTriggers)) continue;
				if (c.Raycast(ray, out RaycastHit h, distance)) hits.Add(h);
			}
			// Hits are sorted nearest first in this stub, while Unity gives RaycastAll hits in no
			// guaranteed order.
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return RaycastAll(new Ray(origin, direction), distance, layerMask); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
		public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { RaycastHit h; return Raycast(ray, out h, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { RaycastHit h; return Raycast(new Ray(origin, direction), out h, distance, layerMask); }
	}

	/// <summary>Layer names: the engine's built-in ones; a name the project asks for that is not known gets the next free
	/// user layer from 20 up (the project's own layer table is not part of the code).</summary>
	public struct LayerMask
	{
		static readonly Dictionary<int, string> names = new Dictionary<int, string> { { 0, "Default" }, { 1, "TransparentFX" }, { 2, "Ignore Raycast" }, { 4, "Water" }, { 5, "UI" } };
		int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }
		public static int NameToLayer(string layerName)
		{
			foreach (KeyValuePair<int, string> kv in names) if (kv.Value == layerName) return kv.Key;
			if (string.IsNullOrEmpty(layerName)) return -1;
			// Unity returns -1 for a name that is not in the project's layer table, rather than
			// handing out a new layer.
			for (int i = 20; i < 32; i++) if (!names.ContainsKey(i)) { names[i] = layerName; return i; }
			return -1;
		}
	}
}
