// Stands in for the Vectrosity line-drawing plug-in: a VectorLine holds its points, colour, material and width on a GameObject of its own; nothing is drawn.
using UnityEngine;

namespace Vectrosity
{
	public class VectorLine
	{
		GameObject mVectorObject;
		bool mActive = true;

		public string name;
		public Vector3[] points3;
		public Color color = Color.white;
		public Material material;
		public float lineWidth;
		public float textureScale;
		public float textureOffset;

		public VectorLine(string name, Vector3[] points, Color color, Material material, float width)
			: this(name, points, material, width)
		{
			this.color = color;
		}

		public VectorLine(string name, Vector3[] points, Material material, float width)
		{
			this.name = name;
			points3 = points;
			this.material = material;
			lineWidth = width;
			mVectorObject = new GameObject(name);
			mVectorObject.AddComponent<MeshFilter>();
			mVectorObject.AddComponent<MeshRenderer>();
		}

		/// <summary>The object that carries the line's mesh.</summary>
		public GameObject vectorObject
		{
			get { return mVectorObject; }
		}

		public int layer
		{
			get { return mVectorObject.layer; }
			set { mVectorObject.layer = value; }
		}

		/// <summary>Whether the line is shown (its renderer is enabled).</summary>
		public bool active
		{
			get { return mActive; }
			set
			{
				mActive = value;
				if (mVectorObject != null) mVectorObject.GetComponent<MeshRenderer>().enabled = value;
			}
		}

		public void SetColor(Color color)
		{
			this.color = color;
		}

		/// <summary>Puts the points on a circle in the XY plane round origin; the last point closes it on the first.</summary>
		public void MakeCircle(Vector3 origin, float radius)
		{
			int segments = points3.Length - 1;
			if (segments < 1) return;
			for (int i = 0; i <= segments; i++)
			{
				float angle = 2f * Mathf.PI * i / segments;
				points3[i] = origin + new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0f);
			}
		}

		/// <summary>Lighting normals for the mesh; nothing to build without drawing.</summary>
		public void AddNormals()
		{
		}

		/// <summary>Builds the line mesh in world space; the stand-in draws nothing.</summary>
		public void Draw3D()
		{
		}

		/// <summary>Destroys the line's object and clears the reference.</summary>
		public static void Destroy(ref VectorLine line)
		{
			if (line == null) return;
			if (line.mVectorObject != null) Object.Destroy(line.mVectorObject);
			line.mVectorObject = null;
			line = null;
		}
	}
}
