/*
 * Race version of the camera rig. Start repeats the base setup and also finds the MainCamera
 * object. FixedUpdate repeats the follow and parallax steps, then eases that camera's orthographic
 * size and height toward targets set by how high the player is.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class CamFollowRace : CamFollow
{
    private Camera mainCamera;
    private float cameraY;
    private float cameraSizeEnd = 8;
    void Start()
    {
        player = FindObjectOfType<Player>().gameObject;
        transform.position = new Vector3(player.transform.position.x + 2.5f, transform.position.y, transform.position.z);
        m_startX = player.transform.position.x;
        bg3 = transform.Find("BG3").GetComponent<BgMove>();
        bg2 = transform.Find("BG2").GetComponent<BgMove>();
        bg1 = transform.Find("BG1").GetComponent<SpriteRenderer>();
        int lvl = (Prefs.CurLevel - 1) % 10;
        bg3.rendererBG.material.mainTexture = Resources.Load(string.Format("Bg/bg{0}_{1}_{2}", Prefs.CurBGSkin, lvl / 5, 3)) as Texture; //每5关换背景 BGSkin每10关换一次背景
        bg2.rendererBG.material.mainTexture = Resources.Load(string.Format("Bg/bg{0}_{1}_{2}", Prefs.CurBGSkin, lvl / 5, 2)) as Texture;
        bg1.sprite = Resources.Load<Sprite>(string.Format("Bg/bg{0}_{1}_{2}", Prefs.CurBGSkin, lvl / 5, 1));

        if (SceneManager.GetActiveScene().name.Contains("s"))
            transform.Find("Secret").gameObject.SetActive(true);

        magnet = transform.Find("magnet");

        // A GameObject named MainCamera with a Camera must exist here; its localPosition is
        // overwritten in FixedUpdate.
        mainCamera = GameObject.Find("MainCamera").GetComponent<Camera>();
    }

    void FixedUpdate()
    {
        //follow
        transform.position = Vector3.MoveTowards(transform.position, new Vector3(player.transform.position.x + 2.5f, transform.position.y, transform.position.z), 1f);

        float startX = (player.transform.position.x - m_startX) % 27;

        float setX = startX / 27;
        bg3.SetOffset(setX);

        float startX2 = (player.transform.position.x - m_startX) % 81;
        setX = startX2 / 81;
        bg2.SetOffset(setX);

        magnet.position = player.transform.position;
        // Height bands: above 11 the target is size 16 at y 8; above 3 both follow the player, so
        // y 7 gives camera y 4 and size 12; otherwise the target is size 8 at y 0. In every band
        // the size equals camera y plus 8.
        if (player.transform.position.y > 11)
        {
            cameraY = 8;
            cameraSizeEnd = 16;
        }
        else if (player.transform.position.y > 3)
        {
            cameraY = player.transform.position.y - 3;
            cameraSizeEnd = cameraY + 8;
        }
        else
        {
            cameraY = 0;
            cameraSizeEnd = 8;
        }
        float endNum = cameraSizeEnd - mainCamera.orthographicSize;
        // Each step closes a tenth of the size gap and raises the camera by the same amount, which
        // keeps height and size together; going from size 8 to 12 the first step is 0.4. Once
        // within 0.05, both snap to their targets.
        if (Mathf.Abs(endNum) > 0.05f)
        {
            mainCamera.orthographicSize += endNum / 10;
            mainCamera.transform.localPosition += Vector3.up * endNum / 10;
        }     
        else
        {
            mainCamera.orthographicSize = cameraSizeEnd;
            mainCamera.transform.localPosition = Vector3.up * cameraY;

        }

    }
}
