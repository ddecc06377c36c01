using UnityEngine;

/// <summary>
/// Kicks the weapon model back on each shot and returns it to where it rests once the kick time
/// has passed.
/// </summary>
public class WeaponController : MonoBehaviour
{
    public Vector3 KickOffset = new Vector3(0f, 0f, -0.1f);

    private Vector3 restPosition;
    private float returnTime;

    private void Awake()
    {
        restPosition = transform.localPosition;
    }

    public void Shoot(float duration)
    {
        transform.localPosition = restPosition + KickOffset;
        returnTime = Time.time + duration;
    }

    void Update()
    {
        if (Time.time >= returnTime)
        {
            transform.localPosition = restPosition;
        }
    }
}
