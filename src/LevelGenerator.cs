/*
 * Builds a level straight from a texture. Each pixel whose colour exactly matches a mapping spawns
 * that prefab at the pixel's coordinates, one unit per pixel, as a child of this object.
 */
using UnityEngine;

public class LevelGenerator : MonoBehaviour
{
    public Texture2D map;
    public ColorToPrefab[] colorMappings;

    void Start()
    {
        GenerateLevel();
    }

    void GenerateLevel()
    {
        for (int x = 0; x < map.width; x++)
        {
            for (int y = 0; y < map.height; y++)
            {
                GenerateTile(x, y);
            }
        }
    }

    void GenerateTile(int x, int y)
    {
        Color pixelColor = map.GetPixel(x, y);
        // Fully transparent pixels spawn nothing.
        if (pixelColor.a == 0)
        {
            return; // no object
        }

        foreach (ColorToPrefab colorMapping in colorMappings)
        {
            // Equals compares all four channels exactly. Duplicate mappings each spawn a prefab,
            // and no match spawns nothing.
            if (colorMapping.color.Equals(pixelColor))
            {
                Vector2 position = new Vector2(x, y);
                Instantiate(colorMapping.prefab, position, Quaternion.identity, transform);
            }
        }
    }
}
