/*
 * Keeps this object alive across scene loads once it wakes.
 */
using UnityEngine;

public class DontDestroyObjectOnLoad : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(this);
    }
}
