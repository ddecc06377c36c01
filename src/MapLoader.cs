/*
 * When enabled, lists each subfolder of the maps folder as a UI entry under Content and gives each
 * entry's MapObject the folder path. On disable it destroys those entries, so each enable builds a
 * fresh list.
 */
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
		// The entries from the last cycle were destroyed in OnDisable, so clearing only drops
		// their stale references.
		CustomMaps.Clear();
		MapNames.Clear();
		// An empty MapDirectory falls back to the Maps folder, while a path set in the inspector
		// is kept.
		if (MapDirectory == "")
		{
			MapDirectory = Application.persistentDataPath + "/GoreBox/Maps";
		}
		DirectoryInfo directoryInfo = new DirectoryInfo(MapDirectory);
		data = directoryInfo.GetDirectories();
		Debug.Log(data.Length);
		foreach (DirectoryInfo mapFolder in data)
		{
			MapNames.Add(mapFolder.Name);
			GameObject entry = Instantiate(MapObject);
			entry.transform.parent = Content;
			entry.GetComponent<MapObject>().Directory = mapFolder.FullName;
			CustomMaps.Add(entry);
		}
	}

	private void OnDisable()
	{
		foreach (GameObject CustomMap in CustomMaps)
		{
			Destroy(CustomMap);
		}
	}
}
