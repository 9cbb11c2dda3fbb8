// Part of the engine stand-in: drawing as plain holders (textures, materials, renderers, cameras with plain projection math, lights, Screen, settings).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }

	public class Texture : Object
	{
		internal int m_width = 2, m_height = 2;
		public virtual int width { get { return m_width; } set { m_width = value; } }
		public virtual int height { get { return m_height; } set { m_height = value; } }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode;
		public int anisoLevel = 1;
		public float mipMapBias;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format = TextureFormat.RGBA32;
		public Texture2D(int width, int height) { m_width = width; m_height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height) { this.format = format; }
		public static Texture2D whiteTexture { get { Texture2D t = new Texture2D(4, 4); t.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray()); return t; } }
		public static Texture2D blackTexture { get { Texture2D t = new Texture2D(4, 4); t.SetPixels(Enumerable.Repeat(Color.black, 16).ToArray()); return t; } }
		Color[] Pixels { get { if (pixels == null || pixels.Length != m_width * m_height) pixels = new Color[m_width * m_height]; return pixels; } }
		public Color GetPixel(int x, int y) { x = Mathf.Clamp(x, 0, m_width - 1); y = Mathf.Clamp(y, 0, m_height - 1); return Pixels[y * m_width + x]; }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_width && y < m_height) Pixels[y * m_width + x] = c; }
		public Color GetPixelBilinear(float u, float v) { return GetPixel(Mathf.FloorToInt(u * m_width), Mathf.FloorToInt(v * m_height)); }
		public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
		public Color32[] GetPixels32() { return Pixels.Select(c => (Color32)c).ToArray(); }
		public void SetPixels(Color[] colors) { for (int i = 0; i < colors.Length && i < Pixels.Length; i++) Pixels[i] = colors[i]; }
		public void SetPixels32(Color32[] colors) { for (int i = 0; i < colors.Length && i < Pixels.Length; i++) Pixels[i] = colors[i]; }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool Resize(int width, int height) { m_width = width; m_height = height; pixels = null; return true; }
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
		/// <summary>Reads the size from a PNG header; the picture itself stays blank.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
				Resize(data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19], data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23]);
			return data != null;
		}
		public byte[] EncodeToPNG() { return new byte[0]; }
	}

	public class RenderTexture : Texture
	{
		public int depth;
		public RenderTextureFormat format;
		public RenderTexture(int width, int height, int depth) { m_width = width; m_height = height; this.depth = depth; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
		public static RenderTexture active { get; set; }
		public bool Create() { return true; }
		public void Release() { }
		public bool IsCreated() { return true; }
		public void DiscardContents() { }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) { return new RenderTexture(width, height, depthBuffer); }
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	/// <summary>A movie "plays" on the stand-in clock for its duration.</summary>
	public class MovieTexture : Texture
	{
		float startedAt = -1f, pausedAt = -1f;
		public float duration = 1f;
		public bool loop;
		public AudioClip audioClip { get; internal set; }
		public bool isReadyToPlay { get { return true; } }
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
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
	}

	public sealed class Shader : Object
	{
		public static int globalMaximumLOD = int.MaxValue;
		public int maximumLOD = int.MaxValue;
		public bool isSupported { get { return true; } }
		public int renderQueue = 2000;
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static int PropertyToID(string name) { return name.GetHashCode(); }
		public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
		public static void SetGlobalColor(string name, Color value) { globals[name] = value; }
		public static void SetGlobalVector(string name, Vector4 value) { globals[name] = value; }
		public static void SetGlobalTexture(string name, Texture value) { globals[name] = value; }
		static readonly Dictionary<string, object> globals = new Dictionary<string, object>();
		public static void EnableKeyword(string keyword) { }
		public static void DisableKeyword(string keyword) { }
	}

	/// <summary>Keeps the values set on it by property name.</summary>
	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue = -1;
		public string[] shaderKeywords = new string[0];
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; props = new Dictionary<string, object>(source.props); name = source.name; renderQueue = source.renderQueue; }
		public Material(string contents) { }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return props.TryGetValue("_MainTex/scale", out object v) ? (Vector2)v : Vector2.one; } set { props["_MainTex/scale"] = value; } }
		public int passCount { get { return 1; } }
		public bool HasProperty(string name) { return true; }
		public void SetColor(string name, Color value) { props[name] = value; }
		public Color GetColor(string name) { return props.TryGetValue(name, out object v) && v is Color c ? c : Color.white; }
		public void SetFloat(string name, float value) { props[name] = value; }
		public float GetFloat(string name) { return props.TryGetValue(name, out object v) && v is float f ? f : 0f; }
		public void SetInt(string name, int value) { props[name] = (float)value; }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public void SetVector(string name, Vector4 value) { props[name] = value; }
		public Vector4 GetVector(string name) { return props.TryGetValue(name, out object v) && v is Vector4 f ? f : Vector4.zero; }
		public void SetTexture(string name, Texture value) { props[name] = value; }
		public Texture GetTexture(string name) { return props.TryGetValue(name, out object v) ? v as Texture : null; }
		public void SetTextureOffset(string name, Vector2 value) { props[name + "/offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return props.TryGetValue(name + "/offset", out object v) ? (Vector2)v : Vector2.zero; }
		public void SetTextureScale(string name, Vector2 value) { props[name + "/scale"] = value; }
		public Vector2 GetTextureScale(string name) { return props.TryGetValue(name + "/scale", out object v) ? (Vector2)v : Vector2.one; }
		public void SetMatrix(string name, Matrix4x4 value) { props[name] = value; }
		public void CopyPropertiesFromMaterial(Material mat) { foreach (KeyValuePair<string, object> kv in mat.props) props[kv.Key] = kv.Value; }
		public void EnableKeyword(string keyword) { }
		public void DisableKeyword(string keyword) { }
		public bool SetPass(int pass) { return true; }
		public void Lerp(Material start, Material end, float t) { color = Color.Lerp(start.color, end.color, t); }
	}

	public sealed class MaterialPropertyBlock
	{
		internal readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public void SetColor(string name, Color value) { props[name] = value; }
		public void SetFloat(string name, float value) { props[name] = value; }
		public void SetVector(string name, Vector4 value) { props[name] = value; }
		public void SetTexture(string name, Texture value) { props[name] = value; }
		public void SetMatrix(string name, Matrix4x4 value) { props[name] = value; }
		public Color GetColor(string name) { return props.TryGetValue(name, out object v) && v is Color c ? c : Color.clear; }
		public float GetFloat(string name) { return props.TryGetValue(name, out object v) && v is float f ? f : 0f; }
		public Vector4 GetVector(string name) { return props.TryGetValue(name, out object v) && v is Vector4 f ? f : Vector4.zero; }
		public Texture GetTexture(string name) { return props.TryGetValue(name, out object v) ? v as Texture : null; }
		public void AddColor(string name, Color value) { SetColor(name, value); }
		public void AddFloat(string name, float value) { SetFloat(name, value); }
		public void AddVector(string name, Vector4 value) { SetVector(name, value); }
		public void AddTexture(string name, Texture value) { SetTexture(name, value); }
		public void AddMatrix(string name, Matrix4x4 value) { SetMatrix(name, value); }
		public void Clear() { props.Clear(); }
		public bool isEmpty { get { return props.Count == 0; } }
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Vector2[] uv2 = new Vector2[0];
		public Color[] colors = new Color[0];
		public Color32[] colors32 = new Color32[0];
		public int[] triangles = new int[0];
		public Vector4[] tangents = new Vector4[0];
		public Bounds bounds;
		public int subMeshCount = 1;
		public int vertexCount { get { return vertices.Length; } }
		public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; colors = new Color[0]; }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices) b.Encapsulate(v);
			bounds = b;
		}
		public void RecalculateNormals() { normals = vertices.Select(v => Vector3.up).ToArray(); }
		public void Optimize() { }
		public void MarkDynamic() { }
		public int[] GetTriangles(int submesh) { return triangles; }
		public void SetTriangles(int[] tris, int submesh) { triangles = tris; }
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh { name = name }); } set { sharedMesh = value; } }
	}

	/// <summary>Holds its materials; bounds follow its transform (unit box).</summary>
	public class Renderer : Component
	{
		internal Material[] m_materials;
		bool m_enabled = true;
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool castShadows = true, receiveShadows = true;
		public int sortingOrder, sortingLayerID, lightmapIndex = -1;
		public string sortingLayerName = "Default";
		public bool useLightProbes;
		public MaterialPropertyBlock propertyBlock;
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
		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			dest.Clear();
			if (propertyBlock != null) foreach (KeyValuePair<string, object> kv in propertyBlock.props) dest.props[kv.Key] = kv.Value;
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
		public Transform rootBone;
		public bool updateWhenOffscreen;
		public Bounds localBounds;
		public void BakeMesh(Mesh mesh) { }
	}
	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		internal Vector3[] positions = new Vector3[0];
		internal float startWidth = 1f, endWidth = 1f;
		internal Color startColor = Color.white, endColor = Color.white;
		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}
	public class TrailRenderer : Renderer { public float time = 5f, startWidth = 1f, endWidth = 1f; }

	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
	public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

	public sealed class Font : Object
	{
		public Material material;
		public string[] fontNames = new string[0];
		public bool dynamic { get { return true; } }
		public Font() { }
		public Font(string name) { this.name = name; }
		public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
		public bool HasCharacter(char c) { return true; }
	}

	public sealed class TextMesh : Component
	{
		public string text = "";
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public float characterSize = 1f, lineSpacing = 1f, offsetZ, tabSize = 4f;
		public TextAnchor anchor;
		public TextAlignment alignment;
		public Color color = Color.white;
		public bool richText = true;
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2 }
	[Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }

	/// <summary>Holds its settings; converts between screen, viewport and world with plain projection math.</summary>
	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth;
		public bool orthographic;
		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
		public int cullingMask = -1, eventMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture;
		public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
		public DepthTextureMode depthTextureMode;
		public bool useOcclusionCulling = true, hdr;
		public float[] layerCullDistances = new float[32];
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		float? m_aspect;

		public static Camera main { get { return Engine.FindObjects(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); } }
		public static Camera current { get { return main; } }
		public static Camera[] allCameras { get { return Engine.FindObjects(typeof(Camera), false).Cast<Camera>().Where(c => c.enabled).ToArray(); } }
		public static int allCamerasCount { get { return allCameras.Length; } }

		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }
		public float aspect { get { return m_aspect ?? (pixelHeight > 0f ? pixelWidth / pixelHeight : 1f); } set { m_aspect = value; } }
		public void ResetAspect() { m_aspect = null; }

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
		public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }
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
		public void Render() { }
		public void RenderWithShader(Shader shader, string replacementTag) { }
		public void SetReplacementShader(Shader shader, string replacementTag) { }
		public void ResetReplacementShader() { }
		public void CopyFrom(Camera other)
		{
			fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; orthographic = other.orthographic;
			orthographicSize = other.orthographicSize; depth = other.depth; cullingMask = other.cullingMask; clearFlags = other.clearFlags;
			backgroundColor = other.backgroundColor; rect = other.rect; targetTexture = other.targetTexture;
			transform.position = other.transform.position; transform.rotation = other.transform.rotation;
		}
	}

	public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
	public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
	public sealed class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f, range = 10f, spotAngle = 30f, shadowStrength = 1f, shadowBias = 0.05f, cookieSize = 10f;
		public LightShadows shadows;
		public int cullingMask = -1;
		public Texture cookie;
	}

	public sealed class Projector : Behaviour
	{
		public Material material;
		public float nearClipPlane = 0.1f, farClipPlane = 100f, fieldOfView = 60f, aspectRatio = 1f, orthographicSize = 10f;
		public bool orthographic;
		public int ignoreLayers;
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static Color fogColor = Color.gray;
		public static float fogDensity = 0.01f, fogStartDistance, fogEndDistance = 300f;
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static Material skybox;
	}

	public static class QualitySettings
	{
		static int level = 3;
		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = Mathf.Clamp(index, 0, names.Length - 1); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { SetQualityLevel(index); }
		public static int vSyncCount = 1, antiAliasing, pixelLightCount = 4, masterTextureLimit, maxQueuedFrames = -1;
		public static float shadowDistance = 150f, lodBias = 1f;
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	/// <summary>A fixed-size virtual screen (1280x720 unless the host or a script sets another).</summary>
	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen { get; set; }
		public static float dpi { get { return 96f; } }
		public static bool showCursor { get; set; } = true;
		public static bool lockCursor { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Landscape;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static int sleepTimeout { get; set; }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static Resolution[] resolutions
		{
			get { return new[] { new Resolution { width = 1024, height = 768, refreshRate = 60 }, new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1920, height = 1080, refreshRate = 60 } }; }
		}
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
		public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) { SetResolution(w, h, full); }
	}

	public enum CursorMode { Auto = 0, ForceSoftware = 1 }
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
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawIcon(Vector3 center, string name) { }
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

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
		public static void DrawTexture(Rect screenRect, Texture texture) { }
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
		public static bool CleanCache() { return true; }
		public static bool IsVersionCached(string url, int version) { return false; }
	}
}
