using UnityEngine;

/// <summary>
/// Copies Frequency into the filter every frame so animated or inspector edits apply immediately.
/// </summary>
public class LowPassFrequency : MonoBehaviour {
    [SerializeField] [Range(10, 22000)] public int Frequency = 22000;

    public AudioLowPassFilter ALPF;

    // Update is called once per frame
    void Update ()
    {
        ALPF.cutoffFrequency = Frequency;
    }
}
