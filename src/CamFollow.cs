/*
 * Keeps this camera rig 2.5 units ahead of the player on x, scrolls two background layers at
 * different parallax rates, and keeps the magnet child on the player. Start picks the background
 * textures from the level and skin. FixedUpdate then moves the rig, which MoveTowards limits to 1
 * unit per physics step, and updates the offsets.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class CamFollow : MonoBehaviour
{
    public static CamFollow instance;
    public Transform magnet;

    protected GameObject player;
    protected Vector3 offSet;
    protected BgMove bg3;
    protected BgMove bg2;
    protected SpriteRenderer bg1;
    protected float m_startX;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Start needs a Player in the scene; without one FindObjectOfType returns null and this
        // line throws.
        player = FindObjectOfType<Player>().gameObject;
        transform.position = new Vector3(player.transform.position.x + 2.5f, transform.position.y, transform.position.z);
        m_startX = player.transform.position.x;
        bg3 = transform.Find("BG3").GetComponent<BgMove>();
        bg2 = transform.Find("BG2").GetComponent<BgMove>();
        bg1 = transform.Find("BG1").GetComponent<SpriteRenderer>();
        // lvl runs 0 to 9 within each block of ten levels, so lvl / 5 picks set 0 or 1: level 7
        // gives lvl 6 and set 1.
        int lvl = (Prefs.CurLevel - 1) % 10;
        bg3.rendererBG.material.mainTexture = Resources.Load(string.Format("Bg/bg{0}_{1}_{2}", Prefs.CurBGSkin, lvl / 5, 3)) as Texture; //每5关换背景 BGSkin每10关换一次背景
        bg2.rendererBG.material.mainTexture = Resources.Load(string.Format("Bg/bg{0}_{1}_{2}", Prefs.CurBGSkin, lvl / 5, 2)) as Texture;
        bg1.sprite = Resources.Load<Sprite>(string.Format("Bg/bg{0}_{1}_{2}", Prefs.CurBGSkin, lvl / 5, 1));

        if (SceneManager.GetActiveScene().name.Contains("s"))
            transform.Find("Secret").gameObject.SetActive(true);

        magnet = transform.Find("magnet");
    }

    void FixedUpdate()
    {
        //follow
        transform.position = Vector3.MoveTowards(transform.position, new Vector3(player.transform.position.x + 2.5f, transform.position.y, transform.position.z), 1f);

        // BG3 repeats every 27 units and BG2 every 81, so BG2 moves a third as fast: 13.5 units
        // past the start gives 0.5 for BG3 and about 0.167 for BG2.
        float startX = (player.transform.position.x - m_startX) % 27;

        float setX = startX / 27;
        bg3.SetOffset(setX);

        float startX2 = (player.transform.position.x - m_startX) % 81;
        setX = startX2 / 81;
        bg2.SetOffset(setX);
        
        magnet.position = player.transform.position;
    }
}
