// Part of the engine stand-in: drawing as plain holders (textures, materials, renderers, cameras with plain projection math, lights, Screen, settings).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum TextureFormat { RGBA32 = 4 }

	public class Texture : Object
	{
		internal int m_width = 2, m_height = 2;
		public virtual int width { get { return m_width; } set { m_width = value; } }
		public virtual int height { get { return m_height; } set { m_height = value; } }
		public TextureWrapMode wrapMode;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format = TextureFormat.RGBA32;
		public Texture2D(int width, int height) { m_width = width; m_height = height; }
		/// <summary>
		/// The mipmap and linear arguments are ignored here. Unity uses them to decide on a mip
		/// chain and on linear colour space.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height) { this.format = format; }
		Color[] Pixels { get { if (pixels == null || pixels.Length != m_width * m_height) pixels = new Color[m_width * m_height]; return pixels; } }
		/// <summary>
		/// Apply does nothing in this stub. In Unity it uploads changed pixel data to the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool Resize(int width, int height) { m_width = width; m_height = height; pixels = null; return true; }
		/// <summary>Reads the size from a PNG header; the picture itself stays blank.</summary>
		public bool LoadImage(byte[] data)
		{
			// Any non-null data gives true here, even when it is not a PNG at all. Unity returns
			// false when the data cannot be loaded as an image.
			if (data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
				Resize(data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19], data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23]);
			return data != null;
		}
	}

	/// <summary>A movie "plays" on the stand-in clock for its duration.</summary>
	public class MovieTexture : Texture
	{
		float startedAt = -1f, pausedAt = -1f;
		public float duration = 1f;
		public bool loop;
		public AudioClip audioClip { get; internal set; }
		public bool isPlaying
		{
			get
			{
				if (startedAt < 0f || pausedAt >= 0f) return false;
				if (loop) return true;
				return Time.realtimeSinceStartup - startedAt < duration;
			}
		}
		public void Play() { if (pausedAt >= 0f) { startedAt += Time.realtimeSinceStartup - pausedAt; pausedAt = -1f; } else if (!isPlaying) startedAt = Time.realtimeSinceStartup; }
		public void Pause() { if (isPlaying) pausedAt = Time.realtimeSinceStartup; }
		public void Stop() { startedAt = -1f; pausedAt = -1f; }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; internal set; }
		public Rect rect { get { return texture == null ? new Rect() : new Rect(0f, 0f, texture.width, texture.height); } }
		public Bounds bounds { get { Rect r = rect; return new Bounds(Vector3.zero, new Vector3(r.width / 100f, r.height / 100f, 0f)); } }
		/// <summary>
		/// The rect and pivot are ignored here, so the sprite always covers the whole texture.
		/// Unity uses the given rect and pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
	}

	public sealed class Shader : Object
	{
		public static int globalMaximumLOD = int.MaxValue;
		public int renderQueue = 2000;
		/// <summary>
		/// Always returns a new shader here, even for a name that does not exist. Unity returns
		/// null when no shader has that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		static readonly Dictionary<string, object> globals = new Dictionary<string, object>();
	}

	/// <summary>Keeps the values set on it by property name.</summary>
	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue = -1;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; props = new Dictionary<string, object>(source.props); name = source.name; renderQueue = source.renderQueue; }
		public Material(string contents) { }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public void SetColor(string name, Color value) { props[name] = value; }
		public Color GetColor(string name) { return props.TryGetValue(name, out object v) && v is Color c ? c : Color.white; }
		public void SetFloat(string name, float value) { props[name] = value; }
		public float GetFloat(string name) { return props.TryGetValue(name, out object v) && v is float f ? f : 0f; }
		public void SetInt(string name, int value) { props[name] = (float)value; }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public void SetTexture(string name, Texture value) { props[name] = value; }
		public Texture GetTexture(string name) { return props.TryGetValue(name, out object v) ? v as Texture : null; }
		public void SetTextureOffset(string name, Vector2 value) { props[name + "/offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return props.TryGetValue(name + "/offset", out object v) ? (Vector2)v : Vector2.zero; }
		/// <summary>
		/// Only the main colour is blended here. Unity's Lerp blends all colour and float
		/// properties of the material.
		/// </summary>
		public void Lerp(Material start, Material end, float t) { color = Color.Lerp(start.color, end.color, t); }
	}

	public sealed class MaterialPropertyBlock
	{
		internal readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public void SetColor(string name, Color value) { props[name] = value; }
		public void SetFloat(string name, float value) { props[name] = value; }
		public void SetTexture(string name, Texture value) { props[name] = value; }
		public Color GetColor(string name) { return props.TryGetValue(name, out object v) && v is Color c ? c : Color.clear; }
		public float GetFloat(string name) { return props.TryGetValue(name, out object v) && v is float f ? f : 0f; }
		public Texture GetTexture(string name) { return props.TryGetValue(name, out object v) ? v as Texture : null; }
		public void AddColor(string name, Color value) { SetColor(name, value); }
		public void AddFloat(string name, float value) { SetFloat(name, value); }
		public void AddTexture(string name, Texture value) { SetTexture(name, value); }
		public void Clear() { props.Clear(); }
		public bool isEmpty { get { return props.Count == 0; } }
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		public Bounds bounds;
		public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; colors = new Color[0]; }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices) b.Encapsulate(v);
			bounds = b;
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	/// <summary>Holds its materials; bounds follow its transform (unit box).</summary>
	public class Renderer : Component
	{
		internal Material[] m_materials;
		bool m_enabled = true;
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool castShadows = true;
		public MaterialPropertyBlock propertyBlock;
		/// <summary>
		/// Here visibility means only enabled and active in the hierarchy. Unity reports whether
		/// any camera currently sees the renderer.
		/// </summary>
		public bool isVisible { get { return m_enabled && gameObject.activeInHierarchy; } }
		public Material sharedMaterial
		{
			get { return m_materials != null && m_materials.Length > 0 ? m_materials[0] : null; }
			set { if (m_materials == null || m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; }
		}
		public Material[] sharedMaterials { get { return m_materials ?? (m_materials = new Material[0]); } set { m_materials = value; } }
		/// <summary>The renderer's own copy of its first material (made on first use, as the engine does).</summary>
		public Material material
		{
			get
			{
				Material m = sharedMaterial;
				if (m == null) { m = new Material((Shader)null) { name = name + " (Instance)" }; sharedMaterial = m; instanced = new HashSet<Material> { m }; return m; }
				if (instanced == null || !instanced.Contains(m)) { m = new Material(m) { name = m.name + " (Instance)" }; sharedMaterial = m; (instanced ?? (instanced = new HashSet<Material>())).Add(m); }
				return m;
			}
			set { sharedMaterial = value; }
		}
		HashSet<Material> instanced;
		public Material[] materials
		{
			get
			{
				Material[] ms = sharedMaterials;
				for (int i = 0; i < ms.Length; i++)
					if (ms[i] != null && (instanced == null || !instanced.Contains(ms[i]))) { ms[i] = new Material(ms[i]) { name = ms[i].name + " (Instance)" }; (instanced ?? (instanced = new HashSet<Material>())).Add(ms[i]); }
				return (Material[])ms.Clone();
			}
			set { m_materials = value; }
		}
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		public void SetPropertyBlock(MaterialPropertyBlock block) { propertyBlock = block; }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public bool updateWhenOffscreen;
	}
	public class LineRenderer : Renderer
	{
		internal Vector3[] positions = new Vector3[0];
		internal float startWidth = 1f, endWidth = 1f;
		internal Color startColor = Color.white, endColor = Color.white;
		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public enum TextAnchor { }
	public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
	public enum FontStyle { Normal = 0 }

	public sealed class Font : Object
	{
		public Material material;
		public Font() { }
		public Font(string name) { this.name = name; }
	}

	public sealed class TextMesh : Component
	{
		public string text = "";
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor anchor;
		public TextAlignment alignment;
		public Color color = Color.white;
		public bool richText = true;
	}
	public enum RenderingPath { UsePlayerSettings = -1, Forward = 1, DeferredLighting = 2 }

	/// <summary>Holds its settings; converts between screen, viewport and world with plain projection math.</summary>
	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth;
		public bool orthographic;
		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
		public int cullingMask = -1;
		public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		float? m_aspect;

		public static Camera main { get { return Engine.FindObjects(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); } }
		/// <summary>
		/// In Unity, current is the camera that is rendering right now, and it is null outside
		/// rendering. This stub always returns main.
		/// </summary>
		public static Camera current { get { return main; } }

		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }
		public float aspect { get { return m_aspect ?? (pixelHeight > 0f ? pixelWidth / pixelHeight : 1f); } set { m_aspect = value; } }

		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Matrix4x4 m = transform.worldToLocalMatrix;
				// camera space looks down -z
				m.m20 = -m.m20; m.m21 = -m.m21; m.m22 = -m.m22; m.m23 = -m.m23;
				return m;
			}
		}
		public Matrix4x4 projectionMatrix
		{
			get
			{
				Matrix4x4 p = Matrix4x4.zero;
				float n = nearClipPlane, f = farClipPlane;
				if (orthographic)
				{
					float h = orthographicSize, w = h * aspect;
					p.m00 = 1f / w; p.m11 = 1f / h; p.m22 = -2f / (f - n); p.m23 = -(f + n) / (f - n); p.m33 = 1f;
				}
				else
				{
					float t = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
					p.m00 = t / aspect; p.m11 = t; p.m22 = -(f + n) / (f - n); p.m23 = -2f * f * n / (f - n); p.m32 = -1f;
				}
				return p;
			}
			// A matrix assigned here is discarded, so the getter always rebuilds the matrix from
			// the camera's fields. In Unity an assigned matrix stays in use until the projection
			// is reset.
			set { }
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = worldToCameraMatrix.MultiplyPoint3x4(position);
			Matrix4x4 p = projectionMatrix;
			float x = p.m00 * c.x + p.m01 * c.y + p.m02 * c.z + p.m03;
			float y = p.m10 * c.x + p.m11 * c.y + p.m12 * c.z + p.m13;
			float w = p.m30 * c.x + p.m31 * c.y + p.m32 * c.z + p.m33;
			if (Mathf.Abs(w) < 1e-9f) w = 1e-9f;
			return new Vector3((x / w + 1f) * 0.5f, (y / w + 1f) * 0.5f, -c.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ViewportToScreenPoint(Vector3 p) { Rect r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
		public Vector3 ScreenToViewportPoint(Vector3 p) { Rect r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			float nx = p.x * 2f - 1f, ny = p.y * 2f - 1f;
			Vector3 local;
			if (orthographic) local = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, p.z);
			else
			{
				float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				local = new Vector3(nx * t * aspect * p.z, ny * t * p.z, p.z);
			}
			return transform.TransformPoint(Divide(local, transform.lossyScale));
		}
		static Vector3 Divide(Vector3 v, Vector3 s) { return new Vector3(s.x != 0f ? v.x / s.x : v.x, s.y != 0f ? v.y / s.y : v.y, s.z != 0f ? v.z / s.z : v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
		public Ray ViewportPointToRay(Vector3 p)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
			Vector3 origin = orthographic ? near : transform.position;
			Vector3 dir = orthographic ? transform.forward : near - transform.position;
			return new Ray(orthographic ? near : origin, dir);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}

	public enum LightType { Spot = 0, Point = 2, Area = 3 }
	public sealed class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f, range = 10f, cookieSize = 10f;
		public int cullingMask = -1;
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	public static class QualitySettings
	{
		static int level = 3;
		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = Mathf.Clamp(index, 0, names.Length - 1); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { SetQualityLevel(index); }
		public static int vSyncCount = 1;
	}

	public enum ScreenOrientation { AutoRotation = 5, Landscape = 3 }

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	/// <summary>A fixed-size virtual screen (1280x720 unless the host or a script sets another). As the engine does, the size and
	/// full screen mode a script set are kept in the player prefs and come back at the next start.</summary>
	public static class Screen
	{
		public static int width { get; private set; } = PlayerPrefs.GetInt("Screenmanager Resolution Width", 1280);
		public static int height { get; private set; } = PlayerPrefs.GetInt("Screenmanager Resolution Height", 720);
		static bool fullScreenMode = PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode", 0) == 1;
		public static bool fullScreen
		{
			get { return fullScreenMode; }
			set { SetResolution(width, height, value); }
		}
		/// <summary>
		/// Fixed at 96 here. Unity reports the device's DPI, or zero when it is unknown.
		/// </summary>
		public static float dpi { get { return 96f; } }
		public static bool showCursor { get; set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Landscape;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static Resolution[] resolutions
		{
			// A fixed list of three modes here. Unity lists the modes the display supports.
			get { return new[] { new Resolution { width = 1024, height = 768, refreshRate = 60 }, new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1920, height = 1080, refreshRate = 60 } }; }
		}
		public static void SetResolution(int w, int h, bool full)
		{
			width = w; height = h; fullScreenMode = full;
			PlayerPrefs.SetInt("Screenmanager Resolution Width", w);
			PlayerPrefs.SetInt("Screenmanager Resolution Height", h);
			PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", full ? 1 : 0);
			PlayerPrefs.Save();
		}
		/// <summary>
		/// The preferred refresh rate is ignored here. Unity passes it on to the display.
		/// </summary>
		public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) { SetResolution(w, h, full); }
	}

	public enum CursorMode { Auto = 0 }
	public static class Cursor
	{
		public static bool visible { get { return Screen.showCursor; } set { Screen.showCursor = value; } }
		public static Texture2D texture { get; private set; }
		public static void SetCursor(Texture2D tex, Vector2 hotspot, CursorMode cursorMode) { texture = tex; }
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		/// <summary>
		/// Draws nothing here. Unity draws the wire box in the scene view.
		/// </summary>
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	/// <summary>View-frustum tests with the camera's plain projection math.</summary>
	public static class GeometryUtility
	{
		/// <summary>Left, right, bottom, top, near, far planes (normals point inwards).</summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera) { return CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix); }
		public static Plane[] CalculateFrustumPlanes(Matrix4x4 m)
		{
			Vector4 r0 = m.GetRow(0), r1 = m.GetRow(1), r2 = m.GetRow(2), r3 = m.GetRow(3);
			Vector4[] raw = { r3 + r0, r3 - r0, r3 + r1, r3 - r1, r3 + r2, r3 - r2 };
			Plane[] planes = new Plane[6];
			for (int i = 0; i < 6; i++)
			{
				Vector3 n = new Vector3(raw[i].x, raw[i].y, raw[i].z);
				float len = n.magnitude;
				planes[i] = len > 0f ? new Plane(n / len, raw[i].w / len) : new Plane(Vector3.up, 0f);
			}
			return planes;
		}
		/// <summary>True when the box is inside or crosses every plane.</summary>
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane p in planes)
			{
				Vector3 n = p.normal, c = bounds.center, e = bounds.extents;
				float r = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
				if (p.GetDistanceToPoint(c) + r < 0f) return false;
			}
			return true;
		}
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
		public static bool CleanCache() { return true; }
	}
}
