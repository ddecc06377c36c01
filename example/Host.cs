using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Does the engine's part for the game's menu and map scenes, which are not written as files: builds
/// their objects as the scenes would, runs frames, and prints what a renderer would show.
/// </summary>
public static class Host
{
    static GameObject mapList;
    static DirectoryShower folderShower;
    static GameObject loadCam;

    public static int Main(string[] args)
    {
        MapLoader loader = OpenMapList();
        Console.WriteLine("Maps in " + folderShower._text.text + ":");
        foreach (GameObject entry in loader.CustomMaps)
        {
            Console.WriteLine("  " + entry.GetComponent<MapObject>().MapName.text);
        }
        if (args.Length == 0) return 0;
        MapObject map = loader.CustomMaps.Select(e => e.GetComponent<MapObject>()).FirstOrDefault(m => m.MapName.text == args[0]);
        if (map == null)
        {
            Console.Error.WriteLine("No map named " + args[0]);
            return 1;
        }
        map.PlayMap();
        RunUntilBuilt();
        Print();
        return 0;
    }

    /// <summary>Loads the menu, lets FileSetup run, then opens the map list as the player would.</summary>
    public static MapLoader OpenMapList()
    {
        Engine.Scenes = new[] { "Menu", "Map" };
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.LoadScene("Menu");
        Engine.Frame();
        mapList.SetActive(true);
        var loader = mapList.GetComponent<MapLoader>();
        folderShower.TargetFolder = loader.MapDirectory.Substring(Application.persistentDataPath.Length);
        folderShower.gameObject.SetActive(true);
        Engine.Frame();
        return loader;
    }

    public static void RunUntilBuilt()
    {
        for (int i = 0; i < 100000 && loadCam.activeSelf; i++) Engine.Frame();
    }

    static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "Menu") BuildMenu();
        if (scene.name == "Map") BuildMap();
    }

    static GameObject Prefab(string name, GameObject prefabs, params Type[] components)
    {
        var prefab = new GameObject(name, components);
        prefab.transform.parent = prefabs.transform;
        return prefab;
    }

    static void BuildMenu()
    {
        new GameObject("Files", typeof(FileSetup));
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject entry = Prefab("MapObject", prefabs, typeof(RectTransform), typeof(Text), typeof(MapObject));
        entry.GetComponent<MapObject>().MapName = entry.GetComponent<Text>();

        mapList = new GameObject("MapList", typeof(RectTransform));
        mapList.SetActive(false);
        var loader = mapList.AddComponent<MapLoader>();
        loader.MapObject = entry;
        loader.Content = (RectTransform)new GameObject("Content", typeof(RectTransform)).transform;
        loader.Content.parent = mapList.transform;
        var folder = new GameObject("Folder", typeof(RectTransform));
        folder.SetActive(false);
        folder.transform.parent = mapList.transform;
        folderShower = folder.AddComponent<DirectoryShower>();
        folderShower._text = folder.AddComponent<Text>();
    }

    static void BuildMap()
    {
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var spawn = new GameObject("Spawn") { tag = "Spawn" };
        loadCam = new GameObject("LoadCam", typeof(Camera));
        RenderSettings.sun = new GameObject("Sun", typeof(Light)).GetComponent<Light>();

        var map = new GameObject("Map");
        map.SetActive(false);
        var builder = map.AddComponent<MapBuilder>();
        builder.SpawnObject = spawn;
        builder.spawnPoint = spawn.transform;
        builder.GameMaster = Prefab("Player", prefabs);
        builder.NpcPrefab = Prefab("NPC", prefabs);
        builder.LoadCam = loadCam;
        builder.Ambience = map.AddComponent<AudioSource>();
        builder.mat = new Material { name = "Map" };
        builder.Skyboxes = new[] { new Material { name = "Day" }, new Material { name = "Night" } };
        map.SetActive(true);
    }

    static void Print()
    {
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
        {
            Renderer renderer = t.GetComponent<Renderer>();
            Texture texture = renderer ? renderer.sharedMaterial.mainTexture : null;
            Console.WriteLine(t.name + ": position " + t.position + ", rotation " + t.rotation.eulerAngles + ", scale " + t.localScale
                + ", texture " + (texture ? texture.name : "none") + (renderer && !renderer.enabled ? " (hidden)" : ""));
        }
        Console.WriteLine("gravity " + Physics.gravity + ", ambient light " + RenderSettings.ambientLight + ", sun intensity " + RenderSettings.sun.intensity
            + (RenderSettings.skybox ? ", skybox " + RenderSettings.skybox.name + " exposure " + RenderSettings.skybox.GetFloat("_Exposure") : ""));
    }
}
