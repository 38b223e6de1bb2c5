using System.Xml;
using UnityEngine;

public static class Tools
{
	/// <summary>
	/// A text file of the Resources folder, or string.Empty. bHasBOM tells whether the text starts
	/// with a byte-order mark that the caller must drop.
	/// </summary>
	public static string LoadTextFile(string sPath, string sExt, ref bool bHasBOM)
	{
		bHasBOM = false;
		TextAsset asset = Resources.Load(sPath) as TextAsset;
		if (asset == null || asset.text == null)
		{
			return string.Empty;
		}

		string sText = asset.text;
		bHasBOM = sText.Length > 0 && sText[0] == '\uFEFF';
		return sText;
	}

	/// <summary>
	/// The encrypted files (External/Langs, External/Settings) are not shipped and have no decoder.
	/// </summary>
	public static string LoadEncryptedTextFile(string sPath)
	{
		return string.Empty;
	}

	public static bool ReadBool(string sValue)
	{
		return ReadBool(sValue, false);
	}

	public static bool ReadBool(string sValue, bool bDefault)
	{
		bool bValue;
		if (sValue != null && bool.TryParse(sValue.Trim(), out bValue))
		{
			return bValue;
		}
		return bDefault;
	}

	/// <summary>
	/// Decodes "textId#%TAG%;value#%TAG2%;value2": the text of textId with each tag replaced by its
	/// value, itself translated when it is a "str_" text id.
	/// </summary>
	public static string DecodeText(string sEncoded)
	{
		LangManager lang = LangManager.GetInstance();
		string[] sPartArray = sEncoded.Split('#');
		string sText = lang.GetString(sPartArray[0]);

		for (int i = 1; i < sPartArray.Length; ++i)
		{
			int nSep = sPartArray[i].IndexOf(';');
			if (nSep < 0)
			{
				continue;
			}

			string sTag = sPartArray[i].Substring(0, nSep);
			string sValue = sPartArray[i].Substring(nSep + 1);
			if (sValue.StartsWith("str_"))
			{
				sValue = lang.GetString(sValue);
			}
			sText = sText.Replace(sTag, sValue);
		}

		return sText;
	}

	/// <summary>
	/// Puts child under parent, keeping its local position and scale.
	/// </summary>
	public static void SetParentCamera(GameObject child, GameObject parent)
	{
		Vector3 vLocalPos = child.transform.localPosition;
		Vector3 vLocalScale = child.transform.localScale;

		child.transform.parent = parent.transform;
		child.transform.localPosition = vLocalPos;
		child.transform.localScale = vLocalScale;
	}

	public static string GetForceTextFromDifficulty(GameDifficulty Diff)
	{
		string sId = "str_grade_easy";
		switch (Diff)
		{
		case GameDifficulty.GDiff_Medium:
			sId = "str_grade_medium";
			break;
		case GameDifficulty.GDiff_Hard:
			sId = "str_grade_hard";
			break;
		}
		return LangManager.GetInstance().GetString(sId);
	}

	/// <summary>
	/// The mouse position in the game's screen size (SuperCamera.ScreenSize).
	/// </summary>
	public static Vector3 GetMousePosition()
	{
		Vector3 vPos = Input.mousePosition;
		vPos.x = vPos.x * SuperCamera.ScreenSize.width / Screen.width;
		vPos.y = vPos.y * SuperCamera.ScreenSize.height / Screen.height;
		return vPos;
	}

	public static float GetSuperCameraScreenWidth()
	{
		return SuperCamera.ScreenSize.width;
	}

	public static float GetSuperCameraScreenHeight()
	{
		return SuperCamera.ScreenSize.height;
	}

	/// <summary>
	/// A screen position in the game's view, from its centre; bConvert first scales it from the
	/// screen to the game's screen size (SuperCamera.ScreenSize).
	/// </summary>
	public static Vector2 GetTouchPosition(Vector2 vScreenPos, bool bConvert)
	{
		Vector2 vPos = vScreenPos;
		if (bConvert)
		{
			vPos.x = vScreenPos.x * SuperCamera.ScreenSize.width / Screen.width;
			vPos.y = vScreenPos.y * SuperCamera.ScreenSize.height / Screen.height;
		}
		return new Vector2(vPos.x - SuperCamera.ScreenSize.width / 2, vPos.y - SuperCamera.ScreenSize.height / 2);
	}

	/// <summary>
	/// A width of the game's screen size in the screen's.
	/// </summary>
	public static float ConvertWidthToIPhoneResolution(float fWidth)
	{
		return fWidth * Screen.width / SuperCamera.ScreenSize.width;
	}

	/// <summary>
	/// Reads on to the next element named sName (any case); false at the end of the text.
	/// </summary>
	public static bool FindStartElement(string sName, ref XmlReader xr)
	{
		while (xr.Read())
		{
			if (xr.NodeType == XmlNodeType.Element && string.Compare(xr.Name, sName, true) == 0)
			{
				return true;
			}
		}
		return false;
	}

	public static void DeletePackedSprite(ref PackedSprite ps)
	{
		if (ps != null)
		{
			Object.Destroy(ps.gameObject);
		}
		ps = null;
	}

	public static void DeleteNetworkedPackedSprite(ref PackedSprite ps)
	{
		if (ps != null)
		{
			Network.Destroy(ps.gameObject);
		}
		ps = null;
	}

	/// <summary>
	/// Gives the sprite the texture of that name from the Resources folder.
	/// </summary>
	public static void SetSpriteLoadedTexture(Sprite spr, string sTexName)
	{
		spr.SetTexture(Resources.Load(sTexName, typeof(Texture2D)) as Texture2D);
	}

	/// <summary>
	/// The cameras that draw into a fWidth x fHeight texture show the whole game screen
	/// (SuperCamera.ScreenSize): 1024 x 768 into 960 x 720 gives an orthographic size of 384.
	/// </summary>
	public static void RescaleCamera(float fWidth, float fHeight)
	{
		float fScale = Mathf.Max(SuperCamera.ScreenSize.width / fWidth, SuperCamera.ScreenSize.height / fHeight);
		foreach (Camera cam in Object.FindObjectsOfType(typeof(Camera)))
		{
			if (cam.targetTexture != null)
			{
				cam.orthographicSize = fHeight * 0.5f * fScale;
			}
		}
	}
}
