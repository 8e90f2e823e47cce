/*
 * Runs the race HUD and results screen: it starts looping music, shows the first-level guide,
 * draws each racer's progress marker, and records finishing times and order. On a win it builds a
 * five-row ranking, pays gold and reports events through UrlController. ProgressUpdate, TimeUpdate
 * and RaceEnd are overrides fed by the race as it runs, and LevelCompletePanel reads what RaceEnd
 * stored. Replay, OverPanel and NextLevel reload scenes, and VideoAD, OverPanel and NextLevel
 * trigger interstitials through EventManger.
 */
using UnityEngine.U2D;
using UnityEngine.UI;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
public class CanvasRecaScript : CanvasScript
{
    GameObject markerTemplate;
    SpriteAtlas playSelectAtlas;
    /// <summary>
    /// One finisher as RaceEnd records it; icon is a skin number that selects a rankicon sprite.
    /// </summary>
    class RankData
    {
        public float time;
        public bool isPlay;
        public int icon = 1;
    }
    /// <summary>
    /// A record's index is its finishing place minus one and is used both for the rank label and
    /// for the RaceReward lookup.
    /// </summary>
    List<RankData> rankDatas = new List<RankData>();
    public AudioClip win;
    public AudioClip biu;
    private float newTime;
    /// <summary>
    /// One bar marker per racer transform, created on that racer's first ProgressUpdate and reused
    /// afterwards.
    /// </summary>
    private Dictionary<Transform, GameObject> markers = new Dictionary<Transform, GameObject>();
    void Start()
    {
        spriteAtlas = Resources.Load<SpriteAtlas>("play");
        playSelectAtlas = Resources.Load<SpriteAtlas>("palySelet");
        transform.position = Vector3.up * 100;
        activeLvl = Prefs.RaceLevel;
        // Effects and music share the first camera's AudioSource; PlayOneShot layers the effects
        // over the looping clip.
        audioSource = Camera.allCameras[0].transform.GetComponent<AudioSource>();
        audioSourceMusic = audioSource;
        inGameLvlNo.text = "Level - " + Prefs.RaceLevel;
        audioSourceMusic.clip = game1;
        audioSourceMusic.loop = true;
        audioSourceMusic.Play();
        guide1 = transform.Find("guide1").gameObject;
        if (Prefs.RaceLevel == 1 && !GameController.GetGameController().isMovie)
            guide1.SetActive(true);
        else
            guide1.SetActive(false);

        progressImage = transform.Find("Level/jd").GetComponent<Image>();
        markerTemplate = transform.Find("Level/jd/playJd").gameObject;
        if (GameController.GetGameController().isMovie)
        {
            transform.Find("Level").gameObject.SetActive(false);
            transform.Find("Movie").gameObject.SetActive(true);
        }
        clickGameObgect = Instantiate(clickGameObgect);
        clickGameObgect.transform.SetParent(this.transform);
        clickGameObgect.SetActive(false);
        // The bar spans from the player's x at Start to the x of the Finish-tagged object, so both
        // must exist when this runs.
        playStartX = Player.instance.transform.position.x;
        playEndX = GameObject.FindGameObjectWithTag("Finish").transform.position.x;
    }
    public override void PlayRaceSound()
    {
        audioSource.PlayOneShot(biu);
    }
    public override void ProgressUpdate(Transform _trans)
    {
        // Fraction of the start-to-finish distance: with start 0, finish 200 and a racer at 50 it
        // is 0.25, which places the marker 80 units along the 320-unit bar. It goes below 0 or
        // above 1 outside that span.
        float progress = (_trans.position.x - playStartX) / (playEndX - playStartX);
        if (Player.instance.transform == _trans)
            progressImage.fillAmount = progress;
        // The player's marker goes under 'me' with the jdtYou sprite; other racers' markers go
        // under 'you' with the template's sprite.
        if (!markers.ContainsKey(_trans))
        {
            GameObject marker = Instantiate(markerTemplate);
            if (Player.instance.transform == _trans)
            {
                marker.transform.SetParent(transform.Find("Level/jd/me"));
                marker.GetComponent<Image>().sprite = this.spriteAtlas.GetSprite("jdtYou");
            }
            else
                marker.transform.SetParent(transform.Find("Level/jd/you"));
            marker.transform.localPosition = Vector3.right * 320 * progress;
            marker.transform.localScale = Vector3.one;
            marker.SetActive(true);
            markers.Add(_trans, marker);
        }
        else
            markers[_trans].transform.localPosition = Vector3.right * 320 * progress;

    }



    /// <summary>
    /// Calls arrive in finishing order, which becomes the rank. time is whatever TimeUpdate last
    /// set, so TimeUpdate must run first.
    /// </summary>
    public override void RaceEnd(PlayData play)
    {
        RankData rankData = new RankData();
        rankData.time = newTime;
        rankData.icon = play.GetCurSkin();
        rankData.isPlay = play.GetIsPlay();
        rankDatas.Add(rankData);
    }
    public override void TimeUpdate(float time)
    {
        newTime = time;
    }
    public override void VideoAD()
    {
        // Random.Range(0,100) returns 0 to 99, so half the time the interstitial fires now with
        // typeADShow 2; otherwise typeADShow is 1.
        if (UnityEngine.Random.Range(0,100)<50)
        {
            EventManger.fireOut("InterstitialAdShow");
            typeADShow = 2;
        }  
        else
            typeADShow = 1;
    }

    public void OverPanel()
    {
        // Counts losses. On every second loss, unless m_isUnlockPauseAd is set, the count resets,
        // an interstitial fires, the scene reloads and 'lose' is reported. Other losses only
        // reload, through the early return.
        Prefs.OverNumber++;
        if (Prefs.OverNumber >= 2 && !Advertisement.GetAdvertisement().m_isUnlockPauseAd)
        {
            Prefs.OverNumber = 0;
            EventManger.fireOut("InterstitialAdShow");
        }
        else
        {
            Replay();
            return;
        }
        Replay();
        UrlController.instance.UploadGameMove("Game", "lose", new Dictionary<string, object> { { "Level", Prefs.RaceLevel + 199 } });
    }

    public void LevelCompletePanel()
    {
        //gold
        if (Prefs.GetLevelPass(199 + Prefs.RaceLevel) == 0)
        {
            Prefs.SetLevelPass(199 + Prefs.RaceLevel);
            Prefs.PassRaceLevel++;
        }
        PlayerPrefs.Save();

        audioSource.PlayOneShot(win);
        levelCompleteGO.SetActive(true);
        Invoke("VideoAD", 0.1f);
        if (Prefs.RemoveAd == 1)
        {
            levelCompleteGO.transform.Find("Ad").gameObject.SetActive(true);
        }
        // Rows are cloned from rank/clone, or from rank/cloneMe for the player's row, and parented
        // into rank/grid.
        GameObject rowTemplate = levelCompleteGO.transform.Find("rank/clone").gameObject;
        GameObject playerRowTemplate = levelCompleteGO.transform.Find("rank/cloneMe").gameObject;
        Transform gridTrans = levelCompleteGO.transform.Find("rank/grid");
        bool addPlay = false;
        int rowCount = 0;
        // Builds exactly five rows. The first four finishers always appear; past them a finisher
        // is added only if it is the player or the player is already listed, so a player finishing
        // seventh gives ranks 1 to 4 and 7. The padding loop always ends with rowCount at 5, so
        // the while body runs once.
        while (rowCount < 5)
        {
            for (int j = 0; j < rankDatas.Count; j++)
            {
                bool isAdd = false;
                if (j < 4)
                    isAdd = true;
                else if (addPlay)
                    isAdd = true;
                else if (rankDatas[j].isPlay)
                    isAdd = true;
                if (isAdd)
                {
                    GameObject addObj;
                    if (rankDatas[j].isPlay)
                    {
                        addPlay = true;
                        addObj = Instantiate(playerRowTemplate);
                        // The gold is the reward of the finishing place, as the row's label shows.
                        goldReward = Prefs.RaceReward[j];
                    }
                    else
                        addObj = Instantiate(rowTemplate);
                    addObj.SetActive(true);
                    addObj.transform.SetParent(gridTrans);
                    addObj.transform.localPosition = Vector3.zero;
                    addObj.transform.localScale = Vector3.one;
                    addObj.transform.Find("rankiText").GetComponent<Text>().text = (j + 1).ToString();
                    // Ranks 1 to 3 show sprites race7, race8 and race9; lower ranks hide the
                    // image.
                    if (j <= 2)
                        addObj.transform.Find("rankimage").GetComponent<Image>().sprite = playSelectAtlas.GetSprite("race" + (7 + j));
                    else
                        addObj.transform.Find("rankimage").gameObject.SetActive(false);
                    string name = "rankicon" + rankDatas[j].icon;
                    addObj.transform.Find("icon").GetComponent<Image>().sprite = playSelectAtlas.GetSprite(name);
                    // Shows whole seconds, then (int)(time*100 % 100) as hundredths: 12.345 shows
                    // as 12:34, and hundredths under 10 print as one digit.
                    addObj.transform.Find("time").GetComponent<Text>().text = string.Format("{0}:{1}", (int)(rankDatas[j].time * 100 / 100), (int)(rankDatas[j].time * 100 % 100));
                    addObj.transform.Find("reward").GetComponent<Text>().text = Prefs.RaceReward[j].ToString();
                    rowCount++;
                    if (rowCount >= 5)
                        break;
                }
            }
            // When there are fewer than five finishers, the list is padded with invented rows: a
            // random icon from 1 to 9, and a time that is the last recorded finisher's time plus j
            // seconds plus 0 to 0.99.
            for (int j = rowCount; j < 5; j++)
            {
                GameObject addObj = Instantiate(rowTemplate);
                addObj.SetActive(true);
                addObj.transform.SetParent(gridTrans);
                addObj.transform.localPosition = Vector3.zero;
                addObj.transform.localScale = Vector3.one;
                addObj.transform.Find("rankiText").GetComponent<Text>().text = (rowCount + 1).ToString();
                if (j <= 2)
                    addObj.transform.Find("rankimage").GetComponent<Image>().sprite = playSelectAtlas.GetSprite("race" + (7 + j));
                else
                    addObj.transform.Find("rankimage").gameObject.SetActive(false);
                string name = "rankicon" + UnityEngine.Random.Range(1, 10);
                addObj.transform.Find("icon").GetComponent<Image>().sprite = playSelectAtlas.GetSprite(name);
                float rowTime = rankDatas[rankDatas.Count - 1].time + j + UnityEngine.Random.Range(0, 100) / 100.0f;
                addObj.transform.Find("time").GetComponent<Text>().text = string.Format("{0}:{1}", (int)(rowTime * 100 / 100), (int)(rowTime * 100 % 100));
                addObj.transform.Find("reward").GetComponent<Text>().text = Prefs.RaceReward[rowCount].ToString();
                rowCount++;
            }
        }


        //line
        if (goldReward > 0)
        {
            // Gold is credited here with the animation starting from a fixed world point;
            // VideoGoldDoubleClick credits goldReward a second time, starting from the Video
            // button.
            Vector3 startPoint = new Vector3(17.4f, 26.2f, -928);
            CurrencyController.CreditGold(goldReward);
            StartCoroutine(LineEffect(startPoint));
        }
        UrlController.instance.UploadGameMove("Game", "win", new Dictionary<string, object> { { "Level", Prefs.RaceLevel + 199 } });
    }

    public void Replay()
    {
        GameController.GetGameController().CurStarsNumber = 0;
        GameController.GetGameController().StarsNumber = 0;
        // Unity's LoadScene completes on the next frame, so the upload below still runs in this
        // call.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        UrlController.instance.UploadGameMove("Game", "ReplayButtomClick", new Dictionary<string, object> { { "Level", Prefs.RaceLevel + 199 } });
    }

    public void NextLevel()
    {
        // Shows the interstitial that VideoAD deferred.
        if (typeADShow == 1)
            EventManger.fireOut("InterstitialAdShow");
        Prefs.RaceLevel = Prefs.PassRaceLevel;
        // Race scenes are named by number from 200. PassRaceLevel wraps over MaxRace, so with
        // MaxRace 10, PassRaceLevel 12 loads scene '201'.
        SceneManager.LoadScene(((Prefs.PassRaceLevel - 1) % ConfigController.Config.MaxRace + 200).ToString());
        UrlController.instance.UploadGameMove("Game", "NextLevel", new Dictionary<string, object> { { "level", Prefs.RaceLevel + 199 } });
    }

    public void VideoGoldDouble()
    {
        // The ad handler receives VideoGoldDoubleClick as a callback; the gold is paid only when
        // that callback is invoked.
        Action action = VideoGoldDoubleClick;
        EventManger.fireOut("VideoAdShowUnlock", action);
        UrlController.instance.UploadGameMove("Game", "VideoGoldDouble", new Dictionary<string, object> { { "level", Prefs.RaceLevel + 199 } });
    }

    private void VideoGoldDoubleClick()
    {
        Vector3 startPoint = levelCompleteGO.transform.Find("Video").transform.position;
        CurrencyController.CreditGold(goldReward);
        StartCoroutine(LineEffect(startPoint));
    }

    /// <summary>
    /// Spawns three GoldEffect clones 0.1 s apart at start. iTween moves each one to the Gold icon
    /// over 1 s while scaling it from 10 down to 7 in 0.5 s, and each clone is destroyed after 1 s.
    /// </summary>
    private IEnumerator LineEffect(Vector3 start)
    {

        Vector3 end = levelCompleteGO.transform.Find("Gold").transform.position;
        Vector3 middlePoint = GetMiddlePoint(start, end, -0.4f);
        Vector3[] waypoints = { start, middlePoint, end };
        for (int i = 0; i < 3; i++)
        {
            GameObject gameObj = Instantiate(Resources.Load<GameObject>("Prefab/GoldEffect"));
            gameObj.transform.position = start;
            gameObj.transform.localScale = 10 * Vector3.one;
            iTween.MoveTo(gameObj, iTween.Hash("position", end, "time", 1f));
            iTween.ScaleTo(gameObj, iTween.Hash("scale", 7 * Vector3.one, "time", 0.5f));
            Destroy(gameObj, 1);
            yield return new WaitForSeconds(0.1f);

        }

    }
    /// <summary>
    /// Shifts the midpoint by delta along the xy-plane normal of end - begin: from (0,0,0) to
    /// (2,0,0) with delta -0.4 it returns (1,-0.4,0). With no xy difference the normal is zero and
    /// the plain midpoint is returned.
    /// </summary>
    private Vector3 GetMiddlePoint(Vector3 begin, Vector3 end, float delta = 0)
    {
        Vector3 middlePoint = Vector3.Lerp(begin, end, 0.5f);
        Vector3 direction = end - begin;
        Vector3 normalVector = new Vector3(-direction.y, direction.x, 0).normalized;
        Vector3 curPoint = middlePoint + normalVector * delta;
        return curPoint;
    }
}
