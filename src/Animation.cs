/*
 * Plays a sprite flip-book on this object's SpriteRenderer for a quarter second each time
 * something tagged Player collides with it, then shows the first sprite again. The collision sets
 * isCollided and schedules off, Update advances frames while the flag is set, and off clears the
 * flag and the counters.
 */
using UnityEngine;

public class Animation : MonoBehaviour
{
    public bool isCollided;
    public bool loop;

    SpriteRenderer spRenderer;

    public Sprite[] sprites;

    Animator animator;

    int frames = 0;
    float deltaTime = 0;
    float frameSecond = 0.05f;
    // Start is called before the first frame update
    void Start()
    {
        isCollided = false;
        spRenderer = GetComponent<SpriteRenderer>();
        animator = GetComponent<Animator>();
        animator.enabled = false;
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
        // The while loop steps one frame per 0.05 s and keeps the remainder, so an Update that
        // lasts 0.12 s advances two frames and carries 0.02 s to the next one.
        while (deltaTime >= frameSecond)
        {

            deltaTime -= frameSecond;
            frames += 1;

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
