/*
 * Tests a character and its limbs by calling their damage, bleeding, noise and joint methods
 * directly, then reading the results from health fields, host flags, Animator bools, joints and
 * audio sources. xUnit builds a new test instance for each test, so each test starts from the
 * character made in the constructor and adds limbs, clips or armour as it needs. Delays are
 * covered by running frames with Engine.Frames. Collisions arrive as OnCollisionEnter messages.
 * Random outcomes are checked by repeating calls and asserting ranges, not exact values.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BodyTests : SceneTest
{
    readonly EuphoriaCharacter host;

    public BodyTests()
    {
        host = MakeCharacter(new Vector3(0, 1, 0));
    }

    /// <summary>
    /// Sends the collision straight to the limb's object with a downward relative velocity whose
    /// magnitude equals speed.
    /// </summary>
    static void Hit(DamagePart limb, float speed) => limb.gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(0, -speed, 0) });

    /// <summary>
    /// A joint counts as slack when both angular drives have zero spring, the state that breaking,
    /// paralysis and death are expected to leave.
    /// </summary>
    static bool Slack(ConfigurableJoint joint) => joint.angularXDrive.positionSpring == 0 && joint.angularYZDrive.positionSpring == 0;

    [Fact]
    public void TakeDamageLowersHealthHurtsHostAndShortensBleedDelay()
    {
        DamagePart limb = MakeLimb(host, "Arm");
        limb.animationOnHurt = new[] { "HoldArm" };
        int damaged = 0;
        limb.OnDamage.AddListener(() => damaged++);
        limb.TakeDamage(8f, true);

        // An 8-point hit takes health from 100 to 92 and leaves the joint stiff, because no break
        // or paralysis happened.
        Assert.Equal(92f, limb.health);
        Assert.Equal(1, damaged);
        Assert.True(host.hurt && !host.Dialogue.enabled);
        Assert.True(host.Soul.GetBool("Hurt") && host.Soul.GetBool("HoldArm"));
        Assert.Equal(6f, limb.bleedDelay);
        Assert.False(Slack(limb.CJ));
    }

    [Fact]
    public void LimbAtZeroHealthIsParalysedMayBreakAndComesOffOnlyWhenAllowedAtMinus50OrLower()
    {
        DamagePart kept = MakeLimb(host, "Leg");
        int paralysed = 0, noHealth = 0;
        kept.OnParalyze.AddListener(() => paralysed++);
        kept.OnNoHealth.AddListener(() => noHealth++);
        kept.dismemberable = true;
        // A 100-point hit brings health to zero, which must fire OnNoHealth once and slacken the
        // joint.
        kept.TakeDamage(100f, true);
        Assert.Equal(1, noHealth);
        Assert.True(Slack(kept.CJ));
        // Sixty more 1-point hits take health to -60, past the -50 mark, but with false as the
        // second argument the joint must survive, and paralysis must fire only once.
        for (int i = 0; i < 60; i++) kept.TakeDamage(1f, false);
        Assert.Equal(1, paralysed);
        Assert.True(kept.CJ);
        Assert.Equal(ConfigurableJointMotion.Free, kept.CJ.angularXMotion);

        DamagePart arm = MakeLimb(host, "Arm");
        arm.dismemberable = true;
        arm.DismemberObjects = new[] { Make("Stump", host.transform) };
        arm.DismemberObjects[0].SetActive(false);
        // Damage is applied 10 points at a time until the stump appears, and on each pass the
        // stump may be visible only once health is -50 or lower.
        while (!arm.DismemberObjects[0].activeSelf)
        {
            arm.TakeDamage(10f, true);
            Assert.True(arm.health <= -50 || !arm.DismemberObjects[0].activeSelf);
        }
        Assert.False(arm.CJ);
    }

    [Fact]
    public void ArmourTakesTheDamageUntilItRunsOut()
    {
        DamagePart chest = MakeLimb(host, "Chest");
        DamagePart plate = MakeLimb(host, "Plate");
        plate.DefinedDamage = true;
        plate.MainPart = chest;
        chest.Armored = plate.Armored = true;
        // While the chest is armoured, all 60 points go to the armour, 100 to 40, and the chest's
        // own health stays at 100.
        chest.TakeDamage(60f, true);
        Assert.Equal(100f, chest.health);
        Assert.Equal(40f, chest.ArmorHealth);
        Assert.True(host.hurt);

        // Forty points on the plate use up the armour's remaining 40, which must clear Armored on
        // both parts, so the next 10 points reach the chest's health.
        plate.TakeDamage(40f, true);
        Assert.False(chest.Armored || plate.Armored);
        chest.TakeDamage(10f, true);
        Assert.Equal(90f, chest.health);
    }

    [Fact]
    public void DefinedPartHandsBleedingReactionsAndTimedDeathToItsMainPart()
    {
        DamagePart neck = MakeLimb(host, "Neck");
        DamagePart artery = MakeLimb(host, "Artery");
        artery.DefinedDamage = true;
        artery.MainPart = neck;
        artery.collapseOnInjure = true;
        artery.TimedDeathMin = 2f;
        artery.TimedDeathMax = 4f;
        artery.TakeDamage(10f, true);

        // The artery takes the damage to its own health, but the bleed delay and collapse go to
        // the neck and the host.
        Assert.Equal(90f, artery.health);
        Assert.Equal(100f, neck.health);
        Assert.Equal(5f, neck.bleedDelay);
        Assert.True(host.hurt && host.collapsed && !host.dead);
        // With up to 4 seconds of timed death, 205 frames cover the longest delay at the pace the
        // DieIn test shows, where about 50 frames make a second.
        Engine.Frames(205);
        Assert.True(host.dead);
    }

    [Fact]
    public void BreakAndParalysisSlackenTheJointFireOnceAndReachTheHostAsFlagged()
    {
        DamagePart arm = MakeLimb(host, "Arm");
        arm.collapseOnBreak = true;
        int breaks = 0;
        arm.OnBreak.AddListener(() => breaks++);
        // Breaking a second time must not fire OnBreak again or play the break sound again.
        arm.BreakBone();
        arm.BreakBone();
        arm.ParalyzeBone();
        Assert.Equal(1, breaks);
        Assert.Equal(new[] { arm.BreakSound }, arm.AS.playedOneShots);
        Assert.True(Slack(arm.CJ) && arm.CJ.angularZMotion == ConfigurableJointMotion.Free);
        // Because collapseOnBreak is set, breaking the arm also collapses the host: the pelvis
        // goes slack and the thigh drive spring drops to 10.
        Assert.True(host.collapsed && Slack(host.Pelvis) && host.Thighs[0].angularXDrive.positionSpring == 10);

        DamagePart spine = MakeLimb(host, "Spine");
        spine.paralyzeOnBreak = true;
        spine.breakable = false;
        spine.CJ.angularZMotion = ConfigurableJointMotion.Limited;
        spine.ParalyzeBone();
        // Paralysing a spine marked paralyzeOnBreak changes the thigh spring to 50 and the arm's
        // spring to 160.
        Assert.Equal(50, host.Thighs[0].angularXDrive.positionSpring);
        Assert.Equal(160, arm.CJ.angularXDrive.positionSpring);
        spine.BreakBone();
        // The spine is not breakable, so BreakBone must leave its Limited angular Z motion
        // unchanged.
        Assert.Equal(ConfigurableJointMotion.Limited, spine.CJ.angularZMotion);

        DamagePart head = MakeLimb(host, "Head");
        head.Important = true;
        // Paralysing a limb marked Important kills the host.
        head.ParalyzeBone();
        Assert.True(host.dead);
    }

    [Fact]
    public void DismemberShowsItsObjectsDetachesDependentLimbsAndBleedsTheBoundLimb()
    {
        DamagePart shoulder = MakeLimb(host, "Shoulder");
        DamagePart arm = MakeLimb(host, "Arm");
        DamagePart hand = MakeLimb(host, "Hand");
        arm.dismemberable = arm.Important = true;
        arm.BoundLimb = shoulder;
        arm.DependentLimb = new[] { hand };
        arm.DismemberObjects = new[] { Make("Stump", host.transform) };
        arm.DismemberObjects[0].SetActive(false);
        float blood = host.BloodML;
        arm.Dismember();
        // Dismembering a second time must leave a single sound in playedOneShots.
        arm.Dismember();

        Assert.True(arm.DismemberObjects[0].activeSelf);
        Assert.False(arm.CJ);
        Assert.True(Slack(shoulder.CJ));
        Assert.Equal(0f, shoulder.bleedDelay);
        Assert.True(host.dead);
        Assert.Equal(new[] { arm.DismemberSound }, arm.AS.playedOneShots);
        Engine.Frames(10);
        // The dismembered limb drains at least 2 ml in 10 frames, with the shoulder's bleed delay
        // held at 0.
        Assert.True(host.BloodML <= blood - 2);

        int damaged = 0;
        hand.OnDamage.AddListener(() => damaged++);
        // The hand depends on the dismembered arm, so the 10 points still lower its health to 90
        // but OnDamage must not fire.
        hand.TakeDamage(10f, false);
        Assert.Equal(0, damaged);
        Assert.Equal(90f, hand.health);
    }

    [Fact]
    public void CollisionsHurtFrom8MetresASecondAndBreakFrom15()
    {
        DamagePart leg = MakeLimb(host, "Leg");
        int breaks = 0;
        leg.OnBreak.AddListener(() => breaks++);
        // The asserts fit damage of 10 per metre a second above 8: at 7.9 there is none, 12 gives
        // 40 (100 to 60) and 15 gives 70 plus a break.
        Hit(leg, 7.9f);
        Assert.Equal(100f, leg.health);
        Hit(leg, 12f);
        Assert.Equal(60f, leg.health, 3);
        Assert.Equal(0, breaks);
        // Raising health to 1000 keeps the 70-point hit from reaching zero, which 60 health would,
        // so the break counted comes from speed alone.
        leg.health = 1000f;
        Hit(leg, 15f);
        Assert.Equal(930f, leg.health, 3);
        Assert.Equal(1, breaks);
    }

    [Fact]
    public void BleedingDropsBloodOnTheGroundGrowsThePoolAndStopsPastDelay10()
    {
        GameObject ground = GameObject.CreatePrimitive(PrimitiveType.Cube);
        // Centred at -0.5 with a height of 1, the cube's top face lies at y = 0, where the pool is
        // expected.
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.transform.localScale = new Vector3(10, 1, 10);
        host.BloodDropDecal = Prefab("Drop", typeof(BoxCollider), typeof(BloodDecal));
        host.BloodDropDecal.tag = "Blood";
        DamagePart arm = MakeLimb(host, "Arm");
        arm.bloodRegen = 5f;
        float blood = host.BloodML;
        arm.TakeDamage(20f, false);
        // For the first 3 frames no blood is lost.
        Engine.Frames(3);
        Assert.Equal(blood, host.BloodML);
        Engine.Frames(800);

        // Over 800 frames the loss is exactly 3 ml, and the drops merge into one Blood-tagged pool
        // on the ground, grown to 1.1 wide.
        Assert.Equal(blood - 3, host.BloodML);
        GameObject pool = GameObject.FindGameObjectsWithTag("Blood").Single();
        Assert.Equal(0f, pool.transform.position.y, 3);
        Assert.Equal(1.1f, pool.transform.localScale.x, 3);
        Engine.Frames(1000);
        // Another 1000 frames lose nothing more, because with bloodRegen 5 the bleed delay has
        // passed 10 and bleeding has stopped.
        Assert.Equal(blood - 3, host.BloodML);
    }

    [Fact]
    public void AwakePicksLookBloodVoiceAndArmourChestBeforeHead()
    {
        Assert.Equal("skin", host.Skin.material.mainTexture.name);
        Assert.Equal("hair", host.Hair.material.mainTexture.name);
        Assert.Equal(1f, host.Iris[0].material.color.b);
        Assert.InRange(host.BloodML, 4500f, 5500f);
        Assert.Equal(host.BloodML, host.startBlood);
        Assert.InRange(host.Voice.pitch, 0.8f, 1.1f);
        // The dialogue source's pitch is the voice's pitch plus 0.1.
        Assert.Equal(host.Voice.pitch + 0.1f, host.Dialogue.pitch, 4);

        int chest = 0, head = 0, beard = 0;
        // Armour and beards are random, so 200 characters are built and counts checked: about 10
        // to 30 percent wear chest armour, helmets go only to characters that also have chest
        // armour and to at most half of them, and about 12 to 38 percent have beards.
        for (int i = 0; i < 200; i++)
        {
            EuphoriaCharacter other = MakeCharacter(Vector3.zero, c =>
            {
                c.mayBeArmored = true;
                c.ChestArmor = new[] { MakeLimb(c, "Chest") };
                c.ChestArmorPieces = new[] { Make("Vest", c.transform) };
                c.HeadArmor = MakeLimb(c, "Head");
                c.HeadArmorPiece = Make("Helmet", c.transform);
                c.ChestArmorPieces[0].SetActive(false);
                c.HeadArmorPiece.SetActive(false);
            });
            Assert.Equal(other.ChestArmor[0].Armored, other.ChestArmorPieces[0].activeSelf);
            Assert.Equal(other.HeadArmor.Armored, other.HeadArmorPiece.activeSelf);
            Assert.True(other.ChestArmor[0].Armored || !other.HeadArmor.Armored);
            chest += other.ChestArmor[0].Armored ? 1 : 0;
            head += other.HeadArmor.Armored ? 1 : 0;
            beard += other.FacialHair[0].activeSelf ? 1 : 0;
        }
        Assert.InRange(chest, 20, 60);
        Assert.InRange(head, 3, chest / 2);
        Assert.InRange(beard, 25, 75);
    }

    [Fact]
    public void CheckStatsCollapsesAt3500MlAndKillsAt2500()
    {
        // At 3600 ml the first check must not collapse the host.
        host.BloodML = 3600f;
        host.StartCoroutine(host.CheckStats());
        Assert.False(host.collapsed);
        host.BloodML = 3500f;
        // The checks are spaced, so 501 frames give at least one more check after each change:
        // 3500 ml collapses the host with the Misery bool set, and 2500 ml kills.
        Engine.Frames(501);
        Assert.True(host.collapsed && !host.dead);
        Assert.True(host.Soul.GetBool("Misery"));
        host.BloodML = 2500f;
        Engine.Frames(501);
        Assert.True(host.dead);
    }

    [Fact]
    public void DieRelaxesEveryJointButThePelvisAndStopsMotionAndAnimation()
    {
        DamagePart arm = MakeLimb(host, "Arm");
        var sync = arm.gameObject.AddComponent<CopyMotion>();
        host.MotionSyncs = new[] { sync };
        host.Anims = new[] { host.Soul };
        host.Die();
        Assert.True(Slack(arm.CJ) && Slack(host.Thighs[0]));
        // The pelvis keeps its drive after death, and a later Collapse must not slacken it either.
        Assert.False(Slack(host.Pelvis));
        Assert.False(sync.enabled || host.Soul.enabled || host.Voice.enabled);
        Assert.Equal(0f, host.Soul.speed);

        host.Collapse();
        Assert.False(Slack(host.Pelvis));
    }

    [Fact]
    public void DieInCollapsesThenKillsWithinHalfTheRangeEach()
    {
        host.StartCoroutine(host.DieIn(2f, 2f));
        // DieIn(2, 2) waits half of a 2-second delay before collapsing and the other half before
        // dying, so the collapse falls between frames 49 and 51 and death within 50 more.
        Engine.Frames(49);
        Assert.False(host.collapsed);
        Engine.Frames(2);
        Assert.True(host.collapsed && !host.dead);
        Engine.Frames(50);
        Assert.True(host.dead);
    }

    [Fact]
    public void NoisesPlayWithTheMouthAnimationAndGreetingsOnlyWhileUnhurt()
    {
        host.NeckHit = new[] { Clip("neck") };
        host.MakeNoiseHead();
        Assert.True(host.Voice.isPlaying && host.OpenMouth.activeSelf && !host.NeutralMouth.activeSelf);
        host.MakeNoiseNeck();
        // The voice is still busy with the head clip, so the neck noise must not replace it.
        Assert.Same(host.HeadHit[0], host.Voice.clip);
        Engine.Frames(26);
        // After 26 frames the open mouth has closed again.
        Assert.True(host.NeutralMouth.activeSelf && !host.OpenMouth.activeSelf);
        host.MakeNoiseNeck();
        Assert.Same(host.NeckHit[0], host.Voice.clip);
        Engine.Frames(26);

        host.collapsed = true;
        host.MakeNoiseOther();
        Engine.Frames(26);
        // Once collapsed, a noise ends on the agony mouth instead of the neutral one.
        Assert.True(host.AgonyMouth.activeSelf && !host.OpenMouth.activeSelf);

        host.Choke();
        Assert.True(host.Voice.loop && host.Voice.isPlaying);
        // Choking loops the voice and starts it at a random point within the first half second.
        Assert.InRange(host.Voice.time, 0f, 0.5f);

        // A greeting is random, so up to 50 tries are made until the dialogue source plays.
        for (int i = 0; i < 50 && !host.Dialogue.isPlaying; i++) host.GreetPlayer();
        Assert.Same(host.Greet[0], host.Dialogue.clip);
        Assert.True(host.Dialogue.isPlaying);
        host.Dialogue.clip = null;
        host.Hurt();
        // Once hurt, 50 tries must not start any greeting.
        for (int i = 0; i < 50; i++) host.GreetPlayer();
        Assert.Null(host.Dialogue.clip);
    }

    [Fact]
    public void CopyMotionFollowsTheAnimatedLimbAtTheQualityInterval()
    {
        PlayerPrefs.SetFloat("ActiveRagdollQuality", 0.1f);
        DamagePart arm = MakeLimb(host, "Arm");
        DamagePart leg = MakeLimb(host, "Leg");
        Transform animated = Make("AnimatedArm", host.transform).transform;
        foreach (DamagePart limb in new[] { arm, leg })
        {
            var sync = limb.gameObject.AddComponent<CopyMotion>();
            sync.targetLimb = animated;
            sync.Mirror = limb == leg;
        }
        // The first frame copies the animated rotation, with the mirrored leg taking its inverse.
        animated.localRotation = Quaternion.Euler(30, 0, 0);
        Engine.Frame();
        Assert.Equal(0f, Quaternion.Angle(animated.localRotation, arm.CJ.targetRotation), 2);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Inverse(animated.localRotation), leg.CJ.targetRotation), 2);

        animated.localRotation = Quaternion.Euler(0, 45, 0);
        // At a quality of 0.1, three frames after a change the arm still holds the old 30-degree
        // target, and by six frames it has caught up.
        Engine.Frames(3);
        Assert.Equal(30f, Quaternion.Angle(Quaternion.identity, arm.CJ.targetRotation), 2);
        Engine.Frames(3);
        Assert.Equal(0f, Quaternion.Angle(animated.localRotation, arm.CJ.targetRotation), 2);
    }

    [Fact]
    public void ConfigJointBuildsTheLimbsJointFromItsAngleRanges()
    {
        GameObject go = Make("Forearm", host.transform);
        // The object stays inactive while fields are set, so the joint is built from them only
        // when it is activated.
        go.SetActive(false);
        var part = go.AddComponent<DamagePart>();
        var config = go.AddComponent<ConfigJoint>();
        config.DP = part;
        config.MoveForce = 120f;
        var body = host.gameObject.AddComponent<Rigidbody>();
        foreach (var (field, value) in new (string, object)[] { ("xLower", -60f), ("xUpper", 20f), ("yLower", -10f), ("yUpper", 30f),
            ("zLower", 0f), ("zUpper", 0f), ("connectedBody", body), ("anchor", Vector3.up), ("connectedAnchor", Vector3.down) })
        {
            Set(config, field, value);
        }
        go.SetActive(true);

        ConfigurableJoint joint = part.CJ;
        Assert.Same(go.GetComponent<ConfigurableJoint>(), joint);
        // The angle ranges come out as midpoints and half-widths: x from -60 to 20 gives a centre
        // of -20 and limits of plus and minus 40, y from -10 to 30 gives a centre of 10 and a
        // limit of 20, and z from 0 to 0 is locked.
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(-20, 10, 0), go.transform.localRotation), 2);
        Assert.Equal(ConfigurableJointMotion.Locked, joint.zMotion);
        Assert.Equal(ConfigurableJointMotion.Limited, joint.angularYMotion);
        Assert.Equal(40f, joint.highAngularXLimit.limit);
        Assert.Equal(-40f, joint.lowAngularXLimit.limit);
        Assert.Equal(20f, joint.angularYLimit.limit);
        Assert.Equal(120f, joint.angularYZDrive.positionSpring);
        Assert.Same(body, joint.connectedBody);
        Assert.Equal(Vector3.up, joint.anchor);
        Assert.Equal(Vector3.down, joint.connectedAnchor);
    }
}
