/*
 * Tracks health for one ragdoll limb and turns hits into damage, bone breaks, paralysis,
 * dismemberment and bleeding, reporting each to its host EuphoriaCharacter. Collisions feed
 * TakeDamage and BreakBone according to impact speed. TakeDamage takes from armour first, then
 * from health, and at zero health paralyses the limb and may randomly break or dismember it. A
 * DefinedDamage part keeps its own health but sends hurt, bleeding and animation flags through
 * MainPart and MainPart's host. Broken, paralysed and dismembered flags let each of those effects
 * run at most once.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;


public class DamagePart : MonoBehaviour
{
    [Header("Limb Info")]
    public float health = 100f;

    [Header("Dependencies")]
    public EuphoriaCharacter Host;
    public GameObject[] DismemberObjects;
    public ConfigurableJoint CJ;
    public AudioSource AS;
    public AudioClip BreakSound;
    public AudioClip DismemberSound;
    public DamagePart BoundLimb;
    public DamagePart[] DependentLimb;
    public bool Important;

    [Header("Break bone")]
    public bool breakable = true;

    private float startHealth;
    private bool broken;
    private bool paralyzed;
    public UnityEvent OnParalyze;
    public UnityEvent OnNoHealth;

    [Header("Bleeding")]
    public float bloodFlow = 1f;
    public float bleedDelay = 10f;
    [SerializeField][Range(0f, 0.001f)] public float bloodRegen = 0.001f;
    public float bleedSpawnDelay = 0.1f;

    [Header("Dismember limb")]
    bool dismembered;
    public bool dismemberable;
    public bool collapseOnBreak;
    public bool paralyzeOnBreak;
    public UnityEvent OnBreak;

    [Header("Injure limb")]
    public string[] animationOnHurt;
    public bool collapseOnInjure;
    public UnityEvent OnDamage;

    [Header("Defined Damage Part")]
    public bool DefinedDamage = false;
    public DamagePart MainPart;

    public float TimedDeathMin;
    public float TimedDeathMax;

    public float ArmorHealth = 100;
    public bool Armored;

    void Awake()
    {
        startHealth = health;
    }


    public void Dismember()
    {
        if (!dismembered)
        {
            dismembered = true;

            // A zero delay makes the first Bleed wait only bleedSpawnDelay.
            bleedDelay = 0;

            if (BoundLimb != null)
            {
                BoundLimb.bleedDelay = 0;
                // The limb this one is bound to also starts bleeding at once, and its drive spring
                // is zeroed so it goes limp.
                BoundLimb.StartCoroutine("Bleed");

                JointDrive drive = new JointDrive();

                drive.positionSpring = 0;

                if (BoundLimb.CJ != null)
                {
                    BoundLimb.CJ.angularYZDrive = drive;
                    BoundLimb.CJ.angularXDrive = drive;
                }
            }
            StartCoroutine(Bleed());

            // Parts that cannot be dismembered still get the bleeding above. They skip the joint
            // removal, the revealed objects, the host reactions and the sound below.
            if (!dismemberable)
            {
                return;
            }

            if (CJ != null)
            {
                // Removing the joint detaches the limb from the body it was connected to.
                Destroy(CJ);
            }

            foreach (GameObject Obj in DismemberObjects)
            {
                Obj.SetActive(true);
            }

            foreach (DamagePart Part in DependentLimb)
            {
                // Dependent limbs are flagged as dismembered, so their own Dismember does nothing.
                // Their TakeDamage also returns before the injury effects.
                Part.dismembered = true;
            }

            if (Important)
            {
                Host.Die();
            }

            if (collapseOnBreak)
            {
                Host.Collapse();
            }

            AS.PlayOneShot(DismemberSound);
        }

    }

    public void BreakBone()
    {
        if (!broken)
        {
            broken = true;

            OnBreak.Invoke();

            if (CJ != null)
            {
                // A zero-spring drive stops the joint from chasing its target rotation, so the
                // limb hangs limp.
                JointDrive drive = new JointDrive();
                drive.positionSpring = 0;

                CJ.angularXDrive = drive;
                CJ.angularYZDrive = drive;

                // Only breakable parts also lose their angle limits and can swing freely.
                if (breakable)
                {
                    CJ.angularXMotion = ConfigurableJointMotion.Free;
                    CJ.angularYMotion = ConfigurableJointMotion.Free;
                    CJ.angularZMotion = ConfigurableJointMotion.Free;
                }
            }

            if (collapseOnBreak)
            {
                Host.Collapse();
            }

            if (paralyzeOnBreak)
            {
                Host.Paralyze();
            }

            if (Important)
            {
                Host.Die();
            }

            AS.PlayOneShot(BreakSound);
        }

    }

    public void ParalyzeBone()
    {
        // Paralysis is skipped once the bone is broken, because breaking has already zeroed the
        // drive.
        if (!broken && !paralyzed)
        {
            paralyzed = true;

            OnParalyze.Invoke();

            if (CJ != null)
            {
                JointDrive drive = new JointDrive();
                drive.positionSpring = 0;

                CJ.angularXDrive = drive;
                CJ.angularYZDrive = drive;
            }

            // Uses the same collapse, paralyse and death options as a break, but keeps the angle
            // limits.
            if (collapseOnBreak)
            {
                Host.Collapse();
            }

            if (paralyzeOnBreak)
            {
                Host.Paralyze();
            }

            if (Important)
            {
                Host.Die();
            }

            AS.PlayOneShot(BreakSound);
        }
    }


    void OnCollisionEnter(Collision collision)
    {
        if (!DefinedDamage)
        {
            // Impacts at speed 8 or above deal speed×10−80 damage, so 8 deals 0 and 12 deals 40.
            // From 15 up, which deals 70, the bone also breaks. DefinedDamage parts ignore
            // collisions.
            if (collision.relativeVelocity.magnitude >= 8f)
            {
                float damage = collision.relativeVelocity.magnitude * 10 - 80;
                TakeDamage(damage,false);
            }
            if (collision.relativeVelocity.magnitude >= 15f)
            {
                BreakBone();
            }
        }
    }

    /// <summary>
    /// The dismemberable parameter hides the field of the same name. Here it only gates the random
    /// Dismember call, while the field still decides inside Dismember whether the limb comes off.
    /// </summary>
    public void TakeDamage(float damage, bool dismemberable)
    {
        // While Armored is set, the whole hit goes to ArmorHealth and health is untouched. Only a
        // later hit, after ArmorHealth reaches zero and clears the flag, reaches health.
        if (!Armored)
        {
            if (!DefinedDamage)
            {

                health -= damage;

                if (!Host.hurt)
                {
                    Host.Hurt();
                }

                if (health <= 0f)
                {
                    ParalyzeBone();

                    // Dismembering needs a 1-in-8 roll (Range(0,8) gives 0..7), health at or below
                    // -50, and the caller allowing it. A separate 1-in-4 roll breaks the bone.
                    if (UnityEngine.Random.Range(0, 8) == 5 && health <= -50 && dismemberable)
                    {
                        Dismember();
                    }

                    if (UnityEngine.Random.Range(0, 4) == 2)
                    {
                        BreakBone();
                    }
                }

                // OnNoHealth fires on every hit while health stays at or below zero, not only the
                // first.
                if (health <= 0)
                    OnNoHealth.Invoke();

                // Dismembered limbs still lose health but skip all the injury effects below.
                if (dismembered)
                {
                    return;
                }


                OnDamage.Invoke();

                // Each hit shortens the wait between drips; for example, 30 damage at bloodFlow 1
                // cuts bleedDelay by 15, so 10 becomes -5 and is clamped to 0.
                bleedDelay -= damage / 2 * bloodFlow;


                if (bleedDelay <= 0f)
                {
                    bleedDelay = 0f;
                }


                if (collapseOnInjure)
                {
                    Host.Collapse();
                }

                // Each hit starts another Bleed coroutine, so several can run on one limb at once.
                StartCoroutine(Bleed());

                Host.StartCoroutine(Host.CheckStats());

                // Sets "Hurt" and every name in animationOnHurt to true on the host's Soul.
                Host.Soul.SetBool("Hurt", true);

                foreach (string anim in animationOnHurt)
                {
                    Host.Soul.SetBool(anim, true);
                }
            }
            else
            {
                // A defined-damage part lowers only its own health. Bleeding, hurt state, collapse
                // and animation flags all go to MainPart and its host, and the part never
                // paralyses, breaks or dismembers. Damage is ignored once MainPart is dismembered.
                if (!MainPart.dismembered)
                {
                    health -= damage;

                    if (!MainPart.Host.hurt)
                    {
                        MainPart.Host.Hurt();
                    }

                    if (health <= 0)
                        OnNoHealth.Invoke();

                    OnDamage.Invoke();

                    MainPart.bleedDelay -= damage / 2 * bloodFlow;


                    if (MainPart.bleedDelay <= 0f)
                    {
                        MainPart.bleedDelay = 0f;
                    }


                    if (collapseOnInjure)
                    {
                        MainPart.Host.Collapse();
                    }

                    MainPart.StartCoroutine("Bleed");

                    MainPart.Host.StartCoroutine(MainPart.Host.CheckStats());

                    MainPart.Host.Soul.SetBool("Hurt", true);

                    foreach (string anim in animationOnHurt)
                    {
                        MainPart.Host.Soul.SetBool(anim, true);
                    }

                    // A non-zero TimedDeathMax schedules the host's death through DieIn on every
                    // such hit.
                    if (TimedDeathMax != 0)
                    {
                        MainPart.Host.StartCoroutine(MainPart.Host.DieIn(TimedDeathMin,TimedDeathMax));
                    }
                }
            }
        }
        else
        {
            if (!DefinedDamage)
            {
                ArmorHealth -= damage;
                if (!Host.hurt)
                {
                    Host.Hurt();
                }
                if (ArmorHealth <= 0)
                {
                    Armored = false;
                }
            }
            else
            {
                // Armour damage lands on MainPart; when that armour is gone, both MainPart and
                // this part drop their Armored flag.
                MainPart.ArmorHealth -= damage;

                if (!MainPart.Host.hurt)
                {
                    MainPart.Host.Hurt();
                }

                if (MainPart.ArmorHealth <= 0)
                {
                    MainPart.Armored = false;
                    Armored = false;
                }
            }
        }

    }

    public IEnumerator Bleed()
    {
        // The wait grows as blood runs out, because bleedDelay is divided by the remaining
        // fraction. For example, bleedDelay 2 with half the starting blood waits 2/0.5 = 4
        // seconds, plus bleedSpawnDelay.
        yield return new WaitForSeconds(bleedDelay / (Host.BloodML / Host.startBlood) + bleedSpawnDelay);

        Quaternion direction = Quaternion.LookRotation(Vector3.down);
        Quaternion randomSpread = UnityEngine.Random.rotation;

        // Tilts the straight-down ray by up to 5 degrees toward a random rotation, so the drops
        // scatter.
        direction = Quaternion.RotateTowards(direction,randomSpread,UnityEngine.Random.Range(0f,5f));

        //casting ray from limb to ground
        RaycastHit hit;
        if (Physics.Raycast(transform.position, direction*Vector3.forward, out hit, 100,Host.BleedMask))
        {        
            //if surface is eligible to get blood, spawning decal
            if (hit.collider != null && hit.transform.tag != "Blood")
            {
                // The decal is oriented to face along the surface normal.
                Instantiate(Host.BloodDropDecal, hit.point,Quaternion.FromToRotation(Vector3.forward, hit.normal));
            }
            //if there is already one, grow it in size
            else
            if (hit.transform.tag == "Blood")
            {
                // An existing Blood decal is grown instead of being stacked with a new one.
                hit.transform.GetComponent<BloodDecal>().Grow();
            }
        }
        //lose some blood
        Host.BloodML -= 1;

        bleedDelay += bloodRegen;

        // The drip repeats while the host's blood is not negative and bleedDelay is at most 10.
        // Since bloodRegen raises the delay on each drip, bleeding slowly eases off.
        if (Host.BloodML >= 0 && bleedDelay <= 10)
        {
            StartCoroutine(Bleed());
        }
    }
}
