// Part of the stand-in for the Unity engine: Resources, TextAsset, AssetBundle and WWW (local files only).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public partial class Resources
	{
		static readonly Dictionary<string, TextAsset> s_texts = new Dictionary<string, TextAsset>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		// What the host registered under the path (a prefab's component when a component type is asked),
		// else path.txt or path.xml under the Resources folder as a TextAsset; null when absent.
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			Type type = systemTypeInstance ?? typeof(Object);
			Object asset;
			if (Engine.s_resources.TryGetValue(path, out asset) && asset != null)
			{
				if (type.IsInstanceOfType(asset)) return asset;
				GameObject go = asset as GameObject ?? (asset is Component ? ((Component)asset).gameObject : null);
				if (go == null) return null;
				if (typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
				return type.IsInstanceOfType(go) ? go : null;
			}
			if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (string ext in new string[] { ".txt", ".xml" })
			{
				string file = Path.Combine(StandIn.ResourcesFolder, path + ext);
				if (!File.Exists(file)) continue;
				TextAsset text;
				if (!s_texts.TryGetValue(file, out text))
				{
					text = new TextAsset(File.ReadAllText(file), File.ReadAllBytes(file));
					text.name = Path.GetFileNameWithoutExtension(file);
					s_texts[file] = text;
				}
				return text;
			}
			return null;
		}

		// Every object, assets and inactive ones included; the array has the asked element type.
		public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.FindObjects(type, true); }

		internal static void ResetState() { s_texts.Clear(); }
	}

	public partial class TextAsset : Object
	{
		readonly string m_text;
		readonly byte[] m_bytes;

		public TextAsset() : this("") { }
		public TextAsset(string text) : this(text, Encoding.UTF8.GetBytes(text ?? "")) { }
		internal TextAsset(string text, byte[] bytes) { m_text = text ?? ""; m_bytes = bytes; }

		public string text { get { return m_text; } }
		public byte[] bytes { get { return m_bytes; } }
		public override string ToString() { return m_text; }
	}

	// A blank placeholder: it holds no asset.
	public partial class AssetBundle : Object
	{
		public Object mainAsset { get { return null; } }
		public Object Load(string name) { return null; }
		public Object Load(string name, Type type) { return null; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	// Reads a local file (a path or a file:// URL) at once, or the score server's answer; anything else completes with an error.
	public partial class WWW : IDisposable
	{
		readonly string m_url;
		readonly byte[] m_bytes;
		readonly string m_error;
		AudioClip m_clip;
		AssetBundle m_bundle;

		public WWW(string url)
		{
			m_url = url ?? "";
			string path = m_url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(m_url.Substring(7)) : m_url;
			if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1);	// file:///C:/...
			string sServed = ScoreServer.Answer(m_url);
			if (sServed != null)
				m_bytes = Encoding.UTF8.GetBytes(sServed);
			else if (m_url.Contains("://") && !m_url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				m_error = "StandIn: no network access, cannot fetch " + m_url;
			else if (!File.Exists(path))
				m_error = "Couldn't open file " + path;
			else
				m_bytes = File.ReadAllBytes(path);
		}

		public string url { get { return m_url; } }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string error { get { return m_error; } }
		public byte[] bytes { get { return m_bytes ?? new byte[0]; } }
		public int size { get { return m_bytes == null ? 0 : m_bytes.Length; } }
		public string text
		{
			get
			{
				if (m_bytes == null) return "";
				using (StreamReader reader = new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true)) return reader.ReadToEnd();
			}
		}

		// Placeholders, readable at once.
		public AudioClip audioClip { get { return GetAudioClip(true); } }
		public AudioClip GetAudioClip(bool threeD)
		{
			if (m_clip == null) { m_clip = new AudioClip(); m_clip.name = Path.GetFileNameWithoutExtension(m_url); }
			return m_clip;
		}
		public AssetBundle assetBundle
		{
			get
			{
				if (m_bundle == null) { m_bundle = new AssetBundle(); m_bundle.name = Path.GetFileNameWithoutExtension(m_url); }
				return m_bundle;
			}
		}
		public void LoadImageIntoTexture(Texture2D tex) { }

		public void Dispose() { }
	}
}
