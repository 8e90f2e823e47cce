/*
 * Launches whatever tagged Player hits this platform by overwriting its Rigidbody2D velocity,
 * which is 10 units per second upward by default. It also plays a quarter-second sprite flip-book
 * that off then resets to the first sprite, using the same catch-up loop that steps one sprite
 * every 0.05 s.
 */
using UnityEngine;

public class BouncePlatforms2 : MonoBehaviour
{
    public bool isCollided;
    public bool loop;

    SpriteRenderer spRenderer;

    public Sprite[] sprites;

    Animator animator;

    int frames = 0;
    float deltaTime = 0;
    public Vector2 velocity = Vector2.up * 10;
    float frameSecond = 0.05f;
    // Start is called before the first frame update
    void Start()
    {
        isCollided = false;
        spRenderer = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (isCollided)
            animations();
    }

    void animations()
    {
        deltaTime += Time.deltaTime;
        while (deltaTime >= frameSecond)
        {

            deltaTime -= frameSecond;
            frames += 1;

            // With loop set the index wraps, so with four sprites frame 4 becomes 0; otherwise
            // playback stops on the last sprite.
            if (loop)
                frames %= sprites.Length;
            else if (frames >= sprites.Length)
                frames = sprites.Length - 1;

            spRenderer.sprite = sprites[frames];
        }
    }
    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.tag == "Player")
        {
            // Velocity is set, not added, so the launch is the same whatever speed the player
            // arrived with.
            other.rigidbody.velocity = velocity;
            isCollided = true;
            Invoke("off", 0.25f);
        }
    }
    void off()
    {
        isCollided = false;
        frames = 0;
        deltaTime = 0;
        spRenderer.sprite = sprites[0];
    }
}
