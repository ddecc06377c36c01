/*
 * Tests the custom map pipeline from disk to scene. It covers setting up the game folder under the
 * persistent data path, the map list that mirrors subfolders of the map directory, building a
 * playable map from a folder of text and image files, and the editor buttons that nudge a selected
 * cube. Tests write map folders with WriteMap, then call ReopenList so the loader rescans before
 * an entry is picked and PlayMap is called. Every test inherits a fresh scene and a private data
 * path from SceneTest, and Dispose deletes any folders written here.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MapTests : SceneTest
{
    /// <summary>
    /// Writes each (file, text) pair under folder, creating intermediate folders such as Assets or
    /// GFX on the way. Any name ending in .png receives the shared Png bytes and its text is
    /// ignored, which is why image entries pass null.
    /// </summary>
    static void WriteMap(string folder, params (string file, string text)[] files)
    {
        foreach (var (file, text) in files)
        {
            string path = Path.Combine(folder, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (file.EndsWith(".png")) File.WriteAllBytes(path, Png); else File.WriteAllText(path, text);
        }
    }

    /// <summary>
    /// Disabling and re-enabling the loader's object, then advancing one frame, is how these tests
    /// make the list rebuild from disk. The list test shows entries are destroyed on disable, so
    /// this gives a full rescan rather than an append.
    /// </summary>
    static MapLoader ReopenList(MapLoader loader)
    {
        loader.gameObject.SetActive(false);
        loader.gameObject.SetActive(true);
        Engine.Frame();
        return loader;
    }

    [Fact]
    public void FileSetupCreatesGameFolderWithMapsAndModsAndKeepsExistingOnes()
    {
        Make("Setup").AddComponent<FileSetup>().gameObject.SetActive(true);
        Engine.Frame();
        // Single() also checks that FileSetup created exactly one folder at the data path root.
        // That folder is then treated as the game folder.
        string game = Directory.GetDirectories(DataPath).Single();
        Assert.True(Directory.Exists(Path.Combine(game, "Mods")));
        // The file placed in Maps before the second FileSetup run must still exist afterwards, so
        // running setup again must not empty existing folders.
        File.WriteAllText(Path.Combine(game, "Maps", "keep.txt"), "x");

        Make("Setup again").AddComponent<FileSetup>().gameObject.SetActive(true);
        Engine.Frame();
        Assert.True(File.Exists(Path.Combine(game, "Maps", "keep.txt")));

        GameObject folder = Make("Folder");
        var shower = folder.AddComponent<DirectoryShower>();
        shower._text = folder.AddComponent<Text>();
        shower.TargetFolder = "/Mods";
        folder.SetActive(true);
        // The expected text is plain string concatenation, so TargetFolder "/Mods" must appear as
        // DataPath + "/Mods" exactly as given.
        Assert.Equal(DataPath + "/Mods", shower._text.text);
    }

    [Fact]
    public void MapListHasOneEntryPerFolderUnderContentAndDropsThemWhenClosed()
    {
        MapLoader loader = Host.OpenMapList();
        Assert.Empty(loader.CustomMaps);
        Directory.CreateDirectory(Path.Combine(loader.MapDirectory, "A"));
        Directory.CreateDirectory(Path.Combine(loader.MapDirectory, "B"));

        ReopenList(loader);
        // Entries are sorted by Directory so the assertions do not depend on the order in which
        // the loader enumerates folders.
        var entries = loader.CustomMaps.Select(e => e.GetComponent<MapObject>()).OrderBy(m => m.Directory).ToArray();
        Assert.Equal(new[] { "A", "B" }, entries.Select(m => m.MapName.text));
        Assert.Equal(Path.Combine(loader.MapDirectory, "A"), entries[0].Directory);
        Assert.All(entries, m => Assert.Same(loader.Content, m.transform.parent));

        loader.gameObject.SetActive(false);
        // Assert.False on a GameObject uses Unity's bool conversion, which is false once the
        // object is destroyed, so this checks that closing the list destroyed every entry.
        Assert.All(entries, m => Assert.False(m.gameObject));
    }

    [Fact]
    public void PlayingAListedMapBuildsItFromItsFolder()
    {
        MapLoader loader = Host.OpenMapList();
        // The asserted values below trace back to these lines. spawn.txt gives position (1,2,3)
        // with a 90 degree yaw. properties.txt gives gravity y of -5, ambient 0.5, sun 1.2,
        // exposure 0.8 and skybox index 1. wall.txt gives scale 1,2,3, texture brick, tiling 4 and
        // metallic 0.25.
        WriteMap(Path.Combine(loader.MapDirectory, "Arena"),
            ("SFX/ambience.mp3", "x"),
            ("GFX/brick.png", null),
            ("spawn.txt", "Spawn\n1\n2\n3\n0\n90\n0"),
            ("properties.txt", "Properties\n0\n-5\n0\n0.5\n1.2\n0.8\n1"),
            ("Assets/wall.txt", "Cube\n1\n0\n0\n0\n0\n0\n1\n2\n3\nbrick\n2\n4\n0.5\n0.25\nFalse\n\nFalse\nTrue\n"),
            ("Assets/Bob.txt", "NPC\n4\n0\n4\n0\n180\n0"));
        ReopenList(loader).CustomMaps.Single().GetComponent<MapObject>().PlayMap();
        // PlayMap saves the folder name under CurrentMap before building starts;
        // Host.RunUntilBuilt then drives the builder to completion.
        Assert.Equal("Arena", PlayerPrefs.GetString("CurrentMap"));
        Host.RunUntilBuilt();

        var builder = Object.FindObjectOfType<MapBuilder>();
        Assert.True(builder.Ambience.isPlaying && builder.Ambience.loop);
        Assert.False(builder.LoadCam.activeSelf);
        Assert.Equal(new Vector3(1, 2, 3), GameObject.Find("Player(Clone)").transform.position);
        Assert.Equal(90f, GameObject.Find("Player(Clone)").transform.rotation.eulerAngles.y, 3);
        Assert.Equal(new Vector3(0, -5, 0), Physics.gravity);
        Assert.Equal(0.5f, RenderSettings.ambientLight.g);
        Assert.Equal(1.2f, RenderSettings.sun.intensity);
        Assert.Same(builder.Skyboxes[1], RenderSettings.skybox);
        Assert.Equal(0.8f, RenderSettings.skybox.GetFloat("_Exposure"));

        GameObject cube = GameObject.Find("Cube");
        Renderer renderer = cube.GetComponent<Renderer>();
        Assert.Equal(new Vector3(1, 2, 3), cube.transform.localScale);
        Assert.Equal("brick", renderer.material.mainTexture.name);
        // A width of 2 shows the PNG bytes were really decoded. The shared builder.mat keeping a
        // null texture shows the cube was given its own material instance.
        Assert.Equal(2, renderer.material.mainTexture.width);
        Assert.Null(builder.mat.mainTexture);
        Assert.Equal(4f, renderer.material.mainTextureScale.y);
        Assert.Equal(0.25f, renderer.material.GetFloat("_Metallic"));
        Assert.False(renderer.enabled);
        Assert.False(cube.GetComponent<Collider>().enabled);
        Assert.Equal(30f, cube.GetComponent<Rigidbody>().mass);
        Assert.Equal(new Vector3(4, 0, 4), GameObject.Find("Bob").transform.position);
    }

    [Fact]
    public void MapWithoutGfxFolderStops()
    {
        MapLoader loader = Host.OpenMapList();
        // Only Assets is written and no GFX folder, so the build is expected to surface
        // DirectoryNotFoundException instead of finishing.
        WriteMap(Path.Combine(loader.MapDirectory, "Empty"), ("Assets/Bob.txt", "NPC"));
        ReopenList(loader).CustomMaps.Single().GetComponent<MapObject>().PlayMap();
        Assert.Throws<DirectoryNotFoundException>(Host.RunUntilBuilt);
    }

    [Fact]
    public void EditorButtonsStepTheirFieldAndMoveTheSelectedCube()
    {
        GameObject editor = Make("Editor");
        var master = editor.AddComponent<MapMaster>();
        // valueChanger is the step each button adds or subtracts. Position[0] holds "abc", and the
        // later x of -0.5 shows unparseable text counts as 0 before the 0.5 step is subtracted.
        master.valueChanger = 0.5f;
        InputField Field(string text)
        {
            var field = editor.AddComponent<InputField>();
            field.text = text;
            return field;
        }
        master.Position = new[] { Field("abc"), Field("2"), Field("3") };
        master.Rotation = new[] { Field("0"), Field("90"), Field("0") };
        master.Scale = new[] { Field("1"), Field("1"), Field("2") };
        editor.SetActive(true);
        GameObject cube = Make("Cube");
        master.SelectedObject = cube.AddComponent<MapCube>();
        cube.SetActive(true);
        Engine.Frame();
        // Enabling a MapCube while a MapMaster is active registers it in mapObjects, and
        // destroying it later removes it again.
        Assert.Contains(master.SelectedObject, master.mapObjects);

        EditorValueChanger Button(bool additive, InputField field)
        {
            var button = Make("Button").AddComponent<EditorValueChanger>();
            button.Additive = additive;
            button.IF = field;
            button.MS = master;
            return button;
        }
        // Position[1] goes from 2 to 2.5 and Position[0] from 0 to -0.5. The cube then takes its
        // position, rotation and scale from all nine fields.
        Button(true, master.Position[1]).ChangeValue();
        Button(false, master.Position[0]).ChangeValue();
        Assert.Equal("2.5", master.Position[1].text);
        Assert.Equal(new Vector3(-0.5f, 2.5f, 3), cube.transform.position);
        Assert.Equal(90f, cube.transform.rotation.eulerAngles.y, 3);
        Assert.Equal(new Vector3(1, 1, 2), cube.transform.localScale);

        Object.Destroy(cube);
        // Removal is checked without advancing a frame, so the cube must leave mapObjects as soon
        // as Destroy is called.
        Assert.Empty(master.mapObjects);
    }
}
