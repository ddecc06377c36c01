/*
 * Drives a menu of animated screens in which only one screen has its Open flag set, and the first
 * screen opens at start. Its other methods reload the scene named Menu, play the button click clip
 * and quit the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Menu : MonoBehaviour
{
    public Animator[] Screens;
    public AudioSource AS;
    
    private void Start()
    {
        Screens[0].SetBool("Open", true);
    }

    public void Reload()
    {
        SceneManager.LoadScene("Menu");
    }

    /// <summary>
    /// An index outside the array closes every screen.
    /// </summary>
    public void EnterScreen(int nr)
    {
        int i = 0;


        foreach (Animator item in Screens)
        {
            if(i == nr)
            {
                item.SetBool("Open", true);
            }
            else
            {
                item.SetBool("Open", false);
            }
            i++;
        }
    }

    public void PressButton()
    {
        AS.PlayOneShot(AS.clip);
    }

    public void Quit()
    {
        Application.Quit();
    }
}
