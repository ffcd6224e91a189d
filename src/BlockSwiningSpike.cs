/*
 * Swings the first child, not the block itself, about Z by speed degrees per second.
 */
using UnityEngine;

public class BlockSwiningSpike : Block
{
    public float speed;

    void Start()
    {
        
    }

    void Update()
    {
        transform.GetChild(0).transform.eulerAngles = transform.GetChild(0).transform.eulerAngles + new Vector3(0, 0, speed * Time.deltaTime);
    }
}
