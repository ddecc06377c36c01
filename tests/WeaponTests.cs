/*
 * Tests the Gun behaviour through simulated mouse and key input: firing cadence, the ammo count in
 * the feedback text, recoil on the weapon and the camera, pellet hits on limbs and walls,
 * crosshair spread, aiming, reloading and melee. MakeGun builds an active player whose camera sits
 * at the origin facing +z. It stores the gun and the camera transform in fields for the
 * assertions. Characters and walls are placed along +z to be hit, and impact prefabs come from the
 * fixture's inactive holder, so only their clones are counted.
 */
using ControlFreak2;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;
using Xunit;

public class WeaponTests : SceneTest
{
    /// <summary>
    /// Assigned by MakeGun, which each test calls first.
    /// </summary>
    Gun gun;
    Transform cam;

    /// <summary>A player with a camera and a weapon, looking down +z from the origin.</summary>
    Gun MakeGun(bool melee, float spreadAngle = 0f)
    {
        GameObject player = Make("Player");
        var controller = player.AddComponent<RigidbodyFirstPersonController>();
        controller.cam = Make("Camera", player.transform).AddComponent<Camera>();
        cam = controller.cam.transform;
        GameObject weapon = Make("Weapon", player.transform);
        gun = weapon.AddComponent<Gun>();
        gun.gunName = "Shotgun";
        gun.shotFragments = 2;
        gun.spreadAngle = spreadAngle;
        gun.ClipSize = 3;
        gun.melee = melee;
        gun.meleeRange = 2f;
        gun.meleeAttackDelay = 0.1f;
        gun.MeleeSwing = Clip("swing");
        gun.controller = controller;
        gun.FpsCam = controller.cam;
        gun.AS = weapon.AddComponent<AudioSource>();
        gun.feedback = weapon.AddComponent<Text>();
        gun.WC = weapon.AddComponent<WeaponController>();
        gun.animState = weapon.AddComponent<Animator>();
        gun.MuzzleFlash = weapon.AddComponent<ParticleSystem>();
        gun.Crosshair = new GameObject("Crosshair");
        // ~0 sets every bit, so rays can hit any layer.
        gun.layerMask = ~0;
        gun.ImpactBody = Prefab("ImpactBody");
        gun.ImpactBodyHole = Prefab("ImpactBodyHole");
        gun.Impact = Prefab("Impact");
        gun.ImpactHole = Prefab("ImpactHole");
        player.SetActive(true);
        return gun;
    }

    /// <summary>
    /// Unlike the one-frame Press in the menu tests, this holds the key for the given number of
    /// frames before releasing it.
    /// </summary>
    void Hold(KeyCode key, int frames)
    {
        CF2Input.Press(key);
        Engine.Frames(frames);
        CF2Input.Release(key);
    }

    static GameObject Wall(Vector3 position, Vector3 scale)
    {
        GameObject wall = GameObject.CreatePrimitive(PrimitiveType.Cube);
        wall.transform.position = position;
        wall.transform.localScale = scale;
        return wall;
    }

    /// <summary>
    /// The crosshair size is read from its x scale. The assertions compare it with spread / 6, so a
    /// 12 degree spread gives 2.
    /// </summary>
    float Crosshair => gun.Crosshair.transform.localScale.x;

    [Fact]
    public void HeldTriggerFiresAtFireRateSpendingRoundsAndHurtingTheLimbHit()
    {
        MakeGun(false);
        DamagePart limb = MakeLimb(MakeCharacter(new Vector3(0, 0, 2)), "Chest");
        Engine.Frame();

        // One frame of trigger fires a single round (3 to 2) and kicks the weapon back 0.1 along
        // z.
        CF2Input.Press(KeyCode.Mouse0);
        Engine.Frame();
        Assert.Equal("Shotgun (2 / 3)", gun.feedback.text);
        Assert.Equal(-0.1f, gun.WC.transform.localPosition.z, 3);
        Engine.Frames(14);
        CF2Input.Release(KeyCode.Mouse0);
        Engine.Frames(5);

        // Fifteen held frames spent two rounds, each of two pellets. Four hits at 10 leave 60
        // health and produce four body impacts and holes. Camera recoil totals 2 × 10 × 2 / 6 ≈
        // 6.67 degrees, tilting the view upward.
        Assert.Equal("Shotgun (1 / 3)", gun.feedback.text);
        Assert.Equal(Vector3.zero, gun.WC.transform.localPosition);
        Assert.Equal(2 * 10f * 2 / 6, Quaternion.Angle(Quaternion.identity, cam.localRotation), 2);
        Assert.True(cam.forward.y > 0);
        Assert.Equal(100f - 4 * 10f, limb.health);
        Assert.Equal(4, Count("ImpactBody(Clone)"));
        Assert.Equal(4, Count("ImpactBodyHole(Clone)"));
        Assert.Same(limb.transform, GameObject.Find("ImpactBody(Clone)").transform.parent);
        Assert.Equal(new Vector3(0, 0, 2 * 10f * 50), limb.GetComponent<Rigidbody>().appliedForce);
    }

    [Fact]
    public void PelletsThatMissLimbsLeaveImpactsWithinTheSpread()
    {
        // Eight pellets with a 10 degree spread hit a wide wall 10 units ahead. Every hole must
        // lie within 10 degrees of the view direction, plus a small tolerance.
        MakeGun(false, spreadAngle: 10f).shotFragments = 8;
        Wall(new Vector3(0, 0, 10), new Vector3(100, 100, 1));
        Hold(KeyCode.Mouse0, 2);

        Assert.Equal(8, Count("ImpactHole(Clone)"));
        Assert.Equal(8, Count("Impact(Clone)"));
        foreach (Transform hole in Object.FindObjectsOfType<Transform>())
        {
            if (hole.name == "ImpactHole(Clone)") Assert.InRange(Vector3.Angle(hole.position - cam.position, cam.forward), 0f, 10.01f);
        }
        // Impact clones are gone after 260 frames; the holes are not checked.
        Engine.Frames(260);
        Assert.Equal(0, Count("Impact(Clone)"));
    }

    [Fact]
    public void SpreadWidensEasesAndNarrowsWhenAimingReloadRefillsAndEmptyClipDoesNotFire()
    {
        MakeGun(false, spreadAngle: 12f);
        // One shot widens the crosshair from 12/6 = 2 to 14/6 ≈ 2.33, and it eases back to 2 over
        // 300 frames.
        Hold(KeyCode.Mouse0, 3);
        Assert.Equal(14f / 6, Crosshair, 1);
        Engine.Frames(300);
        Assert.Equal(12f / 6, Crosshair, 2);

        // Mouse1 toggles aiming on, and the crosshair settles at 6/6 = 1.
        Hold(KeyCode.Mouse1, 1);
        Engine.Frames(300);
        Assert.True(gun.Aiming && gun.animState.GetBool("Aiming"));
        Assert.Equal(6f / 6, Crosshair, 2);

        // Holding the trigger empties the clip. Recoil equal to exactly three shots, counting the
        // earlier one, shows nothing fires at zero rounds.
        Hold(KeyCode.Mouse0, 60);
        Assert.Equal("Shotgun (0 / 3)", gun.feedback.text);
        Assert.Equal(3 * 10f * 2 / 6, Quaternion.Angle(Quaternion.identity, cam.localRotation), 2);

        // R cancels aiming and starts a reload. The count refills between 95 and 105 frames later.
        Hold(KeyCode.R, 1);
        Assert.False(gun.Aiming);
        Assert.True(gun.animState.GetBool("Reloading"));
        Engine.Frames(95);
        Assert.Equal("Shotgun (0 / 3)", gun.feedback.text);
        Engine.Frames(10);
        Assert.Equal("Shotgun (3 / 3)", gun.feedback.text);

        // Disabling the gun mid-aim and mid-reload clears both flags and the matching animator
        // bools.
        Hold(KeyCode.Mouse1, 1);
        Hold(KeyCode.R, 1);
        gun.enabled = false;
        Assert.False(gun.Aiming || gun.animState.GetBool("Aiming") || gun.animState.GetBool("Reloading"));
    }

    [Fact]
    public void MeleeSwingHurtsAndKnocksBackWithinRangeSpendsNoAmmoAndMissesBeyond()
    {
        MakeGun(true);
        gun.meleeKnockback = 300f;
        EuphoriaCharacter host = MakeCharacter(new Vector3(0, 0, 1.5f));
        DamagePart limb = MakeLimb(host, "Head");
        // The swing sound plays on press, but damage lands only after meleeAttackDelay. Health is
        // still 100 at first and 90 ten frames later.
        Hold(KeyCode.Mouse0, 1);
        Assert.Contains(gun.MeleeSwing, gun.AS.playedOneShots);
        Assert.Equal(100f, limb.health);
        Engine.Frames(10);

        Assert.Equal(90f, limb.health);
        // Melee spends no ammo, so the feedback shows only the name. The single body impact and a
        // knockback of 300 along +z come from the one swing.
        Assert.Equal("Shotgun", gun.feedback.text);
        Assert.Equal(1, Count("ImpactBody(Clone)"));
        Assert.Equal(new Vector3(0, 0, 300), limb.GetComponent<Rigidbody>().appliedForce);

        // At z = 3 the character is past the 2 unit meleeRange, so twenty frames of swinging
        // change neither health nor force.
        host.transform.position = new Vector3(0, 0, 3f);
        Hold(KeyCode.Mouse0, 20);
        Assert.Equal(90f, limb.health);
        Assert.Equal(new Vector3(0, 0, 300), limb.GetComponent<Rigidbody>().appliedForce);
    }
}
