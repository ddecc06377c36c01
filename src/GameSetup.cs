/*
 * Sets up the level on wake: it publishes itself through the static GS field, caps the frame rate
 * at 60 and moves the player to the object tagged Spawn. Its other methods clear tagged blood and
 * decal objects, toggle the UI with F12 and choose one active control scheme.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ControlFreak2;
using UnityStandardAssets.Characters.FirstPerson;

public class GameSetup : MonoBehaviour
{
    public static GameSetup GS;
    public GameObject SpawnObject;
    public GameObject[] Controls;
    public GameObject[] UI;
    public GameObject Player;

    private void Awake()
    {
        GS = this;
        Application.targetFrameRate = 60;

        GameObject spawn = GameObject.FindGameObjectWithTag("Spawn");
        Player.transform.position = spawn.transform.position;
        Player.transform.rotation = spawn.transform.rotation;
    }

    public void ClearBlood()
    {
        GameObject[] blood = GameObject.FindGameObjectsWithTag("Blood");
        StartCoroutine(DestroyObjects(blood));
    }

    /// <summary>
    /// Destroys the objects in batches of 25, waiting for the end of the frame after each batch; 60
    /// objects take three frames, with 25, 25 and then 10 destroyed.
    /// </summary>
    public  IEnumerator DestroyObjects(GameObject[] GO)
    {
        int nr = 0;
        for (int i = 0; i < GO.Length; i++)
        {
            Destroy(GO[i]);
            if(++nr == 25) { nr = 0; yield return new WaitForEndOfFrame(); }
        }
    }

    public void ClearDecals()
    {
        GameObject[] decals = GameObject.FindGameObjectsWithTag("Decal");
        StartCoroutine(DestroyObjects(decals));
    }

    private void Update()
    {
        if (CF2Input.GetKeyDown(KeyCode.F12))
        {
            for (int i = 0; i < UI.Length; i++)
            {
                UI[i].SetActive(!UI[i].activeInHierarchy);
            }

            // The cursor follows the first UI object: it is locked and hidden while that object is
            // shown.
            if (UI[0].activeInHierarchy)
            {
                CFCursor.lockState = CursorLockMode.Locked;
                CFCursor.visible = false;
            }
            else
            {
                CFCursor.lockState = CursorLockMode.None;
                CFCursor.visible = true;
            }
        }
    }

    /// <summary>
    /// Activates the control object at index type and deactivates every other entry in Controls.
    /// </summary>
    public void SetControls(int type)
    {
        for (int i = 0; i < Controls.Length; i++)
        {
            if(Controls[i] == Controls[type])
            {
                Controls[i].SetActive(true);
            }
            else
            {
                Controls[i].SetActive(false);
            }
        }
    }
}
