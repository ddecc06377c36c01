/*
 * At start, unlocks and shows the cursor through ControlFreak2's cursor wrapper.
 */
using UnityEngine;

public class CursorLock : MonoBehaviour
{
    void Start()
    {
        ControlFreak2.CFCursor.lockState = CursorLockMode.None;
        ControlFreak2.CFCursor.visible = true;
    }
}
