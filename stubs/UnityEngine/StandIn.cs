// Part of the stand-in for the Unity engine: StandIn, the host's side (the only API that is not Unity's).
using System;
using System.IO;

namespace UnityEngine
{
	public static class StandIn
	{
		static string s_resourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");

		// The builder runs when the scene is loaded; Awake of what it creates waits until it returns (the scene is then complete).
		public static void RegisterScene(string name, Action build) { Engine.s_scenes[name] = build; }

		// Resources.Load(path) returns it. A GameObject or component (its whole tree) becomes an asset, as by MakePrefab.
		public static void RegisterResource(string path, Object asset)
		{
			Engine.s_resources[path] = asset;
			GameObject go = asset as GameObject ?? (asset is Component ? ((Component)asset).gameObject : null);
			if (go != null) MakePrefab(go.transform.root.gameObject);
		}

		// Takes go's tree out of the scene: an asset that gets no messages, is not found by Find/FindObjectsOfType and
		// survives loads; Instantiate(go) gives live scene clones. Returns go.
		public static GameObject MakePrefab(GameObject go)
		{
			if (go == null) return go;
			Transform parent = go.transform.parent;
			if (parent != null && !parent.gameObject.m_asset) go.transform.parent = null;
			MarkAsset(go);
			return go;
		}

		static void MarkAsset(GameObject go)
		{
			go.m_asset = true;
			Engine.StopCoroutines(go);
			foreach (Transform child in go.transform.m_children) MarkAsset(child.gameObject);
		}

		public static string ResourcesFolder { get { return s_resourcesFolder; } set { s_resourcesFolder = value; } }

		// Application.LoadLevel(name), then the pending load runs at once.
		public static void LoadScene(string name)
		{
			Application.LoadLevel(name);
			Engine.EndOfFrame();
		}

		public static string LoadedScene { get { return Engine.s_loadedLevel; } }

		public static void Frame() { Engine.Frame(); }
		public static void StartPending() { Engine.StartPending(); }
		public static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }

		// Input for the next frame.
		public static void SetMouse(Vector3 position, bool down, bool held, bool up) { Input.SetMouse(position, down, held, up); }
		public static void SetKey(KeyCode key) { Input.SetKey(key); }
		public static void SetButton(string name, bool down, bool held, bool up) { Input.SetButton(name, down, held, up); }
		public static void SetAxis(string name, float value) { Input.SetAxis(name, value); }

		// The start option: a web player (Application.platform) is served by FacebookPage and ScoreServer. Reset keeps it.
		public static RuntimePlatform Platform { get { return Application.s_platform; } set { Application.s_platform = value; } }

		public static bool QuitRequested { get { return Engine.s_quit; } }

		// Destroys every object (kept ones and prefabs too), clears scenes, resources, input and network state,
		// Time back to 0, quit flag off. PlayerPrefs are read again from their file; ResourcesFolder stays.
		public static void Reset() { Engine.Reset(); }
	}
}
