/*
 * Toggles a menu panel each time ToggleKey is pressed. When IncludeMouseToggle is set, it also
 * frees the cursor while the panel is open and locks it while the panel is closed.
 */
using UnityEngine;
using ControlFreak2;

public class MenuHandler : MonoBehaviour
{
    public GameObject MenuPanel;
    public KeyCode ToggleKey = KeyCode.Q;
    public bool IncludeMouseToggle = true;

    // Update is called once per frame
    void Update()
    {
        if (CF2Input.GetKeyDown(ToggleKey))
        {
            if (IncludeMouseToggle)
            {
                // The cursor state is chosen from the panel's state before the toggle below flips
                // it.
                if (!MenuPanel.activeInHierarchy)
                {
                    CFCursor.lockState = CursorLockMode.None;
                    CFCursor.visible = true;
                }
                else
                {
                    CFCursor.lockState = CursorLockMode.Locked;
                    CFCursor.visible = false;
                }
            }
            MenuPanel.SetActive(!MenuPanel.activeInHierarchy);
        }
    }
}
