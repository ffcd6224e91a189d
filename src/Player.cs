/*
 * Platformer character controller. Start registers with World, picks local or networked mode and a
 * colour, then spawns. FixedUpdate derives the state from a ground ray, reads keys only for the
 * local player and swaps sprite or animator. Collision callbacks read Block flags for death,
 * conveyors and victory. Die hides the player at the spawn, and Update respawns it after
 * respawnDelay or kills it after a fall below the level.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Start reads isLocalPlayer from PlayerSetup, so that component must be present.
/// </summary>
[RequireComponent(typeof(PlayerSetup))]
public class Player : MonoBehaviour
{
    public World world;

    public ParticleSystem deathParticleSystem;

    public float speed;
    public float jumpStrength;
    public float jumpTime;
    public float respawnDelay;

    /// <summary>
    /// When true, the player counts as local and all networking setup, including colour choice, is
    /// skipped, leaving colour 0.
    /// </summary>
    public bool forceOfflinePlay = false;
    // -------------------------
    // Animation stuff
    // -------------------------
    public PlayerAnimation[] playerAnimations;


    // PRIVATE
    private PlayerNetworking playerNetworking;
    private PlayerState playerState;

    private bool isLocalPlayer;
    private bool dead;
    private bool hasJumped;
    /// <summary>
    /// Half the collider height plus 0.01, so the ground ray starts just below the player's own
    /// collider.
    /// </summary>
    private float distToGround;
    private float deathTime;

    private float startJumpTime;

    private uint color;

    void Start()
    {
        // Requires a scene object named World.
        world = GameObject.Find("World").GetComponent<World>();

        world.RegisterPlayer(this);

        isLocalPlayer = forceOfflinePlay ? true : GetComponent<PlayerSetup>().isLocalPlayer;
        playerNetworking = GetComponent<PlayerNetworking>();
        playerState = PlayerState.STANDING;

        if (!forceOfflinePlay)
        {
            if (isLocalPlayer)
            {
                playerNetworking.Init(NetworkManager.singleton.client, world);
            }

            // Spreads players over the colour sets by network ID; e.g. netId 5 with 4 sets gives
            // colour 1. playerAnimations must not be empty.
            color = GetComponent<NetworkIdentity>().netId.Value % (uint)playerAnimations.Length;
        }

        distToGround = GetComponent<Collider2D>().bounds.extents.y + 0.01f;

        Respawn();
    }

    // A bit overkill but we don't wanna overload the player update loop
    // Mainly for respawn functionality
    void Update()
    {
        // E.g. a death at 10 s with respawnDelay 1.5 respawns on the first frame after 11.5 s.
        if (dead && Time.time - deathTime > respawnDelay)
        {
            Respawn();
        }

        if (!dead)
        {
            // Rows run down from y=0 in 1.28 steps, so for height 10 the player dies below
            // y=-12.8.
            if (-transform.position.y > world.GetCurrentLevel().GetHeight() * 1.28)
            {
                Die();
            }
        }
    }

    // Player update loop
    void FixedUpdate()
    {
        // Reset on every physics step, and HandleInput may override it. Players not controlled
        // here therefore only show standing or jumping.
        playerState = IsGrounded() ? PlayerState.STANDING : PlayerState.JUMPING;
        if (isLocalPlayer)
            HandleInput();

        UpdateAnimator();
    }

    void UpdateAnimator()
    {
        if (playerState == PlayerState.STANDING)
        {
            GetComponent<SpriteRenderer>().sprite = playerAnimations[color].spriteStanding;
            // Only walking uses the animator; the other states clear the controller so it can't
            // override the static sprite.
            GetComponent<Animator>().runtimeAnimatorController = null;
        }

        if (playerState == PlayerState.WALKING)
        {
            GetComponent<SpriteRenderer>().sprite = null;
            GetComponent<Animator>().runtimeAnimatorController = playerAnimations[color].controllerWalking;
        }

        if (playerState == PlayerState.DUCKING)
        {
            GetComponent<SpriteRenderer>().sprite = playerAnimations[color].spriteDucking;
            GetComponent<Animator>().runtimeAnimatorController = null;
        }

        if (playerState == PlayerState.JUMPING)
        {
            GetComponent<SpriteRenderer>().sprite = playerAnimations[color].spriteJumping;
            GetComponent<Animator>().runtimeAnimatorController = null;
        }
    }

    void HandleInput()
    {
        if (IsGrounded())
            hasJumped = false;

        // Walking Player
        if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
        {
            // Moves the transform directly rather than through velocity, with speed in units per
            // second.
            transform.position += new Vector3(speed * Time.deltaTime, 0, 0);
            GetComponent<SpriteRenderer>().flipX = false;
            playerState = PlayerState.WALKING;
        }
        else if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
        {
            transform.position += new Vector3(-speed * Time.deltaTime, 0, 0);
            GetComponent<SpriteRenderer>().flipX = true;
            playerState = PlayerState.WALKING;
        }
        // Ducking Player
        else if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
        {
            playerState = PlayerState.DUCKING;
        }

        // Runs only on the frame down is first pressed, cancelling sideways drift such as conveyor
        // speed.
        if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow))
        {
            Vector3 velocity = GetComponent<Rigidbody2D>().velocity;
            velocity.x = 0;
            GetComponent<Rigidbody2D>().velocity = velocity;
        }

        // Jumping Player
        if (Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
        {
            // Holding jump keeps upward speed at jumpStrength until jumpTime after takeoff, so
            // longer holds jump higher. After that, another jump needs the ground to reset
            // hasJumped. The whole velocity is replaced, so horizontal speed drops to 0.
            if (!hasJumped || (Time.time - startJumpTime < jumpTime))
            {
                transform.GetComponent<Rigidbody2D>().velocity = new Vector3(0, jumpStrength, 0);
                if (!hasJumped)
                    startJumpTime = Time.time;

                hasJumped = true;
                playerState = PlayerState.JUMPING;
            }
        }
    }

    void OnCollisionStay2D(Collision2D collision)
    {
        Block block = collision.gameObject.GetComponent<Block>();
        if (block != null)
        {
            // On first contact and on every step of contact, conveyors set sideways speed to 2
            // units per second in their direction.
            if (block.transportDirection != 0)
            {
                float transportSpeed = 2;
                Vector3 velocity = transform.GetComponent<Rigidbody2D>().velocity;
                velocity.x = transportSpeed * block.transportDirection;
                transform.GetComponent<Rigidbody2D>().velocity = velocity;
            }
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        Block block = collision.gameObject.GetComponent<Block>();

        if (block != null)
        {
            if (block.deathOnCollide && !dead)
            {
                Die();
            }
            if (block.transportDirection != 0)
            {
                float transportSpeed = 2;
                Vector3 velocity = transform.GetComponent<Rigidbody2D>().velocity;
                velocity.x = transportSpeed * block.transportDirection;
                transform.GetComponent<Rigidbody2D>().velocity = velocity;
            }
        }

        // Collide with other player
        Player player = collision.gameObject.GetComponent<Player>();
        if (player != null)
        {
            // Stops these two colliders from colliding again, so players pass through each other.
            Physics2D.IgnoreCollision(collision.collider, collision.otherCollider);
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        Block block = collider.gameObject.GetComponent<Block>();
        if (block != null)
        {
            // Only the local player triggers the level change, then broadcasts the new level ID.
            if (block.victoryOnCollide && !dead && isLocalPlayer)
            {
                world.NextLevel();
                playerNetworking.SendNewLevelMessage(world.GetCurrentLevelID());
            }
            if (block.deathOnCollide && !dead)
            {
                Die();
            }
        }
    }

    void Die()
    {
        var deathParticleSys = Instantiate(deathParticleSystem, transform.position, Quaternion.identity);
        deathParticleSys.Play();
        dead = true;
        deathTime = Time.time;
        // Moved to the spawn at once while hidden; Respawn later clears velocity and shows the
        // player again.
        transform.position = world.GetPlayerSpawn();
        GetComponent<Renderer>().enabled = false;
    }

    public void Respawn()
    {
        transform.position = world.GetPlayerSpawn();
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        GetComponent<Renderer>().enabled = true;
        dead = false;
    }

    bool IsGrounded()
    {
        // Any collider within 0.05 units below counts as ground.
        bool grounded = Physics2D.Raycast(transform.position + new Vector3(0, -distToGround, 0), -Vector3.up, 0.05f);
        Debug.DrawRay(transform.position + new Vector3(0, -distToGround, 0), -Vector3.up * 0.05f, Color.yellow);
        return grounded;
    }

}
