/*
 * Invokes the UnityEvent stored at the given index of its array.
 */
using UnityEngine;
using UnityEngine.Events;

public class SuperEvent : MonoBehaviour
{
    public UnityEvent[] _event;

    public void TriggerEvent(int nr)
    {
        _event[nr].Invoke();
    }
}
