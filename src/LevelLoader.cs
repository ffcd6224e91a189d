/*
 * Turns level textures from Resources into Level objects. GetLevel loads levels/level_NNN, maps
 * each pixel to a colorMappings index and records the spawn pixel's world position. GetLevels
 * calls it for IDs 1, 2, 3 and onward, and stops at the first missing texture.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelLoader : MonoBehaviour
{
    public ColorToPrefab spawnPoint;
    public ColorToPrefab[] colorMappings;

    public List<Level> GetLevels()
    {
        List<Level> levels = new List<Level>();

        // At most 999 levels; a gap in the numbering ends the list there.
        for(int i = 1; i < 1000; i++)
        {
            Level level = GetLevel(i);

            if(level == null)
            {
                return levels;
            } else
            {
                levels.Add(level);
            }
        }

        return levels;
    }

    public Level GetLevel(int levelID)
    {
        string fileName = "levels/" + GetLevelAsString(levelID);

        Texture2D texture = (Texture2D)Resources.Load(fileName, typeof(Texture2D));
        if (texture == null)
        {
            return null;
        }

        Level level = new Level(texture.width, texture.height);
        int[] blocks = new int[texture.width * texture.height];

        // Loop through pixels of texture
        for (int x = 0; x < texture.width; x++)
        {
            for (int y = 0; y < texture.height; y++)
            {
                Color pixel = texture.GetPixel(x, y);
                // GetPixel's y counts from the bottom, so rows are flipped to make row 0 the
                // image's top. E.g. width 20, height 10: pixel (3,9) goes to index 3, pixel (3,0)
                // to 183.
                blocks[x + (texture.height - 1 - y) * texture.width] = GetBlockIDFromColor(pixel);

                if (spawnPoint.color.Equals(pixel))
                {
                    // Same flip in world units, with downward as negative. When several pixels
                    // have the spawn colour, the last one visited wins.
                    level.SetPlayerSpawn(new Vector2(x * 1.28f, -(texture.height - 1 - y) * 1.28f));
                }
            }
        }

        level.SetBlocks(blocks);
        return level;
    }

    /// <summary>
    /// Pads to three digits: 7 gives level_007, 42 gives level_042, 123 gives level_123.
    /// </summary>
    private string GetLevelAsString(int level)
    {
        string s = "level_";

        if (level < 10)
        {
            s += "00" + level;
        }
        else if (level < 100)
        {
            s += "0" + level;
        }
        else
        {
            s += level;
        }

        return s;
    }

    private int GetBlockIDFromColor(Color color)
    {

        if (color.a == 0)
        {
            return -1;
        }

        for (int i = 0; i < colorMappings.Length; i++)
        {
            ColorToPrefab colorToPrefab = colorMappings[i];

            // Alpha is ignored here, and the index of the first matching mapping becomes the block
            // ID.
            if (colorToPrefab.color.r == color.r && colorToPrefab.color.g == color.g && colorToPrefab.color.b == color.b)
            {
                return i;
            }
        }

        return -1;

    }
}
