// Stand-in for UnityEngine's rendering side: Camera (orthographic screen/world math), renderers, particle systems (play bookkeeping), Sprite, Material, Shader, RenderTexture, Graphics, GL, Gizmos, QualitySettings. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7 }

	public sealed partial class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> r = new List<Camera>();
				foreach (Camera c in FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled) r.Add(c);
				return r.ToArray();
			}
		}

		// The game draws with orthographic cameras, and the conversions below are orthographic.
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public int pixelWidth { get { return (int)((targetTexture != null ? targetTexture.width : Screen.width) * rect.width); } }
		public int pixelHeight { get { return (int)((targetTexture != null ? targetTexture.height : Screen.height) * rect.height); } }
		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}
		public float aspect { get { int h = pixelHeight; return h > 0 ? (float)pixelWidth / h : 1f; } }

		// World units per pixel: the view is 2 * orthographicSize high.
		float UnitsPerPixel { get { int h = pixelHeight; return h > 0 ? 2f * orthographicSize / h : 0f; } }

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect pr = pixelRect;
			float u = UnitsPerPixel;
			Vector3 local = new Vector3((position.x - pr.x - pr.width * 0.5f) * u, (position.y - pr.y - pr.height * 0.5f) * u, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Rect pr = pixelRect;
			float u = UnitsPerPixel;
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			if (u == 0f) return new Vector3(pr.x, pr.y, local.z);
			return new Vector3(local.x / u + pr.x + pr.width * 0.5f, local.y / u + pr.y + pr.height * 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Rect pr = pixelRect;
			return ScreenToWorldPoint(new Vector3(pr.x + position.x * pr.width, pr.y + position.y * pr.height, position.z));
		}

		// An orthographic ray starts on the near plane under the point and looks along the camera.
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.rotation * Vector3.forward);
		}

		public void CopyFrom(Camera other)
		{
			if (other == null) return;
			orthographic = other.orthographic; orthographicSize = other.orthographicSize;
			nearClipPlane = other.nearClipPlane;
			depth = other.depth; cullingMask = other.cullingMask; backgroundColor = other.backgroundColor;
			targetTexture = other.targetTexture; rect = other.rect;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
			transform.localScale = other.transform.localScale;
		}

		/// <summary>
		/// Draws nothing here, whereas Unity renders the camera's view into its target texture or
		/// the screen.
		/// </summary>
		public void Render() { }
	}

	public partial class Renderer : Component
	{
		Material mMaterial, mSharedMaterial;
		int mSortingLayerID;
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public int sortingLayerID { get { return mSortingLayerID; } set { mSortingLayerID = value; } }
		public Material sharedMaterial { get { return mSharedMaterial; } set { mSharedMaterial = value; } }

		// As in the engine, reading material gives this renderer its own copy of the shared one.
		public Material material
		{
			get
			{
				if (mMaterial == null && mSharedMaterial != null) { mMaterial = new Material(mSharedMaterial); mSharedMaterial = mMaterial; }
				return mMaterial;
			}
			set { mMaterial = value; mSharedMaterial = value; }
		}
	}

	public partial class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public partial class MeshRenderer : Renderer { }
	public partial class LineRenderer : Renderer { }
	public partial class TrailRenderer : Renderer { }
	public partial class ParticleSystemRenderer : Renderer { }

	public sealed partial class MeshFilter : Component { }

	public partial class Light : Behaviour { }
	public sealed partial class FlareLayer : Behaviour { }
	public sealed partial class GUILayer : Behaviour { }

	// Emission is not simulated: a system plays from Play until Stop, or until its duration and the
	// lifetime of its last particles have passed (scaled time) when it does not loop.
	public sealed partial class ParticleSystem : Component
	{
		bool mPlaying;
		float mStartedAt;

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool enableEmission { get; set; } = true;
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public float gravityModifier { get; set; }

		public bool isPlaying
		{
			get
			{
				if (mPlaying && !loop && Time.time - mStartedAt >= duration + startLifetime) mPlaying = false;
				return mPlaying;
			}
		}

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			if (!withChildren) return new[] { this };
			return GetComponentsInChildren<ParticleSystem>(true);
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				if (!p.mPlaying || !p.isPlaying) p.mStartedAt = Time.time;
				p.mPlaying = true;
			}
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) p.mPlaying = false; }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Simulate(float t) { Simulate(t, true, true); }
		public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (ParticleSystem p in Systems(withChildren)) p.mPlaying = false;
		}
	}

	public sealed partial class Sprite : Object
	{
		public Sprite() { }

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		/// <summary>
		/// Always false here, whereas Unity reports true for a sprite that has been packed into an
		/// atlas.
		/// </summary>
		public bool packed { get { return false; } }

		// The pivot is given as a fraction of the rect, as in the engine; it is kept in pixels.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s.texture = texture;
			s.rect = rect;
			s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.pixelsPerUnit = pixelsPerUnit;
			return s;
		}
	}

	// A shader is known by name; every name asked for is taken as present in the build.
	public sealed partial class Shader : Object
	{
		public static Shader Find(string name)
		{
			// Each call builds a new shader object, so two finds of one name give different
			// objects, and no name gives null as a shader missing from the build does in Unity.
			Shader s = new Shader();
			s.name = name;
			return s;
		}
	}

	// Properties are kept by name. Each write replaces the table, so a copy made by Instantiate
	// (which shares the tables) and its original part on their first change.
	public partial class Material : Object
	{
		Dictionary<string, float> mFloats = new Dictionary<string, float>();
		Dictionary<string, Color> mColors = new Dictionary<string, Color>();
		Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; name = source.name; CopyPropertiesFromMaterial(source); }

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		static Dictionary<string, T> With<T>(Dictionary<string, T> table, string name, T value)
		{
			Dictionary<string, T> d = new Dictionary<string, T>(table);
			d[name] = value;
			return d;
		}

		public void SetFloat(string name, float value) { mFloats = With(mFloats, name, value); }
		public void SetColor(string name, Color value) { mColors = With(mColors, name, value); }
		public Color GetColor(string name) { Color v; return mColors.TryGetValue(name, out v) ? v : Color.white; }
		public void SetTexture(string name, Texture value) { mTextures = With(mTextures, name, value); }
		public Texture GetTexture(string name) { Texture v; return mTextures.TryGetValue(name, out v) ? v : null; }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			if (mat == null) return;
			mFloats = new Dictionary<string, float>(mat.mFloats);
			mColors = new Dictionary<string, Color>(mat.mColors);
			mTextures = new Dictionary<string, Texture>(mat.mTextures);
		}
	}

	public partial class RenderTexture : Texture
	{
		static readonly List<RenderTexture> sPool = new List<RenderTexture>();
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			mWidth = width; mHeight = height; this.depth = depth; this.format = format;
		}

		public static RenderTexture active { get; set; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public void Release() { }

		// Temporary textures are reused when a released one of the same size and format is free.
		public static RenderTexture GetTemporary(int width, int height) { return GetTemporary(width, height, 0, RenderTextureFormat.Default); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
		{
			lock (sPool)
			{
				for (int i = 0; i < sPool.Count; i++)
				{
					RenderTexture t = sPool[i];
					if (t != null && t.width == width && t.height == height && t.depth == depthBuffer && t.format == format) { sPool.RemoveAt(i); return t; }
				}
			}
			return new RenderTexture(width, height, depthBuffer, format);
		}
		internal static void ClearPool() { lock (sPool) sPool.Clear(); }
		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (temp == null) return;
			lock (sPool) if (!sPool.Contains(temp)) sPool.Add(temp);
		}
	}

	public sealed partial class Graphics
	{
		/// <summary>
		/// All Blit overloads copy nothing here, so dest keeps whatever it held, whereas Unity
		/// draws source into dest, through the material when one is given.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void Blit(Texture source, Material mat) { }
	}

	public sealed partial class GL
	{
		/// <summary>
		/// Does nothing here, whereas Unity passes the event id to native rendering plugins on the
		/// render thread.
		/// </summary>
		public static void IssuePluginEvent(int eventID) { }
	}

	public sealed partial class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		/// <summary>
		/// Draws nothing here, whereas Unity draws the outline in the scene view using the current
		/// Gizmos.color.
		/// </summary>
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public sealed partial class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}
}
