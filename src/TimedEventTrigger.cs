/*
 * Fires a UnityEvent when any collider enters this object's trigger, after a random delay between
 * minDelay and maxDelay. It then blocks new triggers for TimeUntilNextPossibleUse seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TimedEventTrigger : MonoBehaviour
{
    public float minDelay = 0;
    public float maxDelay = 0;
    public UnityEvent Event;
    public float TimeUntilNextPossibleUse = 5;
    private bool useAble = true;

    public IEnumerator TriggerEvent()
    {
        if (useAble)
        {
            // Cleared before the delay, so entries during the wait are ignored; a maxDelay of 0
            // skips the wait, and the cooldown starts only after the event fires.
            useAble = false;

            if (maxDelay != 0)
            {
                yield return new WaitForSeconds(Random.Range(minDelay, maxDelay));
            }

            Event.Invoke();
            StartCoroutine(Countdown());
        }
    }

    public IEnumerator Countdown()
    {
        yield return new WaitForSeconds(TimeUntilNextPossibleUse);
        useAble = true;
    }
    
    private void OnTriggerEnter(Collider other)
    {
        StartCoroutine(TriggerEvent());
    }
}
