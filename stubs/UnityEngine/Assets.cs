// Part of the stand-in for the Unity engine: art and sound placeholders (textures, material, renderer, camera, collider, audio).
using System;

namespace UnityEngine
{
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public partial class Texture : Object
	{
		int m_Width, m_Height;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	// Blank: pixels read as clear unless set.
	public partial class Texture2D : Texture
	{
		Color[] m_pixels;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		public Color GetPixel(int x, int y)
		{
			if (m_pixels == null || width <= 0 || height <= 0) return Color.clear;
			x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1);
			return m_pixels[y * width + x];
		}
		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= width || y >= height) return;
			if (m_pixels == null) m_pixels = new Color[width * height];
			m_pixels[y * width + x] = color;
		}
		public void Apply() { }
	}

	public partial class RenderTexture : Texture
	{
		public int depth;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
	}

	public partial class Material : Object
	{
		public Texture mainTexture;
		public Material() { }
		public Material(Material source) { if (source != null) { mainTexture = source.mainTexture; name = source.name; } }
	}

	// No drawing. `material` gives this renderer its own copy of its material on first use, as in Unity.
	public partial class Renderer : Component
	{
		bool m_Enabled = true;
		Material m_Material;
		[NonSerialized] bool m_ownMaterial;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_ownMaterial = false; } }
		public Material material
		{
			get
			{
				if (!m_ownMaterial)
				{
					m_Material = new Material(m_Material);
					m_Material.name += " (Instance)";
					m_ownMaterial = true;
				}
				return m_Material;
			}
			set { m_Material = value; m_ownMaterial = true; }
		}
	}

	public partial class Camera : Behaviour
	{
		public RenderTexture targetTexture;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public bool orthographic;
		public float orthographicSize = 100f;
		public float depth;
		public int cullingMask = -1;

		// There are no tags: the main camera is the enabled camera named "Main Camera", else the first enabled one.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera cam in Object.FindObjectsOfType(typeof(Camera)))
				{
					if (!cam.enabled) continue;
					if (cam.name == "Main Camera") return cam;
					if (first == null) first = cam;
				}
				return first;
			}
		}
		public static Camera mainCamera { get { return main; } }
	}

	public partial class Collider : Component
	{
		bool m_Enabled = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger;
	}

	public partial class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center = Vector3.zero;
	}

	// A blank clip of a placeholder length.
	public partial class AudioClip : Object
	{
		internal float m_length = 1f;
		public float length { get { return m_length; } }
		public bool isReadyToPlay { get { return true; } }
	}

	// No sound: only the state. Playing lasts from Play until Stop, or until the clip's length has passed (unless it loops).
	public partial class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public bool ignoreListenerVolume;
		[NonSerialized] bool m_playing;
		[NonSerialized] double m_startTime;

		public bool isPlaying
		{
			get { return m_playing && clip != null && (loop || Engine.s_time < m_startTime + clip.length - 1e-9); }
		}

		public void Play()
		{
			if (clip == null) { m_playing = false; return; }
			m_playing = true;
			m_startTime = Engine.s_time;
		}
		public void Stop() { m_playing = false; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }

		internal override void OnAwake() { if (playOnAwake && clip != null) Play(); }
	}
}
