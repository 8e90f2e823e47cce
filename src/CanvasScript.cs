/*
 * Drives the in-level HUD and the end-of-level screens. Start sets up music, guides, the star
 * counter and the progress bar according to the active scene's name, and gameplay code then feeds
 * it time, progress and tap positions. At the end of a level, LevelCompletePanel records the pass
 * in Prefs, rates the run from the share of stars collected, grants gold and may unlock a skin,
 * while OverPanel either reloads at once or shows the fail panel. The button handlers reset the
 * shared GameController star counters, load the next, same or menu scene, and report each action
 * through UrlController. Scene names pick the mode: names containing "s" are secret levels, and
 * numeric names are normal or race levels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.U2D;

/// <summary>
/// Acts as a per-scene singleton; other scripts reach it through the static instance, and the
/// race-related virtual methods are hooks that subclasses can override.
/// </summary>
public class CanvasScript : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so the canvas of the most recently loaded scene replaces any earlier one.
	/// </summary>
	public static CanvasScript instance;

    protected int levels;

    protected int activeLvl;

    protected Text starsNumText, timeText;

    protected Image progressImage;

    protected AudioSource audioSourceMusic;

    public GameObject levelCompleteGO;

    public GameObject Over;

    public Text inGameLvlNo;

    public  AudioSource audioSource;

    /// <summary>
    /// game1 loops as music on normal levels and game2 on secret levels; complete, fail, over and
    /// stars2 are played as one-shots on the same source.
    /// </summary>
    public AudioClip swing, fail, complete, stars, stars2, over, game1, game2,lingshen;

    /// <summary>
    /// Ranges from 1 to 3; it sets how many stars StarsShow reveals and indexes Prefs.StarReward as
    /// starRating - 1.
    /// </summary>
    private int starRating = 1;

    protected List<Image> starsImageList = new List<Image>();

    public GameObject clickGameObgect;

    public GameObject guide,guide1;

    protected SpriteAtlas spriteAtlas;

    /// <summary>
    /// The player's x at Start and the x of the object tagged "Finish"; ProgressUpdate maps the
    /// player's current x between them.
    /// </summary>
    protected float playStartX, playEndX;

    /// <summary>
    /// 0 means no choice made yet, 2 means VideoAD already fired an interstitial, and 1 means the
    /// interstitial is deferred to Replay, NextLevel or NextStcret.
    /// </summary>
    protected int typeADShow = 0;

    /// <summary>
    /// Key of the skin unlocked by the last LevelCompletePanel, applied by EquipNow.
    /// </summary>
    private int lockPlayKey;

    /// <summary>
    /// Set in LevelCompletePanel and credited a second time by VideoGoldDoubleClick.
    /// </summary>
    protected int goldReward;

    public virtual void RaceEnd(PlayData play) { }
    public virtual void PlayRaceSound() { }

    private void Awake()
    {
        instance = this;
    }

    void Start () {
        // The atlas supplies the character sprites, looked up by names of the form
        // "character{n}01".
        spriteAtlas = Resources.Load<SpriteAtlas>("play");
        transform.position = Vector3.up * 100;
        // The Menu and LevelSelection scenes skip all of this setup, so the HUD fields stay unset
        // there and the HUD update methods belong to level scenes only.
        if (SceneManager.GetActiveScene ().name != "Menu") {
			if (SceneManager.GetActiveScene ().name != "LevelSelection") {
                levels = 30;
                activeLvl = Prefs.CurLevel;

                // Music and one-shot effects share the first camera's AudioSource, so the Stop
                // calls in WinSource and OverSource also end the music.
                audioSource = Camera.allCameras[0].transform.GetComponent<AudioSource>();
                audioSourceMusic = audioSource;

                // Any scene name without a lowercase "s" counts as a normal level and shows its
                // number; other names are secret levels, which hide the number and show the
                // "secret" marker.
                if(!SceneManager.GetActiveScene().name.Contains("s"))
                {
                    inGameLvlNo.text = "Level - " + Prefs.CurLevel;
                    audioSourceMusic.clip = game1;
                    audioSourceMusic.loop = true;
                    audioSourceMusic.Play();
                }
                else
                {
                    inGameLvlNo.text = string.Empty;
                    transform.Find("Level/secret").gameObject.SetActive(true);
                    audioSourceMusic.clip = game2;
                    audioSourceMusic.loop = true;
                    audioSourceMusic.Play();
                }
                guide = transform.Find("guide").gameObject;
                guide.SetActive(false);
                guide1 = transform.Find("guide1").gameObject;
                // The first-play guide appears only in scenes "1" and "2", and never while a
                // recorded movie is being played back.
                if (SceneManager.GetActiveScene().name == "1" || SceneManager.GetActiveScene().name == "2")
                {
                    if (!GameController.GetGameController().isMovie)
                    {
                        guide1.SetActive(true);
                    }
                    else
                    {
                        guide1.SetActive(false);
                    }
                }
                else
                {
                    guide1.SetActive(false);
                }

                starsNumText = transform.Find("Level/starsNum/Text").GetComponent<Text>();
                progressImage = transform.Find("Level/jd").GetComponent<Image>();
                
                timeText = transform.Find("Movie/time").GetComponent<Text>();

                // Delayed by one second through Invoke, so the counter shows the GameController
                // totals as they stand at that point rather than during Start.
                Invoke("StarsNumUpdate", 1f);

                // Movie playback swaps the Level HUD for the Movie HUD, which holds the timer and
                // the skip button.
                if (GameController.GetGameController().isMovie)
                {
                    transform.Find("Level").gameObject.SetActive(false);
                    transform.Find("Movie").gameObject.SetActive(true);
                }

                // Replaces the prefab reference with an instance parented to this canvas; from
                // here on ClickScreen moves and toggles that instance.
                clickGameObgect = Instantiate(clickGameObgect);
                clickGameObgect.transform.SetParent(this.transform);
                clickGameObgect.SetActive(false);

                // Level scenes must contain Player.instance and an object tagged "Finish", or
                // these lookups fail.
                playStartX = Player.instance.transform.position.x;
                playEndX = GameObject.FindGameObjectWithTag("Finish").transform.position.x;
            }
        }

	}

    /// <summary>
    /// Turning the marker off and then on restarts any OnEnable behaviour. Subtracting half the
    /// screen makes the centre the origin: a tap at (540, 960) on a 1080x1920 screen gives (0, 0).
    /// The hide timer is restarted, so the latest tap always stays visible for a full second.
    /// </summary>
    public void ClickScreen(Vector3 vector3)
    {
        clickGameObgect.SetActive(false);
        clickGameObgect.SetActive(true);
        clickGameObgect.transform.localPosition = vector3- new Vector3(Screen.width/2, Screen.height/2);
        CancelInvoke("ClickScreenHide");
        Invoke("ClickScreenHide",1);
    }

    void ClickScreenHide()
    {
        clickGameObgect.SetActive(false);
    }

    public void StarsNumUpdate()
    {
        starsNumText.text = string.Format("{0}/{1}", GameController.GetGameController().CurStarsNumber, GameController.GetGameController().StarsNumber);
    }

    /// <summary>
    /// Example: time 3.25 gives seconds 3, and 325 % 100 gives hundredths 25, so the text reads
    /// "3:25". The parts are not zero-padded, so 3.05 reads "3:5".
    /// </summary>
    public virtual void TimeUpdate(float time)
    {
        int seconds = (int)(time * 100/ 100);
        int hundredths = (int)(time * 100% 100);
        timeText.text = string.Format("{0}:{1}", seconds, hundredths);
    }

    public virtual void ProgressUpdate(Transform _trans)
    {
        // Only the player's own transform moves the bar. With start 0, end 200 and x 50, the fill
        // is 0.25; Image clamps fillAmount to the 0–1 range.
        if (Player.instance.transform == _trans)
        {

            progressImage.fillAmount = (_trans.position.x - playStartX) / (playEndX - playStartX);
        }
    }

    public void WinSource()
    {
        audioSource.Stop();
        audioSource.PlayOneShot(complete);
        // Activates the "yanhua" child object as the win effect.
        transform.Find("yanhua").gameObject.SetActive(true);
    }
    void YanHuaSource()
    {
    }
    public void OverSource()
    {
        audioSource.Stop();
        audioSource.PlayOneShot(fail);
    }

    /// <summary>
    /// Only from Prefs.WinAdLevel onward. Random.Range(0, 100) returns 0–99, so half the time an
    /// interstitial fires now; otherwise one is deferred until the next scene change.
    /// </summary>
    public virtual void VideoAD()
    {
        if (Prefs.CurLevel >= Prefs.WinAdLevel)
        {
            if (Random.Range( 0,100) < 50)
            {
                EventManger.fireOut("InterstitialAdShow");
                typeADShow = 2;
            }
            else
            {
                typeADShow = 1;
            }
        }
    }

    public void LevelCompletePanel()
    {
        // Pass counters are raised only when GetLevelPass returns 0, so replaying a level that was
        // already passed changes nothing. Names without "s" must parse as integers.
        if (!SceneManager.GetActiveScene().name.Contains("s"))
        {
            if (int.Parse(SceneManager.GetActiveScene().name) >= 200)
            {
                if(Prefs.GetLevelPass(Prefs.RaceLevel) == 0)
                {
                    Prefs.SetLevelPass(Prefs.RaceLevel);
                    Prefs.PassRaceLevel++;
                }
            }
            else
            {
                if (Prefs.GetLevelPass(Prefs.CurLevel) == 0)
                {
                    Prefs.PassLevel++;
                    Prefs.SetLevelPass(Prefs.CurLevel);
                }
            }
        }
        else
        {
            if(Prefs.GetSecretLevelPass(Prefs.SecretCurLevel) == 0)
            {
                Prefs.SetSecretLevelPass(Prefs.SecretCurLevel);
                Prefs.PassSecretLevel++;
            }
        }

        // VideoAD runs 0.1 s later through Invoke and sets typeADShow, which the navigation
        // buttons read.
        Invoke("VideoAD", 0.1f);

        // Flushes the pass flags and counters set above to disk.
        PlayerPrefs.Save();

        levelCompleteGO.SetActive(true);
        float picked = GameController.GetGameController().LevelCurStarsNumber;
        float total = GameController.GetGameController().LevelStarsNumber;
        // The collected fraction, where a level with no stars counts as full. For
        // example, 7 of 10 gives 0.7, shown as 70% with 2 stars.
        float share = (total == 0) ? 1 : picked / total;

        Image shareBar = levelCompleteGO.transform.Find("StarsJdt/jdt").GetComponent<Image>();
        shareBar.fillAmount = share;

        // The percentage is truncated, so 2 of 3 stars gives 66. The thresholds then map 80 and up
        // to 3 stars, 50–79 to 2, and anything lower to 1; 66 gives 2.
        int percent = (int)(share * 100);
        Text shareText = levelCompleteGO.transform.Find("StarsJdt/Text").GetComponent<Text>();
        shareText.text = percent.ToString() + "%";

        // The list is rebuilt in the order 1, 2, 3 so that StarsShow's index i reveals star i + 1.
        starsImageList.Clear();
        Image starImage = levelCompleteGO.transform.Find("Stars/1/Image").GetComponent<Image>();
        starsImageList.Add(starImage);
        starImage = levelCompleteGO.transform.Find("Stars/2/Image").GetComponent<Image>();
        starsImageList.Add(starImage);
        starImage = levelCompleteGO.transform.Find("Stars/3/Image").GetComponent<Image>();
        starsImageList.Add(starImage);

        starRating = 1;
        if (percent >= 80)
        {
            starRating = 3;
        }
        else  if (percent >= 50)
        {
            starRating = 2;
        }
        
        StartCoroutine("StarsShow");

        // The three opponent rows get random labels "PLAY1" to "PLAY999".
        for (int i = 0; i < 3; i++)
        {
            string str = string.Format("play/{0}/Text", (i + 1));
            Text playText = levelCompleteGO.transform.Find(str).GetComponent<Text>();
            playText.text = "PLAY" + Random.Range(1, 1000).ToString();
        }

        Text text_num = levelCompleteGO.transform.Find("reward/num").GetComponent<Text>();
        // Prefs.StarReward needs at least three entries, one for each rating.
        text_num.text = Prefs.StarReward[starRating - 1].ToString();

        goldReward = Prefs.StarReward[starRating - 1];
        // Gold is credited here only outside isGameMovie, and coins fly from the reward label to
        // the "Gold" display.
        if (!GameController.GetGameController().isGameMovie)
        {
            Vector3 vec = levelCompleteGO.transform.Find("reward").transform.position;
            CurrencyController.CreditGold(goldReward);
            StartCoroutine(LineEffect(vec));

        }

        // The next-secret teaser is shown only on normal levels while the secret level numbered
        // Prefs.PassSecretLevel has not been passed. Example with MaxSecret 5, CurLevel 7 and
        // PassSecretLevel 2: 7 < 10, so the bar fills to 7 % 5 / 5 = 0.4 and its button is
        // disabled.
        if (!SceneManager.GetActiveScene().name.Contains("s") && Prefs.GetSecretLevelPass(Prefs.PassSecretLevel) == 0)
        {
            if (Prefs.CurLevel >= Prefs.PassSecretLevel*ConfigController.Config.MaxSecret)
            {
                levelCompleteGO.transform.Find("NextStcret/Image").gameObject.SetActive(true);
                levelCompleteGO.transform.Find("NextStcret/NextStcret").GetComponent<Image>().fillAmount = 1;
            }
            else
            {
                levelCompleteGO.transform.Find("NextStcret/NextStcret").GetComponent<Image>().fillAmount = (((float)Prefs.CurLevel % ConfigController.Config.MaxSecret) / ConfigController.Config.MaxSecret);
                levelCompleteGO.transform.Find("NextStcret/NextStcret").GetComponent<Button>().enabled = false;
            }
        }
        else
        {
            levelCompleteGO.transform.Find("NextStcret").gameObject.SetActive(false);
        }

        // The counters are cleared only after they have been read above; a StarsNumUpdate call
        // after this point shows "0/0".
        GameController.GetGameController().CurStarsNumber = 0;
        GameController.GetGameController().StarsNumber = 0;

        // Random.Range(1, 10) picks characters 1–9 for the opponents; the player's row shows the
        // current skin.
        for (int i = 1; i < 4; i++)
        {
            Image img = levelCompleteGO.transform.Find("play/" + i + "/icon/icon").GetComponent<Image>();
            img.sprite = spriteAtlas.GetSprite(string.Format("character{0}01", Random.Range(1, 10)));
        }


        Image img1 = levelCompleteGO.transform.Find("play/me/icon/icon").GetComponent<Image>();
        img1.sprite = spriteAtlas.GetSprite(string.Format("character{0}01", Prefs.CurSkin));

        // The thousands part of SkinLockCondition holds the level and the ten-thousands digit
        // holds the kind. 20000-style values unlock on a secret level and are checked only in
        // secret scenes; 10000-style values unlock on a normal level. For example, 10015 unlocks
        // once CurLevel reaches 15. Entries with value 1 are skipped, and the break means at most
        // one skin unlocks per completion.
        foreach (KeyValuePair<int, int> kvp in Prefs.GetSkinLock())
        {
            if (kvp.Value == 1)
            {
                continue;
            }
            if (SceneManager.GetActiveScene().name.Contains("s") && Prefs.SkinLockCondition[kvp.Key]/20000 ==1)
            {
                if(Prefs.SecretCurLevel >= Prefs.SkinLockCondition[kvp.Key] % 20000)
                {
                    Prefs.SetSkinLock(kvp.Key);
                    transform.Find("equip").gameObject.SetActive(true);
                    transform.Find("equipbg").gameObject.SetActive(true);
                    transform.Find("equip/play").GetComponent<Image>().sprite = spriteAtlas.GetSprite(string.Format("character{0}01", kvp.Key));
                    lockPlayKey = kvp.Key;
                    break;
                }
            }
            else if(Prefs.SkinLockCondition[kvp.Key] / 10000 == 1 && Prefs.CurLevel >= Prefs.SkinLockCondition[kvp.Key]% 10000)
            {
                Prefs.SetSkinLock(kvp.Key);
                transform.Find("equip").gameObject.SetActive(true);
                transform.Find("equipbg").gameObject.SetActive(true);
                transform.Find("equip/play").GetComponent<Image>().sprite = spriteAtlas.GetSprite(string.Format("character{0}01", kvp.Key));
                lockPlayKey = kvp.Key;
                break;
            }
        }
        // Secret levels are reported with an "s" prefix on the level number.
        if (SceneManager.GetActiveScene().name.Contains("s"))
        {
            UrlController.instance.UploadGameMove("Game", "win", new Dictionary<string, object> { { "Level", "s" + Prefs.SecretCurLevel }, { "starRating", starRating} });
        }
        else
        {
            UrlController.instance.UploadGameMove("Game", "win", new Dictionary<string, object> { { "Level", Prefs.CurLevel }, { "starRating", starRating } });
            Dictionary<string, string> eventValues = new Dictionary<string, string>();
            eventValues.Add("af_LevelComplete", "" + Prefs.CurLevel);
            eventValues.Add("af_starRating", "" + starRating);
            // Milestone events fire only on levels 4, 8, 12 and 20.
            if (Prefs.CurLevel == 4)
            {
                AppsFlyer.trackRichEvent("LEVEL_4", eventValues);
            }
            if (Prefs.CurLevel == 8)
                {
               
                AppsFlyer.trackRichEvent("LEVEL_8", eventValues);
                }
            if (Prefs.CurLevel == 12)
            {
                AppsFlyer.trackRichEvent("LEVEL_12", eventValues);
            }
            if (Prefs.CurLevel == 20)
            {
               
                AppsFlyer.trackRichEvent("LEVEL_20", eventValues);
            }
        }
        
    }
    /// <summary>
    /// Each star appears, its sound plays 0.2 s later, and the next star follows after another 0.3
    /// s.
    /// </summary>
    IEnumerator StarsShow()
    {
        for (int i =0;i< starRating;i++)
        {
            starsImageList[i].gameObject.SetActive(true);
            yield return new WaitForSeconds(0.2f);
            audioSource.PlayOneShot(stars2);
            yield return new WaitForSeconds(0.3f);
        }
    }
    public void OverPanel()
    {
        string name = SceneManager.GetActiveScene().name;
        // Numeric scenes above 100 skip the fail panel and reload at once.
        if (!name.Contains("s"))
        {
            if (int.Parse(name) > 100)
            {
                Replay();
                return;
            }
        }
        // From LoseAdLevel onward, every second loss shows an interstitial and resets the count,
        // unless m_isUnlockPauseAd is set; those losses fall through to the panel, and every other
        // loss reloads directly. Below LoseAdLevel the panel always shows.
        if (Prefs.CurLevel >= Prefs.LoseAdLevel)
        {
            Prefs.OverNumber++;
            if (Prefs.OverNumber>= 2 && !Advertisement.GetAdvertisement().m_isUnlockPauseAd)
            {
                Prefs.OverNumber = 0;
                EventManger.fireOut("InterstitialAdShow");
            }
            else
            {
                Replay();
                return;
            }
        }

        audioSource.PlayOneShot(over);
        Over.SetActive(true);


        // A loss always shows an empty bar and "0%".
        float share = 0;
        Image shareBar = Over.transform.Find("StarsJdt/jdt").GetComponent<Image>();
        shareBar.fillAmount = share;

        int percent = (int)(share * 100);
        Text shareText = Over.transform.Find("StarsJdt/Text").GetComponent<Text>();
        shareText.text = percent.ToString() + "%";

        List<Image> starsImageList = new List<Image>();
        Image starImage = Over.transform.Find("Stars/1/Image").GetComponent<Image>();
        starsImageList.Add(starImage);
        starImage = Over.transform.Find("Stars/2/Image").GetComponent<Image>();
        starsImageList.Add(starImage);
        starImage = Over.transform.Find("Stars/3/Image").GetComponent<Image>();
        starsImageList.Add(starImage);

        int  overRating = 1;
        if (percent >= 80)
        {
            overRating = 3;
        }
        else if (percent >= 50)
        {
            overRating = 2;
        }

        for (int i = 0; i < 3; i++)
        {
            string str = string.Format("play/{0}/Text", (i + 1));
            Text playText = Over.transform.Find(str).GetComponent<Text>();
            playText.text = "PLAY" + Random.Range(1, 1000).ToString();
        }

        if (SceneManager.GetActiveScene().name.Contains("s"))
        {
            // Secret scenes offer a plain "Next" in place of the video-gated one.
            Over.transform.Find("Next").gameObject.SetActive(true);
            Over.transform.Find("VideoNext").gameObject.SetActive(false);
        }

        GameController.GetGameController().CurStarsNumber = 0;
        GameController.GetGameController().StarsNumber = 0;

        if (SceneManager.GetActiveScene().name.Contains("s"))
        {
            UrlController.instance.UploadGameMove("Game", "lose", new Dictionary<string, object> { { "Level", "s" + Prefs.SecretCurLevel }, { "starRating", starRating } });
        }
        else
        {
            UrlController.instance.UploadGameMove("Game", "lose", new Dictionary<string, object> { { "Level", Prefs.CurLevel }, { "starRating", starRating } });
        }
    }

    

    /// <summary>
    /// SceneManager.LoadScene completes on a later frame, so the upload after it still runs.
    /// </summary>
    public void HomeBtn()

    {
        GameController.GetGameController().CurStarsNumber = 0;
        GameController.GetGameController().StarsNumber = 0;
        print("something");
        SceneManager.LoadScene("Menu");
        UrlController.instance.UploadGameMove("Game", "HomeButtomClick", new Dictionary<string, object>());
    }

    public void LevelSelection()
    {
        GameController.GetGameController().CurStarsNumber = 0;
        GameController.GetGameController().StarsNumber = 0;
        SceneManager.LoadScene("LevelSelection");
        UrlController.instance.UploadGameMove("Game", "LevelSelectionButtomClick", new Dictionary<string, object>());
    }

    public void Replay()
    {
        // Shows the interstitial that VideoAD deferred with typeADShow 1.
        if (Prefs.CurLevel >= Prefs.WinAdLevel && typeADShow == 1)
        {
            EventManger.fireOut("InterstitialAdShow");
        }

        GameController.GetGameController().CurStarsNumber = 0;
        GameController.GetGameController().StarsNumber = 0;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        // GetActiveScene still returns the current scene here, because the reload has not happened
        // yet.
        if (SceneManager.GetActiveScene().name.Contains("s"))
        {
            UrlController.instance.UploadGameMove("Game", "ReplayButtomClick", new Dictionary<string, object> { { "Level", "s" + Prefs.SecretCurLevel } });
        }
        else
        {
            UrlController.instance.UploadGameMove("Game", "ReplayButtomClick", new Dictionary<string, object> { { "Level", Prefs.CurLevel } });
        }
    }


    /// <summary>
    /// Passes VideoNextClick to the "VideoAdShowUnlock" event as the action to run; that action
    /// raises PassLevel and calls NextLevel, which skips a level.
    /// </summary>
    public void VideoNext()
    {
        System.Action call = VideoNextClick;
        EventManger.fireOut("VideoAdShowUnlock",call);

        UrlController.instance.UploadGameMove("Game", "VideoNext", new Dictionary<string, object> { { "level", Prefs.CurLevel } });
    }

    public void VideoNextClick()
    {
        Prefs.PassLevel++;
        NextLevel();
    }

    public void VideoMagnetNext()
    {
        // The magnet variants set IsStartMagnet before loading: this one goes to the next level,
        // and VideoMagnetNext2 reloads the current one.
        System.Action call = VideoMagnetNextClick;
        EventManger.fireOut("VideoAdShowUnlock", call);

        UrlController.instance.UploadGameMove("Game", "VideoMagnetNext", new Dictionary<string, object> { { "level", Prefs.CurLevel } });
    }

    private void VideoMagnetNextClick()
    {
        GameController.GetGameController().IsStartMagnet = true;
        NextLevel();
    }

    public void VideoMagnetNext2()
    {
        System.Action call = VideoMagnetNextClick2;
        EventManger.fireOut("VideoAdShowUnlock", call);

        UrlController.instance.UploadGameMove("Game", "VideoMagnetNext", new Dictionary<string, object> { { "level", Prefs.CurLevel } });
    }

    private void VideoMagnetNextClick2()
    {
        GameController.GetGameController().IsStartMagnet = true;
        Replay();
    }

    public void NextLevel()
    {
        string name = SceneManager.GetActiveScene().name;
        // Numeric scenes above 100 go to a race scene. Example with MaxRace 10 and PassRaceLevel
        // 213: (13 % 10) + 200 gives scene "203".
        if (!name.Contains("s"))
        {
            if (int.Parse(name) > 100)
            {
                Prefs.RaceLevel = Prefs.PassRaceLevel;
                SceneManager.LoadScene(((Prefs.PassRaceLevel - 200)% ConfigController.Config.MaxRace + 200).ToString());
                return;
            }
        }
        if (Prefs.CurLevel >= Prefs.WinAdLevel && typeADShow == 1)
        {
            EventManger.fireOut("InterstitialAdShow");
        }

        GameController.GetGameController().CurStarsNumber = 0;
        GameController.GetGameController().StarsNumber = 0;
        // Past MaxLevle, levels wrap into scenes numbered from 21. Example with MaxLevle 50,
        // CFLevel 10 and CurLevel 57: (7 % 10) + 21 loads scene "28".
        Prefs.CurLevel = Prefs.PassLevel;
        Prefs.SecretCurLevel = Prefs.PassSecretLevel;
        if (Prefs.CurLevel > ConfigController.Config.MaxLevle)
        {
            SceneManager.LoadScene((((Prefs.CurLevel - ConfigController.Config.MaxLevle) % ConfigController.Config.CFLevel)+ 21).ToString());
        }
        else
        {
            SceneManager.LoadScene(Prefs.CurLevel.ToString());
        }

        UrlController.instance.UploadGameMove("Game", "NextLevel", new Dictionary<string, object> { { "level", Prefs.CurLevel} });
    }

    public void NextStcret()
    {
        if (Prefs.CurLevel >= Prefs.WinAdLevel && typeADShow == 1)
        {
            EventManger.fireOut("InterstitialAdShow");
        }
        // Keeps the scene in the range s1 to sMaxSecret. Example with MaxSecret 5 and
        // PassSecretLevel 7: 6 % 5 + 1 gives "s2".
        int level = (Prefs.PassSecretLevel - 1) % ConfigController.Config.MaxSecret + 1;
        SceneManager.LoadScene("s" + level.ToString());
        UrlController.instance.UploadGameMove("Game", "Stcret", new Dictionary<string, object> { { "level", "s"+level.ToString() } });
    }

    public void LevelButtonClicked()
	{

		GameController.GetGameController ().CurStarsNumber = 0;
		GameController.GetGameController ().StarsNumber = 0;
        
		// The selected button's GameObject name is both the scene name and the PlayerPrefs key;
		// only the value "1" counts as unlocked.
		string clickedLevel = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name;

        if (PlayerPrefs.GetString(clickedLevel) == "1") 
		{
			// "s3" sets SecretCurLevel to 3, "203" sets RaceLevel to 4, and "12" sets CurLevel to
			// 12.
			if (clickedLevel.Contains("s")) Prefs.SecretCurLevel = int.Parse(clickedLevel.Substring(1));
			else if (int.Parse(clickedLevel) >= 200) Prefs.RaceLevel = int.Parse(clickedLevel) - 199;
			else Prefs.CurLevel = int.Parse(clickedLevel);
			SceneManager.LoadScene(clickedLevel);
		}
		else 
		{

			print ("Need to unlock");

		}

	}

    public void SkipIsNo()
    {
        transform.Find("Movie/skip").gameObject.SetActive(false);
    }

    public void Skip()
    {
        // Hides the skip button and ends the level as a win through the player.
        SkipIsNo();
        Player.instance.WinGame();

        if (SceneManager.GetActiveScene().name.Contains("s"))
        {
            UrlController.instance.UploadGameMove("Game", "Skip", new Dictionary<string, object> { { "Level", "s" + Prefs.SecretCurLevel } });
        }
        else
        {
            UrlController.instance.UploadGameMove("Game", "Skip", new Dictionary<string, object> { { "Level", Prefs.CurLevel } });
        }
    }


    public void ReplayMovie()
    {
        // The flag survives the reload, and Start reads it to show the Movie HUD.
        GameController.GetGameController().isMovie = true;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        if (SceneManager.GetActiveScene().name.Contains("s"))
        {
            UrlController.instance.UploadGameMove("Game", "ReplayMovie", new Dictionary<string, object> { { "Level", "s" + Prefs.SecretCurLevel } });
        }
        else
        {
            UrlController.instance.UploadGameMove("Game", "ReplayMovie", new Dictionary<string, object> { { "Level", Prefs.CurLevel } });
        }
    }

    public void ButtonGamePlay()
    {
        // Loads the recording named after the scene with "-1.json". pmdl.d must be non-null; an
        // empty array leaves actionTimeRec as an empty list.
        string str = string.Format("{0}-1.json", SceneManager.GetActiveScene().name);
        PlayerMovieDataList pmdl = UserData.GetManager().GetRecJson(str);
        List<PlayerMovieData> pmdllist = new List<PlayerMovieData>();
        if (pmdl.d.Length > 0)
        {
            pmdllist.Clear();
            for (int i = 0; i < pmdl.d.Length; i++)
            {
                pmdllist.Add(pmdl.d[i]);
            }
        }
        GameController.GetGameController().actionTimeRec = pmdllist;
        GameController.GetGameController().isMovie = true;
        // isMovie and isMe are set before the reload, so the reloaded scene starts in playback
        // mode.
        GameController.GetGameController().isMe = true;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);

        if (SceneManager.GetActiveScene().name.Contains("s"))
        {
            UrlController.instance.UploadGameMove("Game", "ButtonGamePlay", new Dictionary<string, object> { { "Level", "s" + Prefs.SecretCurLevel } });
        }
        else
        {
            UrlController.instance.UploadGameMove("Game", "ButtonGamePlay", new Dictionary<string, object> { { "Level", Prefs.CurLevel } });
        }
    }


    public void EquipNow()
    {
        transform.Find("equip").gameObject.SetActive(false);
        transform.Find("equipbg").gameObject.SetActive(false);
        // Equips the skin stored in lockPlayKey; ReturnEquipNow closes the popup without
        // equipping.
        Prefs.CurSkin = lockPlayKey;
    }
    public void ReturnEquipNow()
    {
        transform.Find("equip").gameObject.SetActive(false);
        transform.Find("equipbg").gameObject.SetActive(false);
    }

    public void VideoGoldDouble()
    {
        // The callback credits goldReward again, doubling the payout on top of the credit made in
        // LevelCompletePanel.
        System.Action call = VideoGoldDoubleClick;
        EventManger.fireOut("VideoAdShowUnlock", call);

        if (SceneManager.GetActiveScene().name.Contains("s"))
        {
            UrlController.instance.UploadGameMove("Game", "VideoGoldDouble", new Dictionary<string, object> { { "Level", "s" + Prefs.SecretCurLevel } });
        }
        else
        {
            UrlController.instance.UploadGameMove("Game", "VideoGoldDouble", new Dictionary<string, object> { { "Level", Prefs.CurLevel } });
        }        
    }
    
    void VideoGoldDoubleClick()
    {
        Vector3 vec = levelCompleteGO.transform.Find("Double").transform.position;
        CurrencyController.CreditGold(goldReward);
        StartCoroutine(LineEffect(vec));
    }
    
    /// <summary>
    /// Spawns three GoldEffect prefabs 0.1 s apart at start. Each one tweens to the "Gold" position
    /// over 1 s, shrinks from scale 10 to 7 over 0.5 s, and is destroyed after 1 s.
    /// </summary>
    IEnumerator LineEffect(Vector3 start)
    {

        Vector3 end = levelCompleteGO.transform.Find("Gold").transform.position;
        Vector3 middlePoint = GetMiddlePoint(start, end, -0.4f);
        Vector3[] waypoints = new Vector3[3] { start, middlePoint, end };
        for (int i =0;i < 3;i ++)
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
    /// Offsets the midpoint sideways in the XY plane. Example: from (0,0) to (2,0), the midpoint is
    /// (1,0), the perpendicular is (0,1), and delta -0.4 gives (1,-0.4). When the points coincide
    /// the direction normalizes to zero and the plain midpoint is returned.
    /// </summary>
    Vector3 GetMiddlePoint(Vector3 begin, Vector3 end, float delta = 0.0f)
    {
        Vector3 middlePoint = Vector3.Lerp(begin, end, 0.5f);
        Vector3 segment = end - begin;
        Vector3 verticalDirection = new Vector3(-segment.y, segment.x, 0).normalized;
        Vector3 middlePointWithOffset = middlePoint + verticalDirection * delta;

        return middlePointWithOffset;
    }
}
