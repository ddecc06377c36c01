/*
 * At start, creates the game's folder under the persistent data path and its Maps and Mods
 * subfolders if they are missing.
 */
using UnityEngine;

using System.IO;

public class FileSetup : MonoBehaviour
{
	private void Start()
	{
		if (!Directory.Exists(Application.persistentDataPath + "/GoreBox"))
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/GoreBox");
		}
		if (!Directory.Exists(Application.persistentDataPath + "/GoreBox/Maps"))
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/GoreBox/Maps");
		}
		if (!Directory.Exists(Application.persistentDataPath + "/GoreBox/Mods"))
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/GoreBox/Mods");
		}
	}
}
