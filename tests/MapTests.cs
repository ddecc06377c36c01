using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests : SceneTest
{
    [Fact]
    public void FileSetupCreatesGameFolderWithMapsAndModsAndKeepsExistingOnes()
    {
        Make("Setup").AddComponent<FileSetup>().gameObject.SetActive(true);
        Engine.Frame();
        string game = Directory.GetDirectories(DataPath).Single();
        Assert.True(Directory.Exists(Path.Combine(game, "Mods")));
        File.WriteAllText(Path.Combine(game, "Maps", "keep.txt"), "x");

        Make("Setup again").AddComponent<FileSetup>().gameObject.SetActive(true);
        Engine.Frame();
        Assert.True(File.Exists(Path.Combine(game, "Maps", "keep.txt")));
    }
}
