/*
 * Shows every secondary camera's output on one render texture of m_fWidth by m_fHeight, displayed
 * on the RenderPlane sprite, and converts input positions between that texture and the real
 * screen. CheckResolution picks the mode: with render-texture support it rescans cameras once
 * Start has set m_bLoaded, otherwise it loads the FacebookCamera scene additively. The static
 * camera and texture fields are shared by the static helpers. RemapScreenPos, ScanCameras and
 * GetFacebookProfil therefore need Awake, and for the texture Start, to have run. FacebookProfil
 * fills a photo sprite and a name label when they are assigned.
 */
using UnityEngine;

public class FacebookProfil : MonoBehaviour
{
	public Sprite m_Photo;
	public SpriteText m_stName;

	// Use this for initialization
	void Start ()
	{

	}

	public void SetPicture(Texture2D Pic)
	{
		if ( m_Photo != null )
		{
			m_Photo.SetTexture(Pic);
		}
	}

	public void SetName(string sName)
	{
		if ( m_stName != null )
		{
			m_stName.Text = sName;	
		}
	}
}

public class FacebookScreen : MonoBehaviour
{
	private const float Y_BORDER_SIZE = 0;
	public static float m_fWidth = 960;
	public static float m_fHeight = 720;
	public static bool m_bLoaded = false;

	public Sprite m_sprRender;
	private static RenderTexture m_txGameScreen = null;
	private static Camera m_Camera = null;

	public static bool m_bResolutionError = false;
	private static bool m_bRenderToTextureMode = false;
	public static Resolution ScreenSize = GetScreenSize();

	public FacebookProfil m_FaceBookProfil;

	// Use this for initialization
	void Awake()
	{
		Debug.Log("* FacebookCamera Awake()");
		DontDestroyOnLoad(this);
		m_Camera = GetComponent<Camera>();
	}

	void Start()
	{
		Debug.Log("* FacebookCamera Start()");
		// The texture has a 24-bit depth buffer and is 960x720 unless the static sizes change
		// before Start runs.
		m_txGameScreen = new RenderTexture((int)m_fWidth, (int)m_fHeight, 24);
		m_txGameScreen.filterMode = FilterMode.Bilinear;

		GameObject goRenderPlane = GameObject.Find("RenderPlane");
		if ( goRenderPlane != null )
		{
			Debug.Log("* FacebookScreen Applying Texture");
			m_sprRender = goRenderPlane.GetComponent<Sprite>();
			m_sprRender.renderer.material.mainTexture = m_txGameScreen;
			m_sprRender.SetSize(m_fWidth, m_fHeight);
			m_sprRender.SetUVs(new Rect(0, 0, 1, 1));
			DontDestroyOnLoad(goRenderPlane);
		}

		Debug.Log("* FacebookScreen ScanCameras()");
		ScanCameras();

		GameObject goWall = GameObject.Find("Wall");
		if ( goWall != null )
		{
			Debug.Log("* FacebookScreen Init Wall");
			DontDestroyOnLoad(goWall);
			Sprite spr = goWall.GetComponent<Sprite>();
			// The wall overshoots the screen by 4 pixels. Its UVs are screen size over texture
			// size so texels keep their scale; a 1280x800 screen on a 256x256 texture gives UV
			// width 5 and height 3.125.
			spr.SetSize(Screen.width + 4, Screen.height + 4);
			spr.SetUVs(new Rect(0, 0, (float)Screen.width / (float)spr.renderer.material.mainTexture.width, (float)Screen.height / (float)spr.renderer.material.mainTexture.height));
		}

		Debug.Log ("* FacebookScreen OK, End Start");
		m_bLoaded = true;
	}

	/// <summary>
	/// Maps texture pixels onto the displayed plane by scaling by plane size over texture size,
	/// then adding the plane position. For example, x 480 on a 1920-wide plane at x 0 gives 960.
	/// Outside render-to-texture mode the input is returned unchanged.
	/// </summary>
	public static Vector2 RemapScreenPos(Vector2 v2Pos)
	{
		Vector2 v2NewPos = v2Pos;
		if ( m_bRenderToTextureMode )
		{
			FacebookScreen fs = m_Camera.gameObject.GetComponent<FacebookScreen>();
			v2NewPos.x *=fs.m_sprRender.width / m_fWidth;
			v2NewPos.y *=fs.m_sprRender.height / m_fHeight;

			v2NewPos.x +=(fs.m_sprRender.transform.position.x);
			v2NewPos.y +=(fs.m_sprRender.transform.position.y);
		}
		return v2NewPos;
	}

	/// <summary>
	/// Does the reverse for camera 0, and is used by the UI manager through ScanCameras. It removes
	/// the margin that centres the plane, then scales to texture pixels. For example, a 1280-wide
	/// screen with a 960-wide plane subtracts 160. Other camera ids pass through.
	/// </summary>
	private Vector3 GetMousePosition(Vector3 vPos, int nCamId)
	{
		if ( nCamId == 0 )
		{
			vPos.x -= (Screen.width - m_sprRender.width) * 0.5f;
			vPos.y -= (Screen.height - m_sprRender.height) * 0.5f;

			vPos.x *= m_fWidth / m_sprRender.width;
			vPos.y *= m_fHeight / m_sprRender.height;
		}
		return vPos;
	}

	public static void ScanCameras()
	{
		float fRatio = (float)Screen.width / (float)Screen.height;
		// A 16:9 screen gives 1.778 / 1.333 ≈ 1.333, widening each redirected camera by that
		// factor.
		float xRatio = fRatio / (1024.0f / 768.0f);
		foreach (Camera cam in FindObjectsOfType(typeof(Camera)))
		{
			if ( cam != m_Camera )
			{
				// Only cameras without a target texture are redirected, so a rescan leaves earlier
				// ones alone. Sprites and panel skins under each redirected camera then refresh
				// their camera setup.
				if ( cam.targetTexture == null )
				{
					cam.targetTexture = m_txGameScreen;
					cam.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
					cam.transform.localScale = new Vector3(xRatio, 1, 1);

					SpriteRoot[] srs = cam.GetComponentsInChildren<SpriteRoot>(true);
					foreach (SpriteRoot sr in srs)
					{
						sr.SetCamera();
					}

					PanelSkin[] skins = cam.GetComponentsInChildren<PanelSkin>(true);
					foreach (PanelSkin skin in skins)
					{
						skin.Skin();
					}
				}
			}
		}
		Tools.RescaleCamera(m_fWidth, m_fHeight);
		FacebookScreen fs = m_Camera.gameObject.GetComponent<FacebookScreen>();
		UIManager.instance.m_cbkRemapPositionByCamera = new UIManager.RemapInputPositionDelegateByCamera(fs.GetMousePosition);
		// Registers this camera on layer 9 with unlimited ray distance.
		UIManager.instance.AddCamera(m_Camera, 1 << 9, Mathf.Infinity, 1);
		UIManager.instance.m_bUseRemapByCamera = true;
	}

	public static void CheckResolution()
	{
		Debug.Log("#### CheckResolution : " + SystemInfo.supportsRenderTextures + " ## " + m_bLoaded);
		// GetScreenSize always returns 1024x768, not the real screen size.
		ScreenSize = GetScreenSize();
		if ( SystemInfo.supportsRenderTextures )
		{
			m_bRenderToTextureMode = true;
			// m_bLoaded is set only at the end of Start.
			if (m_bLoaded)
			{
				ScanCameras();
			}
			else
			{
				Debug.Log("+++++++++++++++BEFORE LoadLevelAdditive+++++++++++++++++++++++++++++++++++++++++++++");
				Application.LoadLevelAdditive("FacebookCamera");
				Debug.Log("+++++++++++++++AFTER LoadLevelAdditive+++++++++++++++++++++++++++++++++++++++++++++");
			}
		}
		else
		{
			Debug.Log("##############NO RENDER TO TEXTURE############################################");
			m_bRenderToTextureMode = false;
		}
	}

	public static Resolution GetScreenSize()
	{
		return new Resolution(){width= 1024, height = 768};
	}

	public static FacebookProfil GetFacebookProfil()
	{
		FacebookScreen fs = m_Camera.gameObject.GetComponent<FacebookScreen>();
		if ( fs != null )
		{
			return fs.m_FaceBookProfil;
		}
		return null;
	}
}
