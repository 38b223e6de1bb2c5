// Part of the stand-in for the sprite/UI library: UIManager (this game's customised one), keeping the UI cameras and the input remap callback.
using System.Collections.Generic;
using UnityEngine;

public class UIManager : MonoBehaviour
{
	public delegate Vector3 RemapInputPositionDelegateByCamera(Vector3 pos, int camId);

	public RemapInputPositionDelegateByCamera m_cbkRemapPositionByCamera;
	public bool m_bUseRemapByCamera = false;
	public List<Camera> uiCameras = new List<Camera>();
	public List<int> rayMasks = new List<int>();
	public List<float> rayDepths = new List<float>();

	static UIManager s_instance;

	// The scene's UIManager; one is created when the scene has none.
	public static UIManager instance
	{
		get
		{
			if (s_instance == null)
			{
				Object[] found = FindObjectsOfType(typeof(UIManager));
				s_instance = found.Length > 0 ? (UIManager)found[0] : new GameObject("UIManager").AddComponent<UIManager>();
			}
			return s_instance;
		}
	}

	// Inserts the camera at index (clamped), with its layer mask and ray depth.
	public void AddCamera(Camera cam, int mask, float depth, int index)
	{
		index = Mathf.Clamp(index, 0, uiCameras.Count);
		uiCameras.Insert(index, cam);
		rayMasks.Insert(index, mask);
		rayDepths.Insert(index, depth);
	}
}
