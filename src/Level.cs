/*
 * Plain data for one level: size in tiles, a flat block-ID array, player spawn and camera framing.
 * LevelLoader fills it and callers read it back.
 */
using UnityEngine;

public class Level
{
    // Class describing a level

    private Vector3 cameraPosition;
    private float orthographicSize;
    private int[] blocks;
    private int width, height;

    /// <summary>
    /// Default spawn used until SetPlayerSpawn is called.
    /// </summary>
    private Vector2 playerSpawn = new Vector2(1, 3);

    public Level (int width, int height)
    {
        this.width = width;
        this.height = height;

        // Tiles sit 1.28 units apart with rows going down from y=0, so this centres the camera on
        // the grid. E.g. 21x10 gives (12.8, -5.76, -10); z -10 keeps the camera in front.
        cameraPosition = new Vector3((width - 1) * 1.28f / 2, -(height - 1) * 1.28f / 2, -10);
        orthographicSize = 11.519f;
    }
    
    // -------------------------
    // Blocks
    // -------------------------
    public void SetBlocks(int[] blocks)
    {
        // Stores the array reference, laid out row by row from the top, with length width *
        // height.
        this.blocks = blocks;
    }

    public int[] GetBlocks()
    {
        return blocks;
    }

    public int GetWidth()
    {
        return width;
    }

    public int GetHeight()
    {
        return height;
    }

    // -------------------------
    // Player Spawn Position
    // -------------------------
    public void SetPlayerSpawn(Vector2 playerSpawn)
    {
        this.playerSpawn = playerSpawn;
    }

    public Vector2 GetPlayerSpawn()
    {
        return playerSpawn;
    }

    // -------------------------
    // Camera
    // -------------------------
    public void SetCameraPositionAndZoom(Vector3 cameraPosition, float orthographicSize)
    {
        this.cameraPosition = cameraPosition;
        this.orthographicSize = orthographicSize;
    }

    public Vector3 GetCameraPosition()
    {
        return cameraPosition;
    }

    public float GetOrthographicSize()
    {
        return orthographicSize;
    }

}
