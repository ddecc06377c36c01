/*
 * Randomizes one ragdoll character's looks, armor, blood volume and voice pitch when it wakes,
 * then tracks its condition through the public flags dead, collapsed and hurt. Damage handlers
 * elsewhere drive it by lowering BloodML and calling the noise, Hurt, Choke, Collapse, Paralyze or
 * Die methods. Once CheckStats is started, it turns blood loss into Collapse and then Die.
 * Collapse, Paralyze and Die work by rewriting ConfigurableJoint angular drives, while MouthAnim
 * swaps between three mouth objects to match the voice clip and the collapsed state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EuphoriaCharacter : MonoBehaviour
{
    public SkinnedMeshRenderer Skin;
    public MeshRenderer Hair;
    public MeshRenderer[] Iris;
    public Texture[] Skins;
    public Texture[] HairStyles;
    public Color32[] IrisColors;
    public GameObject[] FacialHair;
    public Animator[] Anims;
    public ConfigurableJoint[] Joints;
    public ConfigurableJoint[] Thighs;
    public AudioSource Voice;
    public AudioSource Dialogue;
    /// <summary>
    /// Current blood in millilitres; Awake fills it with 4500 to 5500 and CheckStats compares it
    /// with fixed thresholds.
    /// </summary>
    public float BloodML;
    /// <summary>
    /// Copy of the blood amount rolled in Awake.
    /// </summary>
    public float startBlood;
    public GameObject BloodDropDecal;
    public LayerMask BleedMask;
    public bool dead;
    public bool collapsed;
    /// <summary>
    /// Set true when CheckStats first runs and not cleared anywhere in this class.
    /// </summary>
    public bool calculating;
    public ConfigurableJoint Pelvis;
    public AudioClip[] NeckHit;
    public AudioClip[] ChokeSounds;
    public AudioClip[] HeadHit;
    public AudioClip[] OtherDamage;
    public AudioClip[] Greet;

    public Animator Soul;
    public CopyMotion[] MotionSyncs;

    public GameObject NeutralMouth;
    public GameObject AgonyMouth;
    public GameObject OpenMouth;
    public bool hurt;

    public bool mayBeArmored;
    public DamagePart[] ChestArmor;
    public DamagePart HeadArmor;
    public GameObject[] ChestArmorPieces;
    public GameObject HeadArmorPiece;

    void Awake()
    {
        // Random.Range on ints excludes the upper bound, so this is a one in five chance, and the
        // head armor below adds a one in three chance inside it.
        if (mayBeArmored && Random.Range(0, 5) == 4)
        {
            for (int i = 0; i < ChestArmor.Length; i++)
            {
                ChestArmor[i].Armored = true;
            }
            for (int i = 0; i < ChestArmorPieces.Length; i++)
            {
                ChestArmorPieces[i].SetActive(true);
            }
            if (Random.Range(0, 3) == 2)
            {
                HeadArmor.Armored = true;
                HeadArmorPiece.SetActive(true);
            }
        }

        Skin.material.mainTexture = Skins[Random.Range(0, Skins.Length)];
        Hair.material.mainTexture = HairStyles[Random.Range(0, HairStyles.Length)];

        // One in four characters gets a single randomly chosen facial hair object.
        if (Random.Range(0, 4) == 3)
        {
            FacialHair[Random.Range(0, FacialHair.Length)].SetActive(true);
        }


        //color eyes
        int eyecol = Random.Range(0, IrisColors.Length);
        // One color index is picked before the loop, so every iris gets the same color.
        for (int i = 0; i < Iris.Length; i++)
        {
            Iris[i].material.color = IrisColors[eyecol];
        }

        BloodML = Random.Range(4500f, 5500f);
        startBlood = BloodML;

        //pitch voice
        float newpitch = Random.Range(0.8f, 1.1f);
        Voice.pitch = newpitch;
        // The dialogue source plays 0.1 higher than the voice, e.g. 0.9 against a voice pitch of
        // 0.8.
        Dialogue.pitch = newpitch + 0.1f;
    }

    /// <summary>
    /// Checks blood every ten seconds by starting a fresh copy of itself after each wait, and the
    /// chain ends on the first pass that finds dead set. Starting from 5000 ml, losing 1500
    /// collapses the character and losing 2500 kills it. Both can happen in one pass if blood falls
    /// below 2500 between checks.
    /// </summary>
    public IEnumerator CheckStats()
    {
        if (dead) yield break;
        calculating = true;
        if (BloodML <= 3500 && !collapsed)
        {
            Collapse();
        }

        if (BloodML <= 2500)
        {
            Die();
        }

        yield return new WaitForSeconds(10);
        StartCoroutine(CheckStats());
    }

    /// <summary>
    /// Plays a random greeting with a one in three chance, but only while the character is neither
    /// hurt nor dead.
    /// </summary>
    public void GreetPlayer()
    {
        
        if (!hurt)
        {
            if (!dead && Random.Range(0, 3) == 2)
            {
                Dialogue.clip = Greet[Random.Range(0, Greet.Length)];
                Dialogue.Play();
            }
        }
    }

    /// <summary>
    /// Skips when the voice is already playing, so a new hit never cuts off a sound in progress;
    /// MakeNoiseHead and MakeNoiseOther follow the same pattern with their own clip arrays.
    /// </summary>
    public void MakeNoiseNeck()
    {
        if (!Voice.isPlaying && !dead)
        {
            Voice.clip = NeckHit[Random.Range(0, NeckHit.Length)];
            Voice.Play();
            StartCoroutine(MouthAnim());
        }
    }

    public void Hurt()
    {
        hurt = true;
        // Disabling the dialogue source stops any greeting that is still playing.
        Dialogue.enabled = false;
    }

    /// <summary>
    /// Unlike the noise methods, this checks neither dead nor isPlaying, and it replaces any
    /// current voice clip with a looping choke sound.
    /// </summary>
    public void Choke()
    {
        Voice.loop = true;
        Voice.clip = ChokeSounds[Random.Range(0, ChokeSounds.Length)];
        Voice.Play();
        // Jumps to a random point in the clip after starting it, so the loop does not always begin
        // at the clip's start.
        Voice.time = Random.Range(0f, Voice.clip.length);
        StartCoroutine(MouthAnim());
    }

    public void MakeNoiseHead()
    {
        if (!Voice.isPlaying && !dead)
        {
            Voice.clip = HeadHit[Random.Range(0, HeadHit.Length)];
            Voice.Play();
            StartCoroutine(MouthAnim());
        }
    }

    public void MakeNoiseOther()
    {
        if (!Voice.isPlaying && !dead)
        {
            Voice.clip = OtherDamage[Random.Range(0, OtherDamage.Length)];
            Voice.Play();
            StartCoroutine(MouthAnim());
        }
    }

    /// <summary>
    /// Shows the open mouth for one length of the current voice clip, then shows the agony mouth if
    /// collapsed or the neutral mouth otherwise. If the character died in the meantime, the open
    /// mouth stays as it is. For a looping choke clip, the switch still happens after one clip
    /// length.
    /// </summary>
    public IEnumerator MouthAnim()
    {
        if (dead) yield break;
        OpenMouth.SetActive(true);
        NeutralMouth.SetActive(false);
        AgonyMouth.SetActive(false);

        yield return new WaitForSeconds(Voice.clip.length);
        if (!dead)
        {
            if (collapsed)
            {
                OpenMouth.SetActive(false);
                NeutralMouth.SetActive(false);
                AgonyMouth.SetActive(true);
            }
            else
            {
                OpenMouth.SetActive(false);
                NeutralMouth.SetActive(true);
                AgonyMouth.SetActive(false);
            }
        }
    }

    public void Die()
    {
        // A fresh JointDrive with zero spring and zero damper applies no pull toward the target
        // rotation, which leaves the joints limp.
        JointDrive relax = new JointDrive();
        dead = true;
        relax.positionSpring = 0;
        relax.positionDamper = 0;
        Voice.enabled = false;
        // Re-reads every ConfigurableJoint under this object, replacing the Joints array set in
        // the inspector.
        Joints = this.GetComponentsInChildren<ConfigurableJoint>();
        for (int i = 0; i < Joints.Length; i++)
        {
            if(Joints[i] != null)
            {
                // The pelvis drive is left untouched here; Collapse and Paralyze relax it
                // separately.
                if (Joints[i] != Pelvis)
                {
                    Joints[i].angularXDrive = relax;
                    Joints[i].angularYZDrive = relax;
                }
            }
        }
        for (int i = 0; i < MotionSyncs.Length; i++)
        {
            MotionSyncs[i].enabled = false;
        }
        // Speed 0 freezes each animator in its current pose.
        for (int i = 0; i < Anims.Length; i++)
        {
            Anims[i].speed = 0;
        }
        Soul.enabled = false;
    }

    /// <summary>
    /// Sets the Misery flag on Soul even when dead, but changes joint drives only while alive: the
    /// pelvis goes fully limp and the thighs keep a weak spring of 10.
    /// </summary>
    public void Collapse()
    {
        collapsed = true;
        Soul.SetBool("Misery", true);
        if (!dead)
        {
            JointDrive relax = new JointDrive();
            relax.positionSpring = 0;
            relax.positionDamper = 0;
            Pelvis.angularXDrive = relax;
            Pelvis.angularYZDrive = relax;

            relax.positionSpring = 10;
            relax.positionDamper = 0;

            for (int i = 0; i < Thighs.Length; i++)
            {
                if (Thighs[i] != null)
                {
                    if (Thighs[i] != Pelvis)
                    {
                        Thighs[i].angularXDrive = relax;
                        Thighs[i].angularYZDrive = relax;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Works like Collapse but stiffer. Every child joint except the pelvis gets a spring of 160,
    /// and then the thighs are overwritten with 50, so the order of the two loops decides the thigh
    /// value.
    /// </summary>
    public void Paralyze()
    {
        collapsed = true;
        Soul.SetBool("Misery", true);
        if (!dead)
        {
            JointDrive relax = new JointDrive();
            relax.positionSpring = 0;
            relax.positionDamper = 0;
            Pelvis.angularXDrive = relax;
            Pelvis.angularYZDrive = relax;


            relax.positionSpring = 160;
            relax.positionDamper = 0;

            Joints = this.GetComponentsInChildren<ConfigurableJoint>();
            for (int i = 0; i < Joints.Length; i++)
            {
                if (Joints[i] != null)
                {
                    if (Joints[i] != Pelvis)
                    {
                        Joints[i].angularXDrive = relax;
                        Joints[i].angularYZDrive = relax;
                    }
                }
            }

            relax.positionSpring = 50;
            relax.positionDamper = 0;

            for (int i = 0; i < Thighs.Length; i++)
            {
                if (Thighs[i] != null)
                {
                    if (Thighs[i] != Pelvis)
                    {
                        Thighs[i].angularXDrive = relax;
                        Thighs[i].angularYZDrive = relax;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Splits the delay into two random waits of half the range each, collapsing after the first
    /// and dying after the second. For min 10 and max 20, each wait is 5 to 10 seconds, so death
    /// comes 10 to 20 seconds after the start.
    /// </summary>
    public IEnumerator DieIn(float min, float max)
    {
        yield return new WaitForSeconds(Random.Range(min / 2, max / 2));
        Collapse();
        yield return new WaitForSeconds(Random.Range(min / 2, max / 2));
        Die();
    }
}
