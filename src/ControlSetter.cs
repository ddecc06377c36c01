/*
 * On every enable, pushes ControlType to the shared GameSetup instance.
 */
using UnityEngine;

public class ControlSetter : MonoBehaviour
{
    public int ControlType;

    private void OnEnable()
    {
        GameSetup.GS.SetControls(ControlType);
    }
}
