/*
 * Loads saved settings from JSON in the persistent data folder, or defaults when no file exists,
 * and applies them once at start.
 */
using UnityEngine;
using System.IO;

public class GameBehaviour : MonoBehaviour
{
    public GameSettings gameSettings;

    void Start()
    {
        // Keeps this object across scene loads so its settings stay reachable from later scenes.
        DontDestroyOnLoad(this);

        LoadSettings();
        gameSettings.ApplySettings();
    }

    public void LoadSettings()
    {
        if (File.Exists(Application.persistentDataPath + "/gamesettings.json"))
        {
            gameSettings = JsonUtility.FromJson<GameSettings>(File.ReadAllText(Application.persistentDataPath + "/gamesettings.json"));
        }
        else
        {
            gameSettings = new GameSettings();
        }
    }
}
