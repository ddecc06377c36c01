/*
 * Builds the map named by the CurrentMap PlayerPrefs key in a coroutine, spreading the work over
 * frames with end-of-frame yields. It plays an optional looping ambience clip. It loads PNG
 * textures from GFX into MapTextures, applies Spawn and Properties text files from the map root,
 * then creates cubes and NPCs from text files in Assets. Cubes find their textures by name in
 * MapTextures, so the textures must be loaded first. When everything is built, it hides the
 * loading camera and spawns GameMaster at spawnPoint.
 */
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

	/// <summary>
	/// Reused for each folder listing in ReadMap; after loading it holds the Assets listing.
	/// </summary>
	public FileInfo[] data;

	public string MapDirectory;

	public AudioSource Ambience;

	/// <summary>
	/// Filled from the GFX PNGs; each name is its file name without the extension, which cube files
	/// use as the texture key.
	/// </summary>
	public List<Texture2D> MapTextures;

	/// <summary>
	/// Given to every cube; later edits go through renderer.material, which Unity turns into a
	/// per-cube instance.
	/// </summary>
	public Material mat;

	public GameObject LoadCam;

	public GameObject UI;

	public GameObject NpcPrefab;

	/// <summary>
	/// Indexed by the integer on the last line of a Properties file.
	/// </summary>
	public Material[] Skyboxes;

	private void Start()
	{
		// A stored name such as Arena selects the Maps/Arena folder under the game folder.
		MapDirectory = Application.persistentDataPath + "/GoreBox/Maps/" + PlayerPrefs.GetString("CurrentMap");
		StartCoroutine(ReadMap());
	}

	public IEnumerator ReadMap()
	{
		// Ambience is optional and must be at SFX/ambience.mp3 inside the map folder.
		if (File.Exists(MapDirectory + "/SFX/ambience.mp3"))
		{
			// WWW is marked obsolete, which is what the CS0618 suppression above covers; yielding
			// it waits until the file has been read.
			using (WWW www = new WWW("file://" + MapDirectory + "/SFX/ambience.mp3"))
			{
				yield return www;
				Ambience.clip = www.GetAudioClip();
			}
			Ambience.loop = true;
			Ambience.Play();
		}
		Debug.Log(MapDirectory + "/GFX");
		// GetFiles throws if GFX is missing, which ends the coroutine before any later stage runs.
		DirectoryInfo gfxDirectory = new DirectoryInfo(MapDirectory + "/GFX");
		data = gfxDirectory.GetFiles();
		Debug.Log(data.Length);
		yield return new WaitForEndOfFrame();
		foreach (FileInfo fileInfo in data)
		{
			// The comparison is case-sensitive, so a file ending in .PNG is skipped.
			if (fileInfo.Extension == ".png")
			{
				Texture2D texture2D = null;
				Debug.Log("Seeking " + fileInfo.FullName);
				if (File.Exists(fileInfo.FullName))
				{
					byte[] bytes = File.ReadAllBytes(fileInfo.FullName);
					// The 2x2 size is temporary; LoadImage resizes the texture to the image's own
					// dimensions.
					texture2D = new Texture2D(2, 2);
					texture2D.LoadImage(bytes);
					// Drops the last four characters, so brick.png becomes brick, the name cube
					// files refer to.
					texture2D.name = fileInfo.Name.Remove(fileInfo.Name.Length - 4);
					// Point filtering samples without blending, so texels show as hard-edged
					// blocks.
					texture2D.filterMode = FilterMode.Point;
					MapTextures.Add(texture2D);
				}
			}
			// Yields after every file, PNG or not, so each file takes at least one frame.
			yield return new WaitForEndOfFrame();
		}
		Debug.Log(MapDirectory);
		DirectoryInfo rootDirectory = new DirectoryInfo(MapDirectory);
		data = rootDirectory.GetFiles();
		Debug.Log(data.Length);
		yield return new WaitForEndOfFrame();
		// Only .txt files in the root are read, and the first line picks the kind; files with any
		// other first line are ignored.
		foreach (FileInfo fileInfo in data)
		{
			if (fileInfo.Extension != ".txt")
			{
				continue;
			}
			using StreamReader streamReader = new StreamReader(fileInfo.FullName);
			string text = streamReader.ReadLine();
			// ReadLine returns null for an empty file, so it is skipped.
			if (text == null)
			{
				continue;
			}
			switch (text)
			{
			// Spawn format: position x, y, z, then Euler rotation x, y, z in degrees, one per
			// line. A missing or unparsable line gives 0, and parsing follows the current
			// culture's decimal separator.
			case "Spawn":
			{
				text = streamReader.ReadLine();
				float.TryParse(text, out var posX);
				text = streamReader.ReadLine();
				float.TryParse(text, out var posY);
				text = streamReader.ReadLine();
				float.TryParse(text, out var posZ);
				text = streamReader.ReadLine();
				float.TryParse(text, out var rotX);
				text = streamReader.ReadLine();
				float.TryParse(text, out var rotY);
				text = streamReader.ReadLine();
				float.TryParse(text, out var rotZ);
				SpawnObject.transform.position = new Vector3(posX, posY, posZ);
				SpawnObject.transform.rotation = Quaternion.Euler(rotX, rotY, rotZ);
				break;
			}
			// Properties format: gravity x, y, z, ambient level, sun intensity, skybox exposure,
			// then skybox index.
			case "Properties":
			{
				text = streamReader.ReadLine();
				float.TryParse(text, out var gravityX);
				text = streamReader.ReadLine();
				float.TryParse(text, out var gravityY);
				text = streamReader.ReadLine();
				float.TryParse(text, out var gravityZ);
				Physics.gravity = new Vector3(gravityX, gravityY, gravityZ);
				text = streamReader.ReadLine();
				float.TryParse(text, out var ambient);
				text = streamReader.ReadLine();
				float.TryParse(text, out var sunIntensity);
				text = streamReader.ReadLine();
				float.TryParse(text, out var exposure);
				text = streamReader.ReadLine();
				int.TryParse(text, out var skybox);
				// One value fills all three channels, so 0.2 gives the grey (0.2, 0.2, 0.2).
				RenderSettings.ambientLight = new Color(ambient, ambient, ambient);
				RenderSettings.sun.intensity = sunIntensity;
				RenderSettings.skybox = Skyboxes[skybox];
				// Exposure is set on the Skyboxes material itself, not on a copy.
				RenderSettings.skybox.SetFloat("_Exposure", exposure);
				break;
			}
			}
		}
		// Each .txt file in Assets describes one object, chosen by its first line; as with GFX, a
		// missing folder makes GetFiles throw.
		DirectoryInfo assetsDirectory = new DirectoryInfo(MapDirectory + "/Assets");
		data = assetsDirectory.GetFiles();
		Debug.Log(data.Length);
		yield return new WaitForEndOfFrame();
		foreach (FileInfo fileInfo in data)
		{
			if (fileInfo.Extension != ".txt")
			{
				continue;
			}
			using StreamReader streamReader = new StreamReader(fileInfo.FullName);
			string text = streamReader.ReadLine();
			if (text != null)
			{
				switch (text)
				{
				// Cube format: nine lines of position, rotation and scale, texture name, tiling x
				// and y, smoothness, metallic, visible flag, an unused line, collider flag,
				// physics flag, and a final unused line. The order must match exactly.
				case "Cube":
				{
					// CreatePrimitive supplies the Renderer and BoxCollider that the lines below
					// rely on.
					GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
					text = streamReader.ReadLine();
					float.TryParse(text, out var posX);
					text = streamReader.ReadLine();
					float.TryParse(text, out var posY);
					text = streamReader.ReadLine();
					float.TryParse(text, out var posZ);
					text = streamReader.ReadLine();
					float.TryParse(text, out var rotX);
					text = streamReader.ReadLine();
					float.TryParse(text, out var rotY);
					text = streamReader.ReadLine();
					float.TryParse(text, out var rotZ);
					text = streamReader.ReadLine();
					float.TryParse(text, out var scaleX);
					text = streamReader.ReadLine();
					float.TryParse(text, out var scaleY);
					text = streamReader.ReadLine();
					float.TryParse(text, out var scaleZ);
					cube.transform.position = new Vector3(posX, posY, posZ);
					cube.transform.rotation = Quaternion.Euler(rotX, rotY, rotZ);
					// A missing scale line parses as 0 and flattens the cube on that axis.
					cube.transform.localScale = new Vector3(scaleX, scaleY, scaleZ);
					yield return new WaitForEndOfFrame();
					text = streamReader.ReadLine();
					// mat must be assigned before the texture, tiling and shader values, so that
					// those edits land on this cube's own instance.
					cube.GetComponent<Renderer>().material = mat;
					// Every texture whose name matches is applied in turn, so the last one loaded
					// wins; with no match, the cube keeps mat's texture.
					foreach (Texture2D mapTexture in MapTextures)
					{
						if (mapTexture.name == text)
						{
							cube.GetComponent<Renderer>().material.mainTexture = mapTexture;
						}
					}
					yield return new WaitForEndOfFrame();
					text = streamReader.ReadLine();
					float.TryParse(text, out var tilingX);
					text = streamReader.ReadLine();
					float.TryParse(text, out var tilingY);
					// Tiling 2 and 3 repeats the texture twice across and three times up each
					// face.
					cube.GetComponent<Renderer>().material.mainTextureScale = new Vector2(tilingX, tilingY);
					Renderer renderer = cube.GetComponent<Renderer>();
					text = streamReader.ReadLine();
					float.TryParse(text, out var smoothness);
					// These values only take effect if mat's shader has _Smoothness and _Metallic
					// properties.
					renderer.material.SetFloat("_Smoothness", smoothness);
					text = streamReader.ReadLine();
					float.TryParse(text, out var metallic);
					renderer.material.SetFloat("_Metallic", metallic);
					text = streamReader.ReadLine();
					// Only the exact text True counts as true, as bool.ToString writes it; true or
					// 1 gives false.
					renderer.enabled = text == "True";
					// This line is read but not applied, which keeps the reader on the collider
					// flag.
					text = streamReader.ReadLine();
					text = streamReader.ReadLine();
					cube.GetComponent<Collider>().enabled = text == "True";
					text = streamReader.ReadLine();
					if (text == "True")
					{
						// Mass is five times the sum of the scale axes; scale 1, 2, 3 gives
						// (1+2+3)*5 = 30.
						cube.AddComponent<Rigidbody>().mass = (cube.transform.localScale.x + cube.transform.localScale.y + cube.transform.localScale.z) * 5f;
					}
					// Consumes the last line of the cube format without using it.
					text = streamReader.ReadLine();
					break;
				}
				// NPC format: position x, y, z, then rotation x, y, z.
				case "NPC":
				{
					GameObject npc = Instantiate(NpcPrefab);
					// The NPC takes its file name without .txt, so guard.txt gives an NPC named
					// guard.
					npc.transform.name = fileInfo.Name.Remove(fileInfo.Name.Length - 4);
					text = streamReader.ReadLine();
					float.TryParse(text, out var posX);
					text = streamReader.ReadLine();
					float.TryParse(text, out var posY);
					text = streamReader.ReadLine();
					float.TryParse(text, out var posZ);
					text = streamReader.ReadLine();
					float.TryParse(text, out var rotX);
					text = streamReader.ReadLine();
					float.TryParse(text, out var rotY);
					text = streamReader.ReadLine();
					float.TryParse(text, out var rotZ);
					npc.transform.position = new Vector3(posX, posY, posZ);
					npc.transform.rotation = Quaternion.Euler(rotX, rotY, rotZ);
					yield return new WaitForEndOfFrame();
					break;
				}
				}
			}
			yield return new WaitForEndOfFrame();
		}
		// Waits one more second after the last asset, then swaps the loading camera for the
		// spawned GameMaster.
		yield return new WaitForSeconds(1f);
		LoadCam.SetActive(false);
		GameObject player = Instantiate(GameMaster);
		player.transform.position = spawnPoint.transform.position;
		player.transform.rotation = spawnPoint.transform.rotation;
	}
}
