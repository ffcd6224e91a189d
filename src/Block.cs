/*
 * Base block flags that Player reads on contact: death, victory and conveyor direction.
 */
using UnityEngine;

public class Block : MonoBehaviour
{
    public bool deathOnCollide;
    public bool victoryOnCollide;
    public int transportDirection; // left = -1, right = 1
}
