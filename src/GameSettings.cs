/*
 * Settings record that JsonUtility serialises through its public fields. SaveSettings writes the
 * file GameBehaviour reads, and ApplySettings pushes resolution and texture limit to the engine.
 */
using UnityEngine;
using System.IO;

public class GameSettings
{
    public int resolutionIndex = -1;
    public bool fullscreen;
    public int textureQuality;
    public float music;
    public float volume;

    public void SaveSettings()
    {
        string json = JsonUtility.ToJson(this, true);
        File.WriteAllText(Application.persistentDataPath + "/gamesettings.json", json);
    }

    public void ApplySettings()
    {
        // The default -1, or an index beyond the current mode list, leaves the resolution
        // unchanged.
        if (resolutionIndex >= 0 && resolutionIndex < Screen.resolutions.Length)
        {
            Screen.SetResolution(Screen.resolutions[resolutionIndex].width, Screen.resolutions[resolutionIndex].height, fullscreen);
        }
        QualitySettings.masterTextureLimit = textureQuality;
    }
}
