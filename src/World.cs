using System.Collections.Generic;
using UnityEngine;

public class World : MonoBehaviour
{
    private LevelLoader levelLoader;
    private List<Level> levels;
    private int currentLevelID = 1;

    private List<Player> players = new List<Player>();
    private List<GameObject> blocks = new List<GameObject>();

    void Awake()
    {
        levelLoader = GetComponent<LevelLoader>();
        levels = levelLoader.GetLevels();
        BuildLevel();
    }

    public void RegisterPlayer(Player player)
    {
        players.Add(player);
    }

    public Level GetCurrentLevel()
    {
        return levels[currentLevelID - 1];
    }

    public int GetCurrentLevelID()
    {
        return currentLevelID;
    }

    public Vector2 GetPlayerSpawn()
    {
        return GetCurrentLevel().GetPlayerSpawn();
    }

    // After the last level the first comes again
    public void NextLevel()
    {
        SetLevel(currentLevelID % levels.Count + 1);
    }

    public void SetLevel(int levelID)
    {
        currentLevelID = levelID;
        BuildLevel();

        foreach (Player player in players)
        {
            player.Respawn();
        }
    }

    void BuildLevel()
    {
        foreach (GameObject block in blocks)
        {
            Destroy(block);
        }
        blocks.Clear();

        Level level = GetCurrentLevel();
        int[] ids = level.GetBlocks();
        for (int i = 0; i < ids.Length; i++)
        {
            if (ids[i] != -1)
            {
                Vector3 position = new Vector3(i % level.GetWidth() * 1.28f, -(i / level.GetWidth()) * 1.28f, 0);
                blocks.Add(Instantiate(levelLoader.colorMappings[ids[i]].prefab, position, Quaternion.identity, transform));
            }
        }

        Camera.main.transform.position = level.GetCameraPosition();
        Camera.main.orthographicSize = level.GetOrthographicSize();
    }
}
