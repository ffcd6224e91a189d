/*
 * Spring block: when a player enters its trigger, the player's vertical speed is replaced by
 * strength, whatever it was, while horizontal speed is kept.
 */
using UnityEngine;

public class BlockSpring : Block
{
    public float strength;

    void OnTriggerEnter2D(Collider2D collider)
    {
        // Check if collider is a player
        Player player = collider.gameObject.GetComponent<Player>();
        if (player != null)
        {
            Rigidbody2D body = player.GetComponent<Rigidbody2D>();
            Vector3 velocity = body.velocity;
            velocity.y = strength;
            body.velocity = velocity;
        }
    }
}
