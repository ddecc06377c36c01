using UnityEngine;

/// <summary>
/// A blood pool on a surface; each drop that lands on it makes it wider.
/// </summary>
public class BloodDecal : MonoBehaviour
{
    public float GrowPerDrop = 0.05f;

    public void Grow()
    {
        transform.localScale += new Vector3(GrowPerDrop, GrowPerDrop, 0f);
    }
}
