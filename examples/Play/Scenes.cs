// The start's scenes, built in code as Unity's scene files would hold them: just the objects,
// components, children and button wiring that the game's scripts look up.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Scenes built in code. Boot runs once per program and hands Build to SceneManager.sceneBuilder,
/// and Build receives a scene name. The helpers below make objects, components and button wiring
/// along the paths the game scripts look up.
/// </summary>
public static class Scenes
{
    public static GameServer.Server server;
    /// <summary>
    /// Prefab roots made by RegisterPrefabs. BuildLevel and BuildLevelCanvas hand them to Player,
    /// PlayerReplay and the canvas, so they must exist before any level is built.
    /// </summary>
    static GameObject bollEffect, overEffect, clickEffect;

    /// <summary>
    /// Boots once a program: the data folder, the game-server stand-in, the kept objects
    /// (UrlController pointed at the server, AppsFlyerStartUp, the ad stand-in) and the prefabs.
    /// </summary>
    public static void Boot(string dataPath)
    {
        // This is set before the early return, so every Boot call points persistent data at the
        // folder it is given, even a later one.
        Application.persistentDataPath = dataPath;
        if (server != null) return;
        server = new GameServer.Server();
        int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out int port);
        string url = "http://127.0.0.1:" + port;
        // If the listener fails on a fixed port, the exception is caught and the url keeps naming
        // that port. Port 0 has no such catch, so a failure there propagates.
        try { server.Start(port); url = server.Url; }
        catch (System.Net.HttpListenerException) when (port != 0) { Debug.Log("another game's server stand-in listens at " + url); }
        // The prefabs are registered first inside this callback, then the Services object is made
        // with UrlController holding the url chosen above.
        Engine.Build(() =>
        {
            RegisterPrefabs();
            var services = new GameObject("Services");
            services.AddComponent<UrlController>().serverUrl = url;
            services.AddComponent<AppsFlyerStartUp>();
        });
        Advertisement.GetAdvertisement();
        // This is installed last, after the server, prefabs and kept objects exist.
        SceneManager.sceneBuilder = Build;
    }

    /// <summary>
    /// "Menu" and "LevelSelection" are matched by name. Any other name builds a level. A number of
    /// 200 or more makes a race: "201" is a race, "5" is a plain level. "s2" is a plain level
    /// because names starting with "s" skip int.Parse. Any other non-number name throws in
    /// int.Parse.
    /// </summary>
    static void Build(string name)
    {
        Debug.Log("scene " + name);
        if (name == "Menu") BuildMenu();
        else if (name == "LevelSelection") BuildLevelSelection();
        else BuildLevel(!name.StartsWith("s") && int.Parse(name) >= 200);
    }

    /// <summary>
    /// SetParent with worldPositionStays false makes x and y local to the parent. The tag is set
    /// before SetActive.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, bool active = true, string tag = null)
    {
        var go = new GameObject(name);
        if (tag != null) go.tag = tag;
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        go.SetActive(active);
        return go;
    }

    /// <summary>The object at a path below root, made along the way where missing.</summary>
    static GameObject At(Transform root, string path, bool active = true)
    {
        // Reuses a child of that name at each segment or creates it. Only the last object gets the
        // active flag; newly made intermediate objects stay active.
        Transform t = root;
        foreach (var part in path.Split('/')) t = t.Find(part) ?? Obj(part, t).transform;
        t.gameObject.SetActive(active);
        return t.gameObject;
    }

    static Text Label(Transform root, string path, bool active = true) => At(root, path, active).AddComponent<Text>();
    static Image Picture(Transform root, string path, bool active = true) => At(root, path, active).AddComponent<Image>();

    static Button Btn(Transform root, string path, MonoBehaviour target, string method, bool active = true)
    {
        var go = At(root, path, active);
        var button = go.AddComponent<Button>();
        // SendMessage looks the method up by name on the target when the button is clicked, not
        // while the scene is built.
        button.onClick.AddListener(() => target.SendMessage(method));
        return button;
    }

    static SpriteRenderer Art(GameObject go, string sprite = null)
    {
        var r = go.AddComponent<SpriteRenderer>();
        // With no sprite name the renderer keeps no sprite, and Program.Describe skips such
        // renderers.
        if (sprite != null) r.sprite = Resources.Load<Sprite>(sprite);
        return r;
    }

    static Collider2D Box(GameObject go, float w, float h, bool trigger)
    {
        var c = go.AddComponent<Collider2D>();
        c.size = new Vector2(w, h);
        c.isTrigger = trigger;
        return c;
    }

    static GameObject Prefab(string path, GameObject root)
    {
        // Returns the root so a call can be nested inside Art or Obj.
        Resources.Register(path, root);
        return root;
    }

    static void RegisterPrefabs()
    {
        bollEffect = Prefab("Prefab/BollEffect", Obj("BollEffect"));
        Art(Obj("man", bollEffect.transform));
        Art(Obj("ball", bollEffect.transform));
        overEffect = Prefab("Prefab/OverEffect", Obj("OverEffect"));
        Art(Obj("characterOver", overEffect.transform));
        clickEffect = Prefab("Prefab/Click", Obj("Click"));
        clickEffect.AddComponent<Image>();
        Art(Prefab("Prefab/JianTou", Obj("JianTou")));
        Art(Prefab("Prefab/GoldEffect", Obj("GoldEffect")));
        Art(Obj("genghuan", Prefab("Prefab/PlayCamera", Obj("PlayCamera")).transform, active: false));
        // One prefab per skin. With SkinNumber 9 the paths run from play/character101 to
        // play/character901.
        for (int i = 1; i <= Prefs.SkinNumber; i++) Art(Prefab($"play/character{i}01", Obj($"character{i}01")));
        // Both ghosts share one layout: a root, a same-named child carrying the ball, and a "name"
        // TextMesh child under the root.
        foreach (var ghost in new[] { "PlayerClone", "PlayerReplay" })
        {
            var root = Prefab("Prefab/" + ghost, Obj(ghost));
            var ball = Obj(ghost, root.transform);
            Art(ball);
            ball.AddComponent<LineRenderer>().enabled = false;
            ball.AddComponent<TrailRenderer>();
            if (ghost == "PlayerClone") ball.AddComponent<PlayerClone>().number = 0; // server ghosts keep their run
            else ball.AddComponent<PlayerReplay>().m_bolleffect = bollEffect;
            Obj("name", root.transform).AddComponent<TextMesh>();
        }
    }

    /// <summary>
    /// A level (race when isRace): the ball starts at (0, 2), hooks hang at y 6 every 6 units,
    /// the finish stands at x 40; falling to y -10 loses.
    /// </summary>
    static void BuildLevel(bool isRace)
    {
        // Starts at (0, 2). The "Player" tag is what StarTriggerScript checks in OnTriggerEnter2D.
        var player = Obj("Player", y: 2, tag: "Player");
        Art(player);
        player.AddComponent<LineRenderer>().enabled = false;
        player.AddComponent<TrailRenderer>();
        player.AddComponent<Rigidbody2D>();
        Box(player, 2.5f, 2.5f, false);
        Obj("name", player.transform).AddComponent<TextMesh>();
        // The camera child starts inactive, holding the shendan sprite.
        Art(Obj("shendan", Obj("Camera", player.transform, active: false).transform));
        var p = player.AddComponent<Player>();
        p.m_bolleffect = bollEffect;
        p.overEffect = overEffect;
        p.activehookSprite = Resources.Load<Sprite>("hookActive");
        p.deactivehookSprite = Resources.Load<Sprite>("hook");

        var rig = Obj("CamRig");
        Art(Obj("BG1", rig.transform));
        foreach (var bg in new[] { "BG2", "BG3" }) { var layer = Obj(bg, rig.transform); Art(layer); layer.AddComponent<BgMove>(); }
        Obj("Secret", rig.transform, active: false);
        Art(Obj("magnet", rig.transform, active: false));
        var cam = Obj("MainCamera", rig.transform, tag: "MainCamera");
        cam.AddComponent<Camera>().orthographicSize = 8;
        cam.AddComponent<AudioSource>();
        // The rig carries CamFollowRace for races and CamFollow otherwise.
        if (isRace) rig.AddComponent<CamFollowRace>(); else rig.AddComponent<CamFollow>();

        for (int i = 0; i < 6; i++)
        {
            // Makes hook1 to hook6 at x 4, 10, 16, 22, 28, 34 and y 6. Hook1 is sqrt(4² + 4²) =
            // 5.66 from the start at (0, 2), inside HookTriggerScript's default radius 6.
            var hook = Obj("hook" + (i + 1), x: 4 + 6 * i, y: 6, tag: "hook");
            Art(hook, "hook");
            hook.AddComponent<SpringJoint2D>();
            hook.AddComponent<HookTriggerScript>();
            Art(Obj("circle", hook.transform, active: false));
        }
        // Plain levels get three stars at x 7, 19 and 31. Each star's StarTriggerScript adds one
        // to StarsNumber in its Start.
        foreach (var x in isRace ? new float[0] : new[] { 7f, 19f, 31f }) // a race's canvas counts no stars
        {
            var star = Obj("star", x: x, y: 3, tag: "star");
            Art(star, "star");
            Box(star, 1, 2, true);
            star.AddComponent<StarTriggerScript>();
        }
        // A moving platform at (13, -4) and a bounce pad at (25, -4), each 4 wide with three
        // sprites.
        var platform = Obj("Platform", x: 13, y: -4);
        Art(platform, "platform1");
        platform.AddComponent<Animator>();
        Box(platform, 4, 0.5f, false);
        platform.AddComponent<Animation>().sprites = new[] { Resources.Load<Sprite>("platform1"), Resources.Load<Sprite>("platform2"), Resources.Load<Sprite>("platform3") };
        var bounce = Obj("Bounce", x: 25, y: -4);
        Art(bounce, "bounce1");
        Box(bounce, 4, 0.5f, false);
        bounce.AddComponent<BouncePlatforms2>().sprites = new[] { Resources.Load<Sprite>("bounce1"), Resources.Load<Sprite>("bounce2"), Resources.Load<Sprite>("bounce3") };
        Box(Obj("Finish", x: 40, tag: "Finish"), 1, 60, true);
        // A trigger strip 200 wide and 1 high at y -9.5 is the loss line.
        Box(Obj("GameOver", x: 20, y: -9.5f, tag: "GameOver"), 200, 1, true);
        Obj("ReplayStart", y: 2).AddComponent<ReplayStart>();
        BuildToast();
        BuildLevelCanvas(isRace);
    }

    static void BuildLevelCanvas(bool isRace)
    {
        var canvas = Obj("Canvas");
        // The conditional gives c the type CanvasScript, so both kinds of canvas share the wiring
        // below. Race-only clips are added after the type test.
        var c = isRace ? canvas.AddComponent<CanvasRecaScript>() : canvas.AddComponent<CanvasScript>();
        var t = canvas.transform;
        c.clickGameObgect = clickEffect;
        foreach (var clip in new[] { "swing", "fail", "complete", "stars", "stars2", "over", "game1", "game2", "lingshen" })
            typeof(CanvasScript).GetField(clip).SetValue(c, Resources.Load<AudioClip>("Sounds/" + clip));
        if (c is CanvasRecaScript race) { race.win = Resources.Load<AudioClip>("Sounds/win"); race.biu = Resources.Load<AudioClip>("Sounds/biu"); }
        c.inGameLvlNo = Label(t, "Level/lvl");
        At(t, "Level/secret", false);
        Label(t, "Level/starsNum/Text");
        Picture(t, "Level/jd");
        Label(t, "Movie/time");
        // Movie/time was made active a line earlier. This turns the Movie parent off, and the Btn
        // call on Movie/skip activates only skip, so Movie stays hidden.
        At(t, "Movie", false);
        Btn(t, "Movie/skip", c, "Skip");
        At(t, "guide");
        At(t, "guide1/1");
        At(t, "guide1/2", false);
        At(t, "yanhua", false);
        Picture(t, "equip/play");
        Btn(t, "equip/EquipNow", c, "EquipNow");
        Btn(t, "equip/ReturnEquipNow", c, "ReturnEquipNow");
        At(t, "equip", false);
        At(t, "equipbg", false);

        // Both panels are built active so children can be added, then hidden at the end of this
        // method.
        var complete = c.levelCompleteGO = At(t, "LevelComplete");
        var over = c.Over = At(t, "Over");
        foreach (var panel in new[] { complete.transform, over.transform })
        {
            Picture(panel, "StarsJdt/jdt");
            Label(panel, "StarsJdt/Text");
            for (int i = 1; i <= 3; i++) { Picture(panel, $"Stars/{i}/Image", false); Label(panel, $"play/{i}/Text"); Picture(panel, $"play/{i}/icon/icon"); }
            Btn(panel, "Replay", c, "Replay");
            Btn(panel, "Home", c, "HomeBtn");
            Btn(panel, "LevelSelection", c, "LevelSelection");
        }
        Picture(complete.transform, "play/me/icon/icon");
        Label(complete.transform, "reward/num");
        At(complete.transform, "Gold");
        Btn(complete.transform, "Double", c, "VideoGoldDouble");
        Btn(complete.transform, "Next", c, "NextLevel");
        Btn(complete.transform, "ReplayMovie", c, "ReplayMovie");
        Btn(complete.transform, "VideoMagnetNext", c, "VideoMagnetNext");
        At(complete.transform, "NextStcret/Image", false);
        Picture(complete.transform, "NextStcret/NextStcret");
        Btn(complete.transform, "NextStcret/NextStcret", c, "NextStcret");
        // Over's Next button starts hidden, unlike Complete's Next.
        Btn(over.transform, "Next", c, "NextLevel", false);
        Btn(over.transform, "VideoNext", c, "VideoNext");
        Btn(over.transform, "VideoMagnetNext2", c, "VideoMagnetNext2");
        Btn(over.transform, "GamePlay", c, "ButtonGamePlay");
        // Race-only parts: the progress bar markers and two ranking rows on the complete panel.
        if (isRace)
        {
            Picture(t, "Level/jd/playJd", false);
            At(t, "Level/jd/me");
            At(t, "Level/jd/you");
            foreach (var row in new[] { "rank/clone", "rank/cloneMe" })
            {
                Label(complete.transform, row + "/rankiText");
                Picture(complete.transform, row + "/rankimage");
                Picture(complete.transform, row + "/icon");
                Label(complete.transform, row + "/time");
                Label(complete.transform, row + "/reward");
                // Each row is deactivated after its children are made.
                At(complete.transform, row, false);
            }
            At(complete.transform, "rank/grid");
            At(complete.transform, "Ad", false);
            Btn(complete.transform, "Video", c, "VideoGoldDouble");
        }
        complete.SetActive(false);
        over.SetActive(false);
    }

    static void BuildToast()
    {
        var toast = Obj("Toast");
        toast.AddComponent<Toast>();
        // The text starts hidden; Toast.ShowMessage activates it.
        Label(toast.transform, "Text", false);
    }

    /// <summary>The skin shop: coin skins, video skins and backgrounds on three pages.</summary>
    static void BuildMenu()
    {
        var cam = Obj("MainCamera", tag: "MainCamera");
        cam.AddComponent<Camera>();
        var background = Obj("Background");
        background.AddComponent<Image>();
        background.AddComponent<BgMove2>();
        BuildToast();
        var canvas = Obj("Canvas");
        canvas.AddComponent<Canvas>();
        var shop = canvas.AddComponent<SelectPlaySkin>();
        var t = canvas.transform;
        Label(t, "tiaojian");
        At(t, "SnapScrollRect").AddComponent<SnapScrollRect>();
        // Pages 0 and 1 call SelectSkin, and page 2 calls SelectBGSkin. Each click passes
        // EventSystem.current.currentSelectedGameObject, which Program.Click sets to the clicked
        // cell before invoking.
        for (int page = 0; page < 3; page++)
        {
            At(t, $"SnapScrollRect/{page}/grid");
            var cell = At(t, $"SnapScrollRect/{page}/clone");
            cell.AddComponent<Image>();
            string method = page == 2 ? "SelectBGSkin" : "SelectSkin";
            cell.AddComponent<Button>().onClick.AddListener(() => shop.SendMessage(method, EventSystem.current.currentSelectedGameObject));
            Picture(cell.transform, "icon", false);
            // "unLock/level" and "unLock/ts" are made inactive here; the next two lines find those
            // same objects and add their Text.
            foreach (var child in new[] { "select", "unSelect", "unLock", "no", "unLock/level", "unLock/ts" }) At(cell.transform, child, false);
            Label(cell.transform, "unLock/level", false);
            Label(cell.transform, "unLock/ts", false);
            // Each page's clone cell is left inactive.
            cell.SetActive(false);
        }
        for (int i = 1; i <= 3; i++) Picture(t, "bg/bg" + i);
        Btn(t, "Return", shop, "Return");
        var home = Obj("Home"); // the menu beneath the shop
        home.AddComponent<Canvas>();
        // The Home root's CanvasScript opens level selection.
        Btn(home.transform, "LevelSelection", home.AddComponent<CanvasScript>(), "LevelSelection");
    }

    /// <summary>One button a scene, named after it (a cleared one opens), and Home.</summary>
    static void BuildLevelSelection()
    {
        var canvas = Obj("Canvas");
        var c = canvas.AddComponent<CanvasScript>();
        // Each button is named after a scene: "1" to "5", "s1", "s2", and the races "200" and
        // "201". These are the names Prefs stores passes under, such as "3" or "s1". All of them
        // call LevelButtonClicked.
        foreach (var level in new[] { "1", "2", "3", "4", "5", "s1", "s2", "200", "201" })
            Btn(canvas.transform, level, c, "LevelButtonClicked");
        Btn(canvas.transform, "Home", c, "HomeBtn");
    }
}
