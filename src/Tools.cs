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

	public static Vector2 GetTouchPosition(Vector2 vScreenPos, bool bConvert)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public static float ConvertWidthToIPhoneResolution(float fWidth)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public static bool FindStartElement(string sName, ref XmlReader xr)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public static void DeletePackedSprite(ref PackedSprite ps)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public static void DeleteNetworkedPackedSprite(ref PackedSprite ps)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public static void SetSpriteLoadedTexture(Sprite spr, string sTexName)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public static void RescaleCamera(float fWidth, float fHeight)
	{
		throw new System.NotImplementedException("issue Facebook");
	}
}
