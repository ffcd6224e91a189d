/*
 * Menu button handlers that switch scenes or quit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ButtonControls : MonoBehaviour
{
    public void OnPlayLocalClick()
    {
        SceneManager.LoadScene("game", LoadSceneMode.Single);
    }

    public void OnMultiplayerClick()
    {
        SceneManager.LoadScene("multiplayer_lobby", LoadSceneMode.Single);
    }

    public void OnOptionsClick()
    {
        // Additive, so the options scene opens over the menu, which stays loaded underneath.
        SceneManager.LoadScene("options", LoadSceneMode.Additive);
    }

    public void OnQuitClick()
    {
        Application.Quit();
    }
}
