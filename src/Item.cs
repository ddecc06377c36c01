/*
 * Shows the GameObject's name in the feedback text whenever the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class Item : MonoBehaviour
{
    public Text feedback;

    private void OnEnable()
    {
        feedback.text = transform.name;
    }
}
