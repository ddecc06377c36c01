using UnityEngine;

using System.Collections.Generic;

using System.IO;

using UnityEngine.UI;

public class MapLoader : MonoBehaviour
{
	public string MapDirectory;

	public DirectoryInfo[] data;

	public List<GameObject> CustomMaps;

	public List<string> MapNames;

	public GameObject MapObject;

	public RectTransform Content;

	private void OnEnable()
	{
		CustomMaps.Clear();
		MapNames.Clear();
		// An empty path falls back to the default Maps folder.
		if (MapDirectory == "")
		{
			MapDirectory = Application.persistentDataPath + "/GoreBox/Maps";
		}
		DirectoryInfo directoryInfo = new DirectoryInfo(MapDirectory);
		int i = directoryInfo.GetDirectories().Length;
		data = directoryInfo.GetDirectories();
		Debug.Log(i);
		DirectoryInfo[] array = data;
		// Every subfolder becomes one list entry, which receives the folder's full path.
		foreach (DirectoryInfo directoryInfo2 in array)
		{
			MapNames.Add(directoryInfo2.Name);
			GameObject gameObject = Object.Instantiate(MapObject);
			// Setting parent this way keeps the entry's world position.
			gameObject.transform.parent = Content;
			gameObject.GetComponent<MapObject>().Directory = directoryInfo2.FullName;
			CustomMaps.Add(gameObject);
		}
	}

	private void OnDisable()
	{
		// The destroyed entries stay in CustomMaps until the next OnEnable clears it.
		foreach (GameObject CustomMap in CustomMaps)
		{
			Object.Destroy(CustomMap);
		}
	}
}
