/*
 * Destroys the component assigned in the inspector whenever DestroyComponentFunc is called.
 */
using UnityEngine;

public class DestroyComponent : MonoBehaviour
{
    public Component component;

    public void DestroyComponentFunc()
    {
        Destroy(component);
    }
}
