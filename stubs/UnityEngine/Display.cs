// Stand-in for the Unity engine: a renderer stand-in. Nothing is drawn; cameras, renderers, materials,
// texts, lights, particles, animations, GUI labels, the screen and the quality settings keep the state
// that the scripts set and read, and the start program prints it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2 }
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class Shader : Object { }
	public class Texture2D : Object { }

	public class Material : Object
	{
		[SerializeField] Shader m_Shader;
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		Material() { }
		public Material(Material source)
		{
			m_Name = source.m_Name;
			m_Shader = source.m_Shader;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
		}

		public Shader shader
		{
			get { return m_Shader ?? (m_Shader = (Shader)Resources.Placeholder(typeof(Shader), "Diffuse")); }
			set { m_Shader = value; }
		}
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float f; return floats.TryGetValue(propertyName, out f) ? f : 0; }
		public bool HasProperty(string propertyName) { return colors.ContainsKey(propertyName) || floats.ContainsKey(propertyName); }
	}

	/// <summary>Reading material gives this renderer its own copy, as the engine does.</summary>
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material m_Material;
		bool ownCopy;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; ownCopy = false; } }
		public Material material
		{
			get
			{
				Check();
				if (m_Material is null) m_Material = (Material)Resources.Placeholder(typeof(Material), "Default-Diffuse");
				if (!ownCopy) { m_Material = new Material(m_Material); ownCopy = true; }
				return m_Material;
			}
			set { Check(); m_Material = value; ownCopy = false; }
		}
	}

	public class MeshFilter : Component { }

	public class TextMesh : Component
	{
		[SerializeField] string m_Text = "";
		public string text { get { Check(); return m_Text; } set { Check(); m_Text = value; } }
	}

	public class Light : Behaviour { }

	/// <summary>Alive for its duration of game time after it wakes.</summary>
	public class ParticleSystem : Component
	{
		[SerializeField] float m_Duration = 1;
		float startTime;
		public float duration { get { return m_Duration; } set { m_Duration = value; } }
		internal override void OnEngineAwake() { startTime = Time.time; }
		public bool IsAlive() { Check(); return Time.time - startTime < m_Duration; }
	}

	public class AnimationState
	{
		public string name { get; internal set; }
		public float speed = 1;
		public float time;
		public WrapMode wrapMode;
	}

	/// <summary>Holds a state for each named clip; playing keeps no time of its own.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		[SerializeField] string[] m_Clips = new string[0];
		List<AnimationState> states;

		public string[] clips { get { return m_Clips; } set { m_Clips = value; states = null; } }
		public bool isPlaying { get; private set; }

		List<AnimationState> States
		{
			get { return states ?? (states = new List<AnimationState>(Array.ConvertAll(m_Clips, n => new AnimationState { name = n }))); }
		}

		public AnimationState this[string name] { get { return States.Find(s => s.name == name); } }
		public IEnumerator GetEnumerator() { Check(); return States.GetEnumerator(); }
		public bool Play() { Check(); isPlaying = States.Count > 0; return isPlaying; }
		public void Stop() { Check(); isPlaying = false; }
		public void Rewind() { Check(); foreach (AnimationState s in States) s.time = 0; }
	}

	public class Camera : Behaviour
	{
		[SerializeField] Rect m_Rect = new Rect(0, 0, 1, 1);
		[SerializeField] float m_FieldOfView = 60;
		[SerializeField] RenderingPath m_RenderingPath = RenderingPath.UsePlayerSettings;

		public Rect rect { get { Check(); return m_Rect; } set { Check(); m_Rect = value; } }
		public float fov { get { Check(); return m_FieldOfView; } set { Check(); m_FieldOfView = value; } }
		public RenderingPath renderingPath { get { Check(); return m_RenderingPath; } set { Check(); m_RenderingPath = value; } }

		public static Camera main
		{
			get
			{
				foreach (GameObject g in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = g.GetComponent<Camera>();
					if (c is not null && c.Enabled) return c;
				}
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }

		float HalfHeight(float depth) { return (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * depth; }
		float PixelWidth { get { return m_Rect.width * Screen.width; } }
		float PixelHeight { get { return m_Rect.height * Screen.height; } }

		/// <summary>A pixel of this camera's part of the screen, at depth z in front of it, in the world.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Transform t = transform;
			Quaternion r = t.rotation;
			float nx = (p.x - m_Rect.x * Screen.width) / PixelWidth * 2 - 1;
			float ny = (p.y - m_Rect.y * Screen.height) / PixelHeight * 2 - 1;
			float h = HalfHeight(p.z), w = h * PixelWidth / PixelHeight;
			return t.position + r * new Vector3(nx * w, ny * h, p.z);
		}

		/// <summary>Where a world point shows on the screen, in pixels, with its depth in front of the camera as z.</summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (p - t.position);
			if (Mathf.Abs(local.z) < 1e-6f) return new Vector3(0, 0, 0);
			float h = HalfHeight(local.z), w = h * PixelWidth / PixelHeight;
			return new Vector3(m_Rect.x * Screen.width + (local.x / w + 1) * 0.5f * PixelWidth,
				m_Rect.y * Screen.height + (local.y / h + 1) * 0.5f * PixelHeight, local.z);
		}
	}

	[Serializable]
	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	[Serializable]
	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		internal static readonly List<string> labels = new List<string>();

		/// <summary>The labels drawn in the last frame's OnGUI.</summary>
		public static string[] LastFrameLabels { get { return labels.ToArray(); } }

		public static void Label(Rect position, string text, GUIStyle style) { labels.Add(text); }
	}

	public struct Resolution
	{
		public int width, height;
	}

	public static class Screen
	{
		static readonly int[,] sizes = { { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1920, 1080 } };
		public static int width { get; private set; }
		public static int height { get; private set; }
		public static bool fullScreen { get; set; }
		public static bool lockCursor { get; set; }

		public static Resolution[] resolutions
		{
			get
			{
				Resolution[] all = new Resolution[sizes.GetLength(0)];
				for (int i = 0; i < all.Length; i++) all[i] = new Resolution { width = sizes[i, 0], height = sizes[i, 1] };
				return all;
			}
		}

		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		internal static void Reset() { SetResolution(1280, 720, false); lockCursor = false; }
		static Screen() { Reset(); }
	}

	public static class QualitySettings
	{
		static int level;
		public static int antiAliasing { get; set; }
		public static int masterTextureLimit { get; set; }
		public static int GetQualityLevel() { return level; }
		internal static void Reset() { level = 3; antiAliasing = 2; masterTextureLimit = 0; }
		static QualitySettings() { Reset(); }
	}

	public static class Profiler
	{
		public static bool enabled { get; set; }
		public static bool enableBinaryLog { get; set; }
		public static string logFile { get; set; }
	}
}
