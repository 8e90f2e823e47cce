/*
 * Scrolls a UI Image's material texture sideways each frame at speed units per second, and
 * SetOffset jumps the scroll position.
 */
using UnityEngine;
using UnityEngine.UI;

public class BgMove2 : MonoBehaviour
{
    private Image renderer;
    private float offset;

    public float speed = 0.5f;

    void Start()
    {
        renderer = GetComponent<Image>();
    }

    void Update()
    {
        offset += Time.deltaTime * speed;
        // Subtracting one texture width keeps offset small during long play without a visible
        // jump.
        if (offset > 1f) {
            offset--;
        }

        renderer.material.mainTextureOffset = new Vector2(-offset, 0);
    }

    public void SetOffset(float set) {
        offset = set;

        offset = offset % 1;

        renderer.material.mainTextureOffset = new Vector2(offset, 0);
    }
}
