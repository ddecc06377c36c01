using UnityEngine;

using System.Collections;

using System.IO;

using System.Collections.Generic;

#pragma warning disable CS0618 // Suppress the warning entirely

public class MapBuilder : MonoBehaviour
{
	public GameObject SpawnObject;

	public Transform spawnPoint;

	public GameObject GameMaster;

	public FileInfo[] data;

	public string MapDirectory;

	public AudioSource Ambience;

	public List<Texture2D> MapTextures;

	public Material mat;

	public GameObject LoadCam;

	public GameObject UI;

	public GameObject NpcPrefab;

	public Material[] Skyboxes;

	private void Start()
	{
		MapDirectory = Application.persistentDataPath + "/GoreBox/Maps/" + PlayerPrefs.GetString("CurrentMap");
		StartCoroutine(ReadMap());
	}

	/// <summary>
	/// Build order matters. GFX textures load before the Assets files so cubes can find their
	/// texture by name.
	/// </summary>
	public IEnumerator ReadMap()
	{
		if (File.Exists(MapDirectory + "/SFX/ambience.mp3"))
		{
			using (WWW www = new WWW("file://" + MapDirectory + "/SFX/ambience.mp3"))
			{
				yield return www;
				Ambience.clip = www.GetAudioClip();
			}
			Ambience.loop = true;
			Ambience.Play();
		}
		Debug.Log(MapDirectory + "/GFX");
		// The GFX and Assets subfolders must exist, or GetFiles throws DirectoryNotFoundException.
		DirectoryInfo directory = new DirectoryInfo(MapDirectory + "/GFX");
		int num = directory.GetFiles().Length;
		data = directory.GetFiles();
		Debug.Log(num);
		yield return new WaitForEndOfFrame();
		FileInfo[] array = data;
		foreach (FileInfo fileInfo in array)
		{
			if (fileInfo.Extension == ".png")
			{
				Texture2D texture2D = null;
				Debug.Log("Seeking " + fileInfo.FullName);
				if (File.Exists(fileInfo.FullName))
				{
					byte[] data = File.ReadAllBytes(fileInfo.FullName);
					// The 2x2 size is a placeholder. LoadImage resizes the texture to the PNG.
					texture2D = new Texture2D(2, 2);
					texture2D.LoadImage(data);
					// The name drops the four-character extension, so "wall.png" becomes "wall",
					// matching a cube's texture line.
					texture2D.name = fileInfo.Name.Remove(fileInfo.Name.Length - 4);
					texture2D.filterMode = FilterMode.Point;
					MapTextures.Add(texture2D);
				}
			}
			yield return new WaitForEndOfFrame();
		}
		Debug.Log(MapDirectory);
		DirectoryInfo directory2 = new DirectoryInfo(MapDirectory);
		int num2 = directory2.GetFiles().Length;
		data = directory2.GetFiles();
		Debug.Log(num2);
		yield return new WaitForEndOfFrame();
		FileInfo[] array2 = data;
		foreach (FileInfo fileInfo2 in array2)
		{
			if (!(fileInfo2.Extension == ".txt"))
			{
				continue;
			}
			using StreamReader streamReader = new StreamReader(fileInfo2.FullName);
			string text = streamReader.ReadLine();
			// The first line of each root .txt file picks its kind. Empty files and other kinds
			// are skipped.
			if (text == null)
			{
				continue;
			}
			switch (text)
			{
			case "Spawn":
			{
				text = streamReader.ReadLine();
				// A missing or unparsable line leaves its value at 0. The six lines are position
				// x,y,z, then Euler rotation x,y,z.
				float.TryParse(text, out var result);
				text = streamReader.ReadLine();
				float.TryParse(text, out var result2);
				text = streamReader.ReadLine();
				float.TryParse(text, out var result3);
				text = streamReader.ReadLine();
				float.TryParse(text, out var result4);
				text = streamReader.ReadLine();
				float.TryParse(text, out var result5);
				text = streamReader.ReadLine();
				float.TryParse(text, out var result6);
				SpawnObject.transform.position = new Vector3(result, result2, result3);
				SpawnObject.transform.rotation = Quaternion.Euler(result4, result5, result6);
				break;
			}
			case "Properties":
			{
				// Layout: gravity x,y,z, ambient grey level, sun intensity, skybox exposure,
				// skybox index.
				text = streamReader.ReadLine();
				float.TryParse(text, out var result7);
				text = streamReader.ReadLine();
				float.TryParse(text, out var result8);
				text = streamReader.ReadLine();
				float.TryParse(text, out var result9);
				Physics.gravity = new Vector3(result7, result8, result9);
				text = streamReader.ReadLine();
				float.TryParse(text, out var result10);
				text = streamReader.ReadLine();
				float.TryParse(text, out var result11);
				text = streamReader.ReadLine();
				float.TryParse(text, out var result12);
				text = streamReader.ReadLine();
				// The index must be valid for Skyboxes. RenderSettings.sun must also be set.
				int.TryParse(text, out var result13);
				RenderSettings.ambientLight = new Color(result10, result10, result10);
				RenderSettings.sun.intensity = result11;
				RenderSettings.skybox = Skyboxes[result13];
				RenderSettings.skybox.SetFloat("_Exposure", result12);
				break;
			}
			}
		}
		DirectoryInfo directory3 = new DirectoryInfo(MapDirectory + "/Assets");
		int num3 = directory3.GetFiles().Length;
		data = directory3.GetFiles();
		Debug.Log(num3);
		yield return new WaitForEndOfFrame();
		FileInfo[] array3 = data;
		foreach (FileInfo fileInfo3 in array3)
		{
			if (!(fileInfo3.Extension == ".txt"))
			{
				continue;
			}
			using StreamReader inp_stm = new StreamReader(fileInfo3.FullName);
			string text2 = inp_stm.ReadLine();
			if (text2 != null)
			{
				switch (text2)
				{
				case "Cube":
				{
					// Layout: position, rotation, scale (3 lines each), texture name, tiling x,y,
					// smoothness, metallic, visible, one unread line, collider, physics, one
					// trailing line.
					GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
					text2 = inp_stm.ReadLine();
					float.TryParse(text2, out var result14);
					text2 = inp_stm.ReadLine();
					float.TryParse(text2, out var result15);
					text2 = inp_stm.ReadLine();
					float.TryParse(text2, out var result16);
					text2 = inp_stm.ReadLine();
					float.TryParse(text2, out var result17);
					text2 = inp_stm.ReadLine();
					float.TryParse(text2, out var result18);
					text2 = inp_stm.ReadLine();
					float.TryParse(text2, out var result19);
					text2 = inp_stm.ReadLine();
					float.TryParse(text2, out var result20);
					text2 = inp_stm.ReadLine();
					float.TryParse(text2, out var result21);
					text2 = inp_stm.ReadLine();
					float.TryParse(text2, out var result22);
					cube.transform.position = new Vector3(result14, result15, result16);
					cube.transform.rotation = Quaternion.Euler(result17, result18, result19);
					cube.transform.localScale = new Vector3(result20, result21, result22);
					yield return new WaitForEndOfFrame();
					text2 = inp_stm.ReadLine();
					cube.GetComponent<Renderer>().material = mat;
					// If several textures share the name, the last one wins. Reading .material
					// gives this cube its own copy, so mat itself is unchanged.
					foreach (Texture2D mapTexture in MapTextures)
					{
						if (mapTexture.name == text2)
						{
							cube.GetComponent<Renderer>().material.mainTexture = mapTexture;
						}
					}
					yield return new WaitForEndOfFrame();
					text2 = inp_stm.ReadLine();
					float.TryParse(text2, out var result23);
					text2 = inp_stm.ReadLine();
					float.TryParse(text2, out var result24);
					cube.GetComponent<Renderer>().material.mainTextureScale = new Vector2(result23, result24);
					Renderer component = cube.GetComponent<Renderer>();
					text2 = inp_stm.ReadLine();
					float.TryParse(text2, out var result25);
					component.material.SetFloat("_Smoothness", result25);
					text2 = inp_stm.ReadLine();
					float.TryParse(text2, out var result27);
					component.material.SetFloat("_Metallic", result27);
					text2 = inp_stm.ReadLine();
					// Only the exact text "True" enables it. Any other text disables it.
					component.enabled = ((text2 == "True") ? true : false);
					text2 = inp_stm.ReadLine();
					text2 = inp_stm.ReadLine();
					cube.GetComponent<Collider>().enabled = ((text2 == "True") ? true : false);
					text2 = inp_stm.ReadLine();
					if (text2 == "True")
					{
						// Mass scales with size, e.g. scale (1,2,3) gives (1+2+3)*5 = 30.
						cube.AddComponent<Rigidbody>().mass = (cube.transform.localScale.x + cube.transform.localScale.y + cube.transform.localScale.z) * 5f;
					}
					text2 = inp_stm.ReadLine();
					break;
				}
				case "NPC":
				{
					GameObject gameObject = Object.Instantiate(NpcPrefab);
					// The NPC is named after its file without ".txt".
					gameObject.transform.name = fileInfo3.Name.Remove(fileInfo3.Name.Length - 4);
					text2 = inp_stm.ReadLine();
					float.TryParse(text2, out var result26);
					text2 = inp_stm.ReadLine();
					float.TryParse(text2, out var result27);
					text2 = inp_stm.ReadLine();
					float.TryParse(text2, out var result28);
					text2 = inp_stm.ReadLine();
					float.TryParse(text2, out var result29);
					text2 = inp_stm.ReadLine();
					float.TryParse(text2, out var result30);
					text2 = inp_stm.ReadLine();
					float.TryParse(text2, out var result31);
					gameObject.transform.position = new Vector3(result26, result27, result28);
					gameObject.transform.rotation = Quaternion.Euler(result29, result30, result31);
					yield return new WaitForEndOfFrame();
					break;
				}
				}
			}
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(1f);
		LoadCam.SetActive(value: false);
		// The player rig is placed at spawnPoint only after every asset has loaded and a
		// one-second pause has passed.
		GameObject gameObject2 = Object.Instantiate(GameMaster);
		gameObject2.transform.position = spawnPoint.transform.position;
		gameObject2.transform.rotation = spawnPoint.transform.rotation;
	}
}
