/*
 * Base fixture for the scene tests. Its constructor points the persistent data path at a unique
 * temp folder, clears PlayerPrefs and loads the Test scene, and Dispose removes that folder again.
 * The static helpers build inactive objects, short audio clips, sprung joints and a ragdoll
 * character with limbs, so tests can wire fields before activation. Parallel execution is turned
 * off for the whole assembly because the scene, PlayerPrefs and the environment variable are
 * shared by the whole process.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh scene, empty PlayerPrefs and its own persistentDataPath.
/// </summary>
public abstract class SceneTest : IDisposable
{
    /// <summary>
    /// A new GUID per fixture instance keeps each test's files apart. The folder exists only once
    /// some code writes into it.
    /// </summary>
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "scene-test-" + Guid.NewGuid());

    /// <summary>A 2x1 PNG: an opaque red pixel, then a transparent one.</summary>
    protected static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAYAAAD0In+KAAAADUlEQVR4nGP4z8AARgAO+gL+9R5MqQAAAABJRU5ErkJggg==");

    /// <summary>Inactive holder of prefabs: they are not in play, their clones are.</summary>
    protected readonly GameObject Prefabs;

    protected SceneTest()
    {
        // The variable is set first, so anything that reads the persistent data path during the
        // scene load or afterwards resolves to this test's folder.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
        PlayerPrefs.DeleteAll();
        SceneManager.LoadScene("Test");
        Prefabs = Make("Prefabs");
    }

    public void Dispose()
    {
        // The existence check covers tests that never wrote any files; the delete is recursive and
        // removes everything beneath the folder.
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
    }

    /// <summary>A root object is made inactive, to be filled in as a scene would before it is activated.</summary>
    protected static GameObject Make(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        // Children stay active so they follow their root. Activating the root starts the whole
        // tree at once, while children of the inactive Prefabs holder stay dormant.
        if (parent == null) go.SetActive(false); else go.transform.parent = parent;
        return go;
    }

    /// <summary>
    /// Components are added in the order given, and the object comes back for further setup.
    /// </summary>
    protected GameObject Prefab(string name, params Type[] components) => Make(name, Prefabs.transform).AddComponents(components);

    protected static int Count(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name == name);

    /// <summary>
    /// 500 samples at 1000 Hz on one channel make a half-second clip, enough for one-shot plays to
    /// be recorded.
    /// </summary>
    protected static AudioClip Clip(string name) => AudioClip.Create(name, 500, 1, 1000, false);

    protected static void Set(object target, string field, object value)
    {
        // Looks up both public and private instance fields by name. GetField returns null for an
        // unknown name, so a misspelt field fails with a NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    /// <summary>A ragdoll as its prefab would be, with a pelvis and a thigh joint, placed and activated.</summary>
    protected static EuphoriaCharacter MakeCharacter(Vector3 position, Action<EuphoriaCharacter> setup = null)
    {
        GameObject body = Make("Character");
        body.transform.position = position;
        var host = body.AddComponent<EuphoriaCharacter>();
        host.Skin = body.AddComponent<SkinnedMeshRenderer>();
        host.Hair = body.AddComponent<MeshRenderer>();
        host.Iris = new[] { Make("Eye", body.transform).AddComponent<MeshRenderer>() };
        host.Skins = new Texture[] { new Texture2D(1, 1) { name = "skin" } };
        host.HairStyles = new Texture[] { new Texture2D(1, 1) { name = "hair" } };
        host.IrisColors = new[] { new Color32(0, 0, 255, 255) };
        host.FacialHair = new[] { Make("Beard", body.transform) };
        host.FacialHair[0].SetActive(false);
        host.Voice = body.AddComponent<AudioSource>();
        host.Dialogue = body.AddComponent<AudioSource>();
        host.Soul = body.AddComponent<Animator>();
        host.NeutralMouth = Make("NeutralMouth", body.transform);
        host.AgonyMouth = Make("AgonyMouth", body.transform);
        host.OpenMouth = Make("OpenMouth", body.transform);
        // The chained assignment shares one single-clip array across all five sound fields.
        host.NeckHit = host.HeadHit = host.OtherDamage = host.ChokeSounds = host.Greet = new[] { Clip("voice") };
        host.BleedMask = 1;
        host.Pelvis = Joint(Make("Pelvis", body.transform));
        host.Thighs = new[] { Joint(Make("Thigh", body.transform)) };
        // The callback runs while the body is still inactive, so overrides are in place before the
        // character's own start-up.
        setup?.Invoke(host);
        body.SetActive(true);
        return host;
    }

    protected static ConfigurableJoint Joint(GameObject go)
    {
        var joint = go.AddComponent<ConfigurableJoint>();
        // Both drives get the same spring of 80.
        joint.angularXDrive = joint.angularYZDrive = new JointDrive { positionSpring = 80 };
        return joint;
    }

    /// <summary>A limb of the character: a box collider tagged DamageSystem with its joint and sounds.</summary>
    protected static DamagePart MakeLimb(EuphoriaCharacter host, string name)
    {
        // The limb sits at the host's origin and is added to an already active character, so it
        // starts at once. A character at (0,0,2) therefore has its limb at z = 2 on the gun's line
        // of fire.
        GameObject go = Make(name, host.transform);
        go.tag = "DamageSystem";
        go.transform.localPosition = Vector3.zero;
        go.AddComponents(typeof(BoxCollider), typeof(Rigidbody));
        var part = go.AddComponent<DamagePart>();
        part.Host = host;
        part.AS = go.AddComponent<AudioSource>();
        part.BreakSound = Clip("break");
        part.DismemberSound = Clip("dismember");
        part.CJ = Joint(go);
        return part;
    }
}

static class GameObjectExtensions
{
    public static GameObject AddComponents(this GameObject go, params Type[] components)
    {
        // Adds each type in turn and returns go, so calls can be chained after Make.
        foreach (Type type in components) go.AddComponent(type);
        return go;
    }
}
