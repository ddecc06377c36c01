/*
 * Runs one hand-held weapon, which the melee flag makes either a ranged gun or a melee weapon.
 * Update reads input through CF2Input to fire at fireRate, start reloads and toggle aiming. Shoot
 * raycasts from the camera, damages any DamagePart it hits and spawns impact effects. Spread is
 * shared state: each ranged shot widens currentSpreadAngle, FixedUpdate eases it back toward the
 * aimed or unaimed base, and Update scales the crosshair from it.
 */
using System.Collections;
using System.Collections.Generic;
using ControlFreak2;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;

public class Gun : MonoBehaviour
{
    [Header("Gun Stats")]
    public float Damage = 10f;
    public float fireRate = 5f;
    public int shotFragments = 8;
    public float spreadAngle = 10f;
    public int ClipSize = 10;
    public float ReloadTime = 2f;
    [Header("Gun Info")]
    public string gunName;
    /// <summary>
    /// Divides the base spread while aiming, e.g. a 10 degree spread with a multiplier of 2 gives
    /// 5.
    /// </summary>
    [Range(2, 10)] public float aimMultiplier = 2f;
    private float nextTimeToFire = 0f;
    public float meleeKnockback = 500f;
    public bool Aiming;
    /// <summary>
    /// Rounds left in the clip; Awake sets it to ClipSize, and Unity runs Awake before the first
    /// OnEnable.
    /// </summary>
    int AmmoLeft;
    bool Reloading;
    public GameObject Crosshair;

    [Header("Gun Dependencies")]
    public AudioSource AS;
    public Camera FpsCam;
    public GameObject ImpactBody;
    public GameObject Impact;
    public GameObject ImpactHole;
    public GameObject ImpactBodyHole;
    public WeaponController WC;
    public Animator animState;
    public Animator animWeapon;
    public ParticleSystem MuzzleFlash;
    float aimSpreadAngle;
    float currentSpreadAngle;
    public LayerMask layerMask;
    public Text feedback;
    float crosshairSize;
    public RigidbodyFirstPersonController controller;
    [Header("Melee")]
    public bool melee;
    public float meleeRange;
    public float meleeAttackDelay;
    public AudioClip MeleeHitBody;
    public AudioClip MeleeHitFloor;
    public AudioClip MeleeSwing;

    void OnEnable()
    {
        if (!melee)
        {
            // Each enable restarts from the unaimed base spread and discards any spread built up
            // before the gun was disabled.
            currentSpreadAngle = spreadAngle;
            aimSpreadAngle = spreadAngle / aimMultiplier;
            feedback.text = gunName + " (" + AmmoLeft + " / " + ClipSize + ")";
        }
        else
        {
            feedback.text = gunName;
        }
    }

    private void Awake()
    {
        AmmoLeft = ClipSize;
    }

    /// <summary>
    /// Clears aim and reload state so the gun can be used when re-enabled; otherwise Reloading is
    /// cleared only at the end of the Reload coroutine.
    /// </summary>
    private void OnDisable()
    {
        if (!melee)
        {
            animState.SetBool("Reloading", false);
            animState.SetBool("Aiming", false);
            Aiming = false;
            Reloading = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Melee weapons also need AmmoLeft of at least one but never spend it. The cooldown is one
        // over fireRate seconds, e.g. 0.2 seconds at 5 shots per second.
        if (CF2Input.GetMouseButton(0) && Time.time >= nextTimeToFire && AmmoLeft >= 1 && Reloading == false)
        {
            if(melee == false) { AmmoLeft -= 1; }
            nextTimeToFire = Time.time + 1f / fireRate;
            StartCoroutine("Shoot");
        }
        else if (melee == false && Reloading == false && CF2Input.GetKeyDown(KeyCode.R))
        {
            Reloading = true;
            StartCoroutine("Reload");
        }

        if (CF2Input.GetMouseButtonDown(1) && Reloading == false && melee == false)
        {
            Aiming = !Aiming;
        }
        // The crosshair scale is a sixth of the spread, so 10 degrees gives a scale of about 1.67.
        crosshairSize = currentSpreadAngle / 6;
        Crosshair.transform.localScale = new Vector3(crosshairSize, crosshairSize, crosshairSize);
    }

    void FixedUpdate()
    {
        if(melee == false)
        {
            if (Aiming)
            {
                animState.SetBool("Aiming", true);
                if (currentSpreadAngle >= aimSpreadAngle)
                {
                    Debug.Log("Aiming");
                    // C# reads the left operand before evaluating the inner assignment, so the net
                    // result is a drop of 4 percent of the gap to aimSpreadAngle on each physics
                    // step; e.g. a spread of 20 moving toward 10 becomes 19.6. While aiming, a
                    // value below the target is left alone.
                    currentSpreadAngle -= (.01f * ((currentSpreadAngle -= aimSpreadAngle) * 4));
                }
            }
            else
            {
                animState.SetBool("Aiming", false);
                if (currentSpreadAngle >= spreadAngle)
                {
                    currentSpreadAngle -= (.01f * ((currentSpreadAngle -= spreadAngle) * 4));
                }
                else if (currentSpreadAngle <= spreadAngle - .1f)
                {
                    // Spread can sit below the unaimed base after aiming ends, and anything more
                    // than 0.1 below it is snapped straight back up.
                    currentSpreadAngle = spreadAngle;
                }
            }
        }
    }

    /// <summary>
    /// Started by name from Update. A ranged shot plays the sound, restarts the muzzle flash after
    /// 0.01 seconds and casts shotFragments rays. A melee attack plays the swing sound, waits
    /// meleeAttackDelay and casts one ray limited to meleeRange.
    /// </summary>
    public IEnumerator Shoot()
    {
        if (animWeapon != null) { animWeapon.Play("Shoot"); }

        if (!melee)
        {
            AS.pitch = Random.Range(.9f, 1.1f);
            AS.PlayOneShot(AS.clip);
            MuzzleFlash.Stop();
            // Passes a quarter of the shot interval, e.g. 0.05 seconds at 5 shots per second.
            WC.Shoot(.25f / fireRate);
            feedback.text = gunName + " (" + AmmoLeft + " / " + ClipSize + ")";
            yield return new WaitForSeconds(.01f);
            MuzzleFlash.Play();
        }
        else
        {
            AS.pitch = Random.Range(.9f, 1.1f);
            AS.PlayOneShot(MeleeSwing);
            yield return new WaitForSeconds(meleeAttackDelay);
        }

        if (!melee)
        {
            // The recoil passed to the mouse look is Damage times shotFragments over 6 in both aim
            // states, about 13.3 for the defaults of 10 and 8.
            if (Aiming) { controller.mouseLook.Shoot(Damage * shotFragments / 6); } else { controller.mouseLook.Shoot((Damage * shotFragments) / 6); }
            for (int i = 0; i < shotFragments; i++)
            {
                RaycastHit hit;
                Quaternion direction = Quaternion.LookRotation(FpsCam.transform.forward);
                Quaternion randomSpread = Random.rotation;
                // Turns the camera direction toward a random rotation by a random angle up to the
                // current spread, so a wider spread scatters fragments further.
                direction = Quaternion.RotateTowards(direction, randomSpread, Random.Range(0, currentSpreadAngle)); // rotates the spread

                if (Physics.Raycast(FpsCam.transform.position, direction * Vector3.forward, out hit, Mathf.Infinity, layerMask))
                {
                    Debug.Log(hit.transform.name);

                    if (hit.transform.tag == "DamageSystem")
                    {
                        AS.pitch = Random.Range(.9f, 1.1f);
                        AS.PlayOneShot(MeleeHitBody);
                        hit.collider.gameObject.GetComponent<DamagePart>().TakeDamage(Damage, true);
                        GameObject impactBody = Instantiate(ImpactBody, hit.point, FpsCam.transform.rotation);
                        impactBody.transform.parent = hit.transform;

                        // No hole effect is added where the struck collider is tagged BulletHole.
                        if (hit.collider.tag != "BulletHole")
                        {
                            GameObject impactParticle = Instantiate(ImpactBodyHole, hit.point, Quaternion.LookRotation(hit.normal));
                            impactParticle.transform.parent = hit.transform;
                            impactParticle.transform.position = hit.point;
                        }

                        Destroy(impactBody, 5.0f);
                    }
                    else
                    {
                        AS.PlayOneShot(MeleeHitFloor);
                    GameObject impactGO = Instantiate(Impact, hit.point, Quaternion.LookRotation(hit.normal));

                    if (hit.collider.tag != "BulletHole")
                    {
                        Instantiate(ImpactHole, hit.point, Quaternion.LookRotation(hit.normal));
                    }
                    
                        Destroy(impactGO, 5.0f);
                    }

                    // Only the last fragment pushes a rigidbody, with a force of Damage times 50,
                    // which is 500 for a damage of 10. If that fragment misses or hits no
                    // rigidbody, nothing is pushed.
                    if (hit.rigidbody != null && i == shotFragments - 1)
                    {
                        hit.rigidbody.AddForce(-hit.normal * (Damage * 50));
                    }
                }
            }
            // Each ranged shot widens the spread by Damage over 10 per fragment, which is 8
            // degrees for the defaults, and FixedUpdate then eases it back.
            currentSpreadAngle += (Damage / 10) * shotFragments;
        }
        else
        {
            RaycastHit hit;
            Quaternion direction = Quaternion.LookRotation(FpsCam.transform.forward);


            if (Physics.Raycast(FpsCam.transform.position, direction * Vector3.forward, out hit, meleeRange, layerMask))
            {
                AS.pitch = Random.Range(.9f, 1.1f);
                AS.PlayOneShot(AS.clip);
                Debug.Log(hit.transform.name);
                
                if(hit.transform.tag == "DamageSystem")
                {
                    hit.transform.GetComponent<DamagePart>().TakeDamage(Damage, false);
                    GameObject impactBody = Instantiate(ImpactBody, hit.point, FpsCam.transform.rotation);
                    impactBody.transform.parent = hit.transform;
                    Destroy(impactBody, 5.0f);

                } else
                {
                    GameObject impactGO = Instantiate(Impact, hit.point, Quaternion.LookRotation(hit.normal));
                    Destroy(impactGO, 5.0f);
                }
                

            }

            // After a miss the hit struct holds no collider, so this pushes something only when
            // the ray struck a rigidbody.
            if (hit.rigidbody != null)
            {
                hit.rigidbody.AddForce(-hit.normal * meleeKnockback);
            }


        }

        
    }

    /// <summary>
    /// Cancels aiming for the ReloadTime wait, then refills the clip and updates the ammo text.
    /// Update will not fire or start another reload until Reloading is cleared here.
    /// </summary>
    public IEnumerator Reload()
    {
        animState.SetBool("Reloading", true);
        Aiming = false;
        yield return new WaitForSeconds(ReloadTime);
        AmmoLeft = ClipSize;
        feedback.text = gunName + " (" + AmmoLeft + " / " + ClipSize + ")";
        animState.SetBool("Reloading", false);
        Reloading = false;
    }

}
