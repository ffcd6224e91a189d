/*
 * Options screen loaded additively over another scene. It takes the live GameSettings object held
 * by the persistent GameBehaviour and fills the resolution dropdown from Screen.resolutions. Every
 * UI change is written straight into that object, and ApplyChanges applies and saves it. Escape
 * unloads the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class OptionsControls : MonoBehaviour
{
    public Toggle fullscreenToggle;
    public Dropdown resolutionDropdown;

    public AudioSource musicSource, volumeSource;

    private Resolution[] resolutions;

    private GameSettings gameSettings;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SceneManager.UnloadSceneAsync("options");
        }
    }

    void Start()
    {
        // Needs an object named GameSettings carrying GameBehaviour. The settings object is shared
        // by reference, so edits reach GameBehaviour's copy directly.
        gameSettings = GameObject.Find("GameSettings").GetComponent<GameBehaviour>().gameSettings;

        resolutions = Screen.resolutions;
        Debug.Log(resolutions.Length);

        resolutionDropdown.options.Clear();

        for (int i = 0; i < resolutions.Length; i++)
        {
            Resolution res = resolutions[i];

            resolutionDropdown.options.Add(new Dropdown.OptionData(res.ToString()));

            // A saved index is reassigned on each pass, so only the final assignment, made once
            // all options exist, counts. With none saved, the entry matching the current width,
            // height and refresh rate is picked.
            if (gameSettings.resolutionIndex != -1)
            {
                resolutionDropdown.value = gameSettings.resolutionIndex;
            }
            else if (Screen.currentResolution.width == res.width && Screen.currentResolution.height == res.height && Screen.currentResolution.refreshRate == res.refreshRate)
            {
                resolutionDropdown.value = i;
            }
        }

        fullscreenToggle.isOn = Screen.fullScreen;
    }

    public void OnFullscreenToggle(bool value)
    {
        gameSettings.fullscreen = value;
    }

    public void OnResolutionChanged(Dropdown dropdown)
    {
        gameSettings.resolutionIndex = dropdown.value;
    }

    public void OnTextureQualityChanged(Dropdown dropdown)
    {
        gameSettings.textureQuality = dropdown.value;
    }

    public void OnMusicChanged(float value)
    {
        // Sets both at once so the change is heard immediately, before ApplyChanges.
        musicSource.volume = gameSettings.music = value;
    }

    public void OnVolumeChanged(float value)
    {
        volumeSource.volume = gameSettings.volume = value;
    }

    /// <summary>
    /// ApplySettings covers resolution and texture quality only, since audio was already applied
    /// live. Saving afterwards persists all fields for the next launch.
    /// </summary>
    public void ApplyChanges()
    {
        gameSettings.ApplySettings();
        gameSettings.SaveSettings();
    }

}
