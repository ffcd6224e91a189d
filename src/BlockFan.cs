/*
 * Fan block that pushes a player upward while the player stays inside its trigger, giving more
 * lift the lower the player is. The blow range is half the height of the object's second
 * BoxCollider2D, read once in Start.
 */
using UnityEngine;

public class BlockFan : Block
{
    public float blowStrength;

    BoxCollider2D[] boxColliders;
    float blowLength; // half block length

    void Start()
    {
        boxColliders = GetComponents<BoxCollider2D>();
        blowLength = boxColliders[1].bounds.extents.y;
    }

    void OnTriggerStay2D(Collider2D collider)
    {
        // Check if collider is a player
        Player player = collider.gameObject.GetComponent<Player>();
        if (player != null)
        {
            Rigidbody2D body = player.GetComponent<Rigidbody2D>();
            Vector3 velocity = body.velocity;
            // E.g. blowLength 0.64, player 0.24 above the fan, strength 2: (0.64 - 0.24) * 2 = 0.8
            // is added to vertical speed on each physics step.
            float boost = (blowLength - (player.transform.position.y - transform.position.y)) * blowStrength;
            if (boost < 0) boost = 0;
            Debug.Log(boost);
            if (Mathf.Abs(velocity.y) > 6)
            {
                velocity.y *= 0.99f;
            }
            velocity.y += boost;
            body.velocity = velocity;
        }
    }
}
