/*
 * Downloads the text at URL when the scene starts and puts it into the Text component. It shows a
 * loading message while waiting and an error message if the request fails.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewsLoader : MonoBehaviour
{
    public string URL;
    public Text _text;
    private string webContent = string.Empty;
    private bool convertSuccesful = false;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(Check());
    }

    public IEnumerator Check()
    {
        _text.text = "Loading...";
        using WWW www = new WWW(URL);
        // Yielding the WWW object suspends the coroutine until the download finishes.
        yield return www;
        if (www.error != null)
        {
            Debug.Log("Error at page: " + www.error);
            _text.text = "Error loading";
        }
        else
        {
            Debug.Log("Done loading news");
            webContent = www.text;
            _text.text = webContent;
        }
    }
}
