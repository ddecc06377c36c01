/*
 * On Awake, creates an EventSystem with a standalone input module when the scene has none, so UI
 * input still works.
 */
using UnityEngine;

public class EventSystemChecker : MonoBehaviour 
{
    private void Awake() 
    {
        if(!FindObjectOfType<UnityEngine.EventSystems.EventSystem>()) 
        {
            GameObject eventSystem = new GameObject("EventSystem");
            eventSystem.AddComponent<UnityEngine.EventSystems.EventSystem>();
            eventSystem.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>().forceModuleActive = true;
        }
    }
}
