/*
 * Shows a chain segment only once the linked weight has dropped chainPosition * 1.28 units below
 * its start. For example, position 2 appears after a 2.56 drop.
 */
using UnityEngine;

public class BlockWeightChain : MonoBehaviour
{
    public BlockWeight weight;
    public int chainPosition;

    void Start()
    {
        
    }

    void Update()
    {
        if (weight.originalPosition.y - weight.transform.position.y >= chainPosition * 1.28)
        {
            GetComponent<SpriteRenderer>().enabled = true;
        } else
        {
            GetComponent<SpriteRenderer>().enabled = false;
        }
    }
}
