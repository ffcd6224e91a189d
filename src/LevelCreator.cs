/*
 * Fills a 32 by 18 grid with emptyBlock copies parented to this object.
 */
using UnityEngine;

public class LevelCreator : MonoBehaviour
{
    public GameObject emptyBlock;

    void Start()
    {
        for (int x = 0; x < 32; x++)
        {
            for (int y = 0; y < 18; y++)
            {
                // Spacing is 0.64 units; e.g. cell (3,2) lands at (1.92, 1.28, 0).
                GameObject obj = Instantiate(emptyBlock, new Vector3(x, y, 0) * 64f / 100, Quaternion.identity);
                obj.transform.parent = transform;
            }
        }
    }

    void Update()
    {
        
    }

    private void OnMouseDrag()
    {
        print(":)");
    }
}
