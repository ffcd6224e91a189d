using UnityEngine;

public class BlockWeight : Block
{
    public float gravityScale = 3.0f;

    int state; // 0 = idle, 1 = falling, 2 = on ground, 3 = back up


    /// <summary>
    /// Time.time at landing; state 2 lasts 1.5 s from this.
    /// </summary>
    float onGroundStartTime;
    public Vector3 originalPosition;
    // Start is called before the first frame update
    void Start()
    {
        originalPosition = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        
        // 0 idle
        // Check if player beneath
        // (Activate weight)
        if (state == 0) IsPlayerBeneath();


        // 2 on ground
        // If been on ground for x seconds (Prepare to go back up)

        if(state == 2 && Time.time - onGroundStartTime > 1.5f)
        {
            state = 3;
            // Lift slightly before state 3 so the ground it rests on isn't taken as being back in
            // place by OnCollisionStay2D.
            transform.position = transform.position + new Vector3(0, 0.01f, 0);
        }

        // 3 back up
        // Check if it's back in place
        // (Turn of gravity)
        if (state == 3)
        {
            var rBody = GetComponent<Rigidbody2D>();
            // Rises at a steady 1 unit/s with gravity off until it touches a Block.
            rBody.velocity = new Vector3(0, 1, 0);
            rBody.gravityScale = 0;
        }

        // Kills only while idle or falling; resting or rising it is harmless.
        deathOnCollide = state < 2;
    }

    void OnCollisionStay2D(Collision2D collision)
    {
        var rBody = GetComponent<Rigidbody2D>();

        // 1 Falling
        // Check if hits ground
        if(state == 1)
        {
            Block block = collision.gameObject.GetComponent<Block>();
            if(block != null)
            {
                state = 2;
                onGroundStartTime = Time.time;
            }       
        }

        // 3 back up
        // Check if it's back in place
        // (Turn of gravity)
        if (state == 3)
        {
            Block block = collision.gameObject.GetComponent<Block>();
            if(block != null)
            {
                // Static freezes it until IsPlayerBeneath makes it Dynamic again.
                rBody.bodyType = RigidbodyType2D.Static;
                transform.position = originalPosition;
                state = 0;
            } 
        }
    }

    /// <summary>
    /// Three rays 0.8 apart so a player off the centre line still triggers the fall.
    /// </summary>
    bool IsPlayerBeneath()
    {
        bool left, middle, right;
        left = CheckForPlayer(transform.position + new Vector3(-0.8f, 0, 0));
        middle = CheckForPlayer(transform.position);   
        right = CheckForPlayer(transform.position + new Vector3(0.8f, 0, 0));

        if (left || middle || right)
            {
            var rBody = GetComponent<Rigidbody2D>();
            rBody.bodyType = RigidbodyType2D.Dynamic;
            rBody.gravityScale = gravityScale;
            transform.position = transform.position - new Vector3(0, 0.01f, 0);
            state = 1;
            Debug.Log("Triggered!");
        }

        return false;
    }

    bool CheckForPlayer(Vector3 pos)
    {
        // Starts 0.7 below the centre; only the first collider within 5 units counts, so anything
        // between the weight and the player hides the player.
        RaycastHit2D hit = Physics2D.Raycast(pos + new Vector3(0, -0.7f, 0), -Vector3.up, 5.0f, -1);
        if (hit.collider != null)
        {
            Player player = hit.collider.gameObject.GetComponent<Player>();
            return player != null;
        }
        else
        {
            return false;
        }
    }
}
