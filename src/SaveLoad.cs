/*
 * Loads and saves one SaveData object as XML. Load never throws: a missing, unreadable or empty
 * file gives a fresh SaveData, with a warning logged when reading threw. Save creates the folder
 * and overwrites the file, and lets its exceptions through.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Keeps the SaveData as XML in persistentDataPath/SaveData.xml.
/// </summary>
public static class SaveLoad
{
	public const string FILE_NAME = "SaveData.xml";

	public static string GetFilePath()
	{
		return Path.Combine(Application.persistentDataPath, FILE_NAME);
	}

	public static SaveData Load()
	{
		string sPath = GetFilePath();

		if (File.Exists(sPath))
		{
			try
			{
				using (FileStream fs = File.OpenRead(sPath))
				{
					SaveData data = new XmlSerializer(typeof(SaveData)).Deserialize(fs) as SaveData;
					if (data != null)
					{
						return data;
					}
				}
			}
			catch (System.Exception e)
			{
				Debug.LogWarning("Unable to read " + sPath + " : " + e.Message);
			}
		}

		return new SaveData();
	}

	public static void Save(SaveData data)
	{
		string sPath = GetFilePath();

		Directory.CreateDirectory(Path.GetDirectoryName(sPath));
		using (FileStream fs = File.Create(sPath))
		{
			new XmlSerializer(typeof(SaveData)).Serialize(fs, data);
		}
	}
}
