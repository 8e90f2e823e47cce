using UnityEngine;

public class BgMove : MonoBehaviour
{

    public Renderer rendererBG;

    private float offset; // here we will store the x value of our offset

    void Awake()
    {
        rendererBG = GetComponent<Renderer>();
    }

    /// <summary>
    /// Keeps only the fractional part, so 2.3 becomes 0.3 and -1.25 becomes -0.25.
    /// </summary>
    public void SetOffset(float set)
    {
        offset = set; // setting our offset value to the new x value 

        offset %= 1;  // the % symbol returns the remainter of a division

        // Reading .material gives this renderer its own material instance.
        rendererBG.material.mainTextureOffset = new Vector2(offset, 0); //  then we will update our textureOffset with the new x value of our offset
                                                    //  2D vectors contain an x,y value
    }
}
