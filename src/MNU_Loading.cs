using UnityEngine;

/// <summary>
/// The Loading scene: loads the scene that the previous screen named in GameSingleton.sNextScene.
/// </summary>
public class MNU_Loading : MonoBehaviour
{
	private void Start(){
		GameSingleton.Instance.LoadScene(GameSingleton.Instance.sNextScene);
	}
}
