/*
 * Spins the block about Z by rotationSpeed degrees per second, independent of frame rate.
 */
using UnityEngine;

public class BlockStarSpike : Block
{
    public float rotationSpeed;

    void Start()
    {
        
    }

    void Update()
    {
        transform.eulerAngles = transform.eulerAngles + new Vector3(0, 0, rotationSpeed * Time.deltaTime);
    }
}
