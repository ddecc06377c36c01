using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh scene, empty PlayerPrefs and its own persistentDataPath.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "scene-test-" + Guid.NewGuid());

    /// <summary>A 2x1 PNG: an opaque red pixel, then a transparent one.</summary>
    protected static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAYAAAD0In+KAAAADUlEQVR4nGP4z8AARgAO+gL+9R5MqQAAAABJRU5ErkJggg==");

    protected SceneTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
        PlayerPrefs.DeleteAll();
        SceneManager.LoadScene("Test");
    }

    public void Dispose()
    {
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
    }

    /// <summary>An inactive object, filled in as a scene would before it is activated.</summary>
    protected static GameObject Make(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.parent = parent;
        return go;
    }
}
