using UnityEngine;

using System.IO;

using UnityEngine.SceneManagement;

using UnityEngine.UI;

/// <summary>
/// One entry of the map list: shows its folder's name, and its button plays that map.
/// </summary>
public class MapObject : MonoBehaviour
{
	public string Directory;

	public Text MapName;

	public string MapScene = "Map";

	private void Start()
	{
		MapName.text = Path.GetFileName(Directory);
	}

	/// <summary>
	/// Called by the entry's button. MapBuilder reads the map's name from "CurrentMap".
	/// </summary>
	public void PlayMap()
	{
		PlayerPrefs.SetString("CurrentMap", Path.GetFileName(Directory));
		SceneManager.LoadScene(MapScene);
	}
}
