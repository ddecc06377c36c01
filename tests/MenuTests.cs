/*
 * Tests the menu and scene glue scripts: screen switching, the pause panel and cursor, game setup
 * (spawn, blood and decal clean-up, HUD and control toggles), the saved weapon selector, scene
 * loading, the news fetcher, the alpha click mask, event triggers, the low-pass filter and the
 * event-system checker. Input is simulated through CF2Input, and time passes only through
 * Engine.Frame and Engine.Frames, so delays are counted in frames. Each test builds its objects
 * inactive with Make, wires their fields, and only then activates them, so start-up code sees a
 * complete setup.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ControlFreak2;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests : SceneTest
{
    /// <summary>
    /// The key is released only after the frame, so components see it held for exactly one update.
    /// Toggles therefore need a second Press to switch back.
    /// </summary>
    static void Press(KeyCode key)
    {
        CF2Input.Press(key);
        Engine.Frame();
        CF2Input.Release(key);
    }

    [Fact]
    public void MenuOpensOneScreenAtATimePlaysButtonsReloadsAndQuits()
    {
        GameObject go = Make("Menu");
        var menu = go.AddComponent<Menu>();
        menu.Screens = new[] { go.AddComponent<Animator>(), go.AddComponent<Animator>(), go.AddComponent<Animator>() };
        menu.AS = go.AddComponent<AudioSource>();
        menu.AS.clip = Clip("click");
        go.SetActive(true);
        Engine.Frame();
        // Start opens the first screen. EnterScreen(2) leaves only index 2 open. EnterScreen(3) is
        // past the end of three screens, yet it closes every screen and does not throw.
        Assert.True(menu.Screens[0].GetBool("Open"));

        menu.EnterScreen(2);
        Assert.Equal(new[] { false, false, true }, menu.Screens.Select(s => s.GetBool("Open")));
        menu.EnterScreen(3);
        Assert.DoesNotContain(true, menu.Screens.Select(s => s.GetBool("Open")));
        menu.PressButton();
        // The test AudioSource records one-shot plays, so this checks that PressButton plays its
        // own clip exactly once.
        Assert.Equal(new[] { menu.AS.clip }, menu.AS.playedOneShots);
        menu.Quit();
        Assert.True(Engine.QuitCalled);
        // Reload ends in a scene named Menu, not the Test scene the fixture loaded. The menu
        // object does not survive the switch.
        menu.Reload();
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.False(go);
    }

    [Fact]
    public void PausePanelTogglesAndFreesTheCursorWhileOpen()
    {
        GameObject go = Make("Pause");
        var handler = go.AddComponent<MenuHandler>();
        handler.MenuPanel = new GameObject("Panel");
        handler.MenuPanel.SetActive(false);
        go.SetActive(true);
        // Q toggles the panel. While it is open the cursor is unlocked and visible, and closing it
        // locks and hides the cursor again.
        Press(KeyCode.Q);
        Assert.True(handler.MenuPanel.activeSelf);
        Assert.True(CFCursor.lockState == CursorLockMode.None && CFCursor.visible);
        Press(KeyCode.Q);
        Assert.False(handler.MenuPanel.activeSelf);
        Assert.True(CFCursor.lockState == CursorLockMode.Locked && !CFCursor.visible);

        // With IncludeMouseToggle false the panel still opens, but the cursor keeps the lock left
        // by the previous close.
        handler.IncludeMouseToggle = false;
        Press(KeyCode.Q);
        Assert.True(handler.MenuPanel.activeSelf);
        Assert.Equal(CursorLockMode.Locked, CFCursor.lockState);
    }

    [Fact]
    public void GameSetupSpawnsThePlayerClearsBloodAndDecalsTogglesHudAndSetsControls()
    {
        var spawn = new GameObject("Spawn") { tag = "Spawn" };
        spawn.transform.position = new Vector3(1, 2, 3);
        GameObject go = Make("Setup");
        var setup = go.AddComponent<GameSetup>();
        setup.Player = new GameObject("Player");
        setup.UI = new[] { new GameObject("HUD"), new GameObject("Crosshair") };
        setup.Controls = new[] { new GameObject("Touch"), new GameObject("Keyboard") };
        go.SetActive(true);
        // Activating GameSetup publishes it as the static GS and moves Player to the object tagged
        // Spawn.
        Assert.Same(setup, GameSetup.GS);
        Assert.Equal(spawn.transform.position, setup.Player.transform.position);

        // Of 60 blood objects, 35 remain right after ClearBlood and 10 after one more frame. Both
        // counts are pinned, so clearing spans the call and the following frame.
        for (int i = 0; i < 60; i++) new GameObject("Blood") { tag = "Blood" };
        new GameObject("Decal") { tag = "Decal" };
        setup.ClearBlood();
        Assert.Equal(35, GameObject.FindGameObjectsWithTag("Blood").Length);
        Engine.Frame();
        Assert.Equal(10, GameObject.FindGameObjectsWithTag("Blood").Length);
        setup.ClearDecals();
        Assert.Empty(GameObject.FindGameObjectsWithTag("Decal"));

        // F12 hides both UI objects and frees the cursor. A second press shows them again and
        // relocks the cursor.
        Press(KeyCode.F12);
        Assert.False(setup.UI[0].activeSelf || setup.UI[1].activeSelf);
        Assert.True(CFCursor.lockState == CursorLockMode.None && CFCursor.visible);
        Press(KeyCode.F12);
        Assert.True(setup.UI[1].activeSelf);
        Assert.True(CFCursor.lockState == CursorLockMode.Locked && !CFCursor.visible);

        // SetControls(1) turns Controls[0] off. Enabling Controls[0] with a ControlSetter of type
        // 0 then turns Controls[1] off, so the setter applies its own choice when its object
        // becomes active.
        setup.SetControls(1);
        Assert.False(setup.Controls[0].activeSelf);
        var setter = setup.Controls[0].AddComponent<ControlSetter>();
        setter.ControlType = 0;
        setup.Controls[0].SetActive(true);
        Assert.False(setup.Controls[1].activeSelf);

        // A CursorLock started a frame later frees the cursor again, overriding the lock left by
        // the F12 toggle.
        new GameObject("Menu", typeof(CursorLock));
        Engine.Frame();
        Assert.True(CFCursor.lockState == CursorLockMode.None && CFCursor.visible);
    }

    [Fact]
    public void GunChangerShowsTheSavedWeaponStepsWithoutWrappingAndSavesIt()
    {
        var feedback = new GameObject("Feedback").AddComponent<Text>();
        GameObject changer = Make("Changer");
        var weapons = changer.AddComponent<GunChanger>();
        weapons.Type = "Weapon";
        weapons.DefaultValue = "Rifle";
        weapons.Objects = new[] { "Pistol", "Rifle", "Knife" }.Select(n => Make(n, changer.transform)).ToArray();
        foreach (GameObject weapon in weapons.Objects) weapon.AddComponent<Item>().feedback = feedback;
        changer.SetActive(true);
        Engine.Frame();
        // No Weapon preference exists yet, so DefaultValue "Rifle" selects index 1 and only that
        // child is active.
        Assert.Equal(new[] { false, true, false }, weapons.Objects.Select(o => o.activeSelf));

        // Stepping from index 1: the first NextWeapon reaches 2 and the second stays there. Three
        // PreviousWeapon calls go 2, 1, 0, 0. The index is clamped rather than wrapped, and each
        // step updates the feedback text and the saved name.
        weapons.NextWeapon();
        weapons.NextWeapon();
        Assert.True(weapons.Objects[2].activeSelf);
        Assert.Equal("Knife", feedback.text);
        Assert.Equal("Knife", PlayerPrefs.GetString("Weapon"));
        for (int i = 0; i < 3; i++) weapons.PreviousWeapon();
        Assert.Equal(new[] { true, false, false }, weapons.Objects.Select(o => o.activeSelf));
        Assert.Equal("Pistol", PlayerPrefs.GetString("Weapon"));

        // Resetting id to 0 and re-sending Start shows the saved name, not the current id, picks
        // the weapon: Knife selects index 2.
        weapons.id = 0;
        PlayerPrefs.SetString("Weapon", "Knife");
        weapons.gameObject.SendMessage("Start");
        Assert.Equal(new[] { false, false, true }, weapons.Objects.Select(o => o.activeSelf));
    }

    [Fact]
    public void LoadLevelLoadsAndReloadsScenesKeepingOnlyWhatAsksToStay()
    {
        // Engine.Scenes stands in for the build list, so index 1 is Level. LoadScene and
        // ReloadScene each destroy their loader.
        Engine.Scenes = new[] { "Intro", "Level" };
        var loader = new GameObject("Loader").AddComponent<LoadLevel>();
        GameObject music = Make("Music");
        music.AddComponent<DontDestroyObjectOnLoad>();
        music.SetActive(true);
        loader.LoadScene(1);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
        Assert.False(loader);

        loader = new GameObject("Loader").AddComponent<LoadLevel>();
        loader.ReloadScene();
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
        Assert.False(loader);
        // Music outlives both scene changes because of DontDestroyObjectOnLoad. It is destroyed
        // explicitly here because no scene change will remove it.
        Assert.True(music);
        Object.Destroy(music);
    }

    [Fact]
    public void NewsShowsLoadingThenThePageOrAnErrorWhenTheFetchFails()
    {
        // Binding a listener to port 0 makes the OS choose a free port. The port is read and
        // released so HttpListener can claim it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using var server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        // The server answers exactly one request. The second NewsLoader therefore meets a stopped
        // listener and its fetch fails.
        Task serving = Task.Run(() =>
        {
            HttpListenerContext context = server.GetContext();
            byte[] body = Encoding.UTF8.GetBytes("Patch notes");
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        });

        NewsLoader News(string url)
        {
            GameObject go = Make("News");
            var news = go.AddComponent<NewsLoader>();
            news.URL = url;
            news._text = go.AddComponent<Text>();
            go.SetActive(true);
            // The first frame after activation shows the placeholder; the result only appears on
            // the next frame.
            Engine.Frame();
            Assert.Equal("Loading...", news._text.text);
            Engine.Frame();
            return news;
        }
        Assert.Equal("Patch notes", News("http://127.0.0.1:" + port + "/news")._text.text);
        serving.Wait();
        server.Stop();
        Assert.Equal("Error loading", News("http://127.0.0.1:" + port + "/news")._text.text);
    }

    [Fact]
    public void ClickMaskPassesOnlyOverOpaquePixelsAndLogsWithoutTexture()
    {
        var texture = new Texture2D(2, 2);
        Assert.True(texture.LoadImage(Png));
        var button = new GameObject("Button", typeof(RectTransform));
        button.SetActive(false);
        var image = button.AddComponent<Image>();
        // With a centred pivot and a 200x100 rect over the full 2x1 texture, local x = -50 falls
        // on the texture's first column and x = 50 on its second. Only the first passes the mask.
        image.sprite = Sprite.Create(texture, new Rect(0, 0, 2, 1), new Vector2(0.5f, 0.5f));
        ((RectTransform)button.transform).sizeDelta = new Vector2(200, 100);
        var mask = button.AddComponent<AlphaButtonClickMask>();
        button.SetActive(true);
        Engine.Frame();
        Assert.True(mask.IsRaycastLocationValid(new Vector2(-50, 0), null));
        Assert.False(mask.IsRaycastLocationValid(new Vector2(50, 0), null));

        image.sprite = Sprite.Create(null, new Rect(0, 0, 2, 1), new Vector2(0.5f, 0.5f));
        // Console output is redirected to a StringWriter only around Start and restored in
        // finally, so the log can be matched and later tests still write to the real console.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { mask.Start(); } finally { Console.SetOut(console); }
        Assert.Contains("readbale Texture2D", log.ToString());
    }

    [Fact]
    public void EventsFireByNumberAfterTheirDelayAndCooldownAndDestroyComponents()
    {
        GameObject go = Make("Events");
        var super = go.AddComponent<SuperEvent>();
        super._event = new[] { new UnityEvent(), new UnityEvent() };
        int first = 0, second = 0;
        super._event[0].AddListener(() => first++);
        super._event[1].AddListener(() => second++);
        // TriggerEvent takes a zero-based index, so only the second listener runs.
        super.TriggerEvent(1);
        Assert.Equal((0, 1), (first, second));

        var timed = go.AddComponent<TimedEventTrigger>();
        timed.minDelay = 0.1f;
        timed.maxDelay = 0.2f;
        timed.TimeUntilNextPossibleUse = 1f;
        timed.Event = super._event[0];
        // The trigger has not fired after 4 frames and has fired after 11, whatever delay between
        // minDelay and maxDelay is drawn.
        go.SetActive(true);
        go.SendMessage("OnTriggerEnter", go.AddComponent<BoxCollider>());
        Engine.Frames(4);
        Assert.Equal(0, first);
        Engine.Frames(7);
        Assert.Equal(1, first);
        // This entry falls within the one-second cooldown, so 40 frames later the count is still
        // 1.
        go.SendMessage("OnTriggerEnter", go.GetComponent<BoxCollider>());
        Engine.Frames(40);
        Assert.Equal(1, first);
        Engine.Frames(20);
        // After the cooldown, a maxDelay of 0 makes the event fire inside the OnTriggerEnter call
        // itself, with no frame in between.
        timed.maxDelay = 0f;
        go.SendMessage("OnTriggerEnter", go.GetComponent<BoxCollider>());
        Assert.Equal(2, first);

        var destroyer = go.AddComponent<DestroyComponent>();
        destroyer.component = go.GetComponent<BoxCollider>();
        // DestroyComponentFunc removes only the referenced collider; the GameObject itself stays
        // alive.
        destroyer.DestroyComponentFunc();
        Assert.Null(go.GetComponent<BoxCollider>());
        Assert.True(go);
    }

    [Fact]
    public void LowPassFollowsFrequencyAndEventSystemIsCreatedOnlyWhenMissing()
    {
        GameObject go = Make("Music");
        var lowPass = go.AddComponent<LowPassFrequency>();
        lowPass.ALPF = go.AddComponent<AudioLowPassFilter>();
        lowPass.Frequency = 800;
        go.SetActive(true);
        Engine.Frame();
        Assert.Equal(800f, lowPass.ALPF.cutoffFrequency);
        // The cutoff is copied from Frequency every frame, so later changes show up after one
        // Frame.
        lowPass.Frequency = 1200;
        Engine.Frame();
        Assert.Equal(1200f, lowPass.ALPF.cutoffFrequency);

        // Two checkers still yield a single EventSystem, whose StandaloneInputModule has
        // forceModuleActive set.
        new GameObject("Checker", typeof(EventSystemChecker));
        new GameObject("Checker", typeof(EventSystemChecker));
        Assert.Single(Object.FindObjectsOfType<EventSystem>());
        Assert.True(Object.FindObjectOfType<StandaloneInputModule>().forceModuleActive);
    }
}
