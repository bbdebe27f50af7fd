// The host's part of the game: the scene and prefabs that the game's Unity scene would hold, built in code (art is
// blank placeholders), and the player's input as typed commands. Tests build the same scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.U2D;
using UnityEngine.UI;

/// <summary>
/// Build must run before Run, because every command looks its target up by name among active
/// objects. The names given here are the names that commands use.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Sets the length of the levels array and of menu.levelButtons, whose buttons start levels 0
    /// to 16.
    /// </summary>
    public const int LevelCount = 17;
    /// <summary>
    /// Run returns this for an unknown first word. Program prints it at start and whenever a
    /// command throws one of the exceptions it catches.
    /// </summary>
    public const string Usage = "commands: press NAME | tap X Y | slide NAME VALUE | wait SECONDS | screen";

    public static void Build(bool harness)
    {
        // These two sprites are shared by LevelOnline.bgs, menu.levelsBg and
        // LocationPreview.locationSprites. OnlinePreview.Setup indexes levelsBg with its location,
        // so a location must be 0 or 1.
        Sprite[] locations = { new Sprite { name = "Location1" }, new Sprite { name = "Location2" } };

        // The "Ammo" tag is what Enemy and PlayerOnline test for in OnCollisionEnter2D.
        // AmmoBehaviour.Fire reads the Rigidbody2D to set the velocity: direction.normalized * 20,
        // so a bullet moves 20 units a second and is destroyed after 3 seconds.
        GameObject ammo = Prefab("Ammo", "Ammo");
        ammo.AddComponent<Rigidbody2D>();
        ammo.AddComponent<CircleCollider2D>().radius = 0.1f;
        AmmoBehaviour bullet = ammo.AddComponent<AmmoBehaviour>();
        bullet.speed = 20;
        bullet.lifeTime = 3;

        GameObject enemy = Prefab("Enemy", "Enemy");
        enemy.AddComponent<CircleCollider2D>();
        // The head sits 0.6 above the body and hinges on the body's Rigidbody2D. With unit scale
        // and no rotation, Enemy.SetHingJoints turns the body's position into a head-local anchor
        // of (0, -0.6).
        Obj("Head", enemy.transform, 0, 0.6f).AddComponent<HingeJoint2D>().connectedBody = enemy.AddComponent<Rigidbody2D>();
        enemy.AddComponent<Enemy>().blood = Obj("Blood", enemy.transform);
        // Enemy.Die turns the blood on only when the "Blood" pref is 1.
        enemy.GetComponent<Enemy>().blood.SetActive(false);

        var skins = new GameObject[3];
        var gunmen = new GameObject[3];
        var duelists = new GameObject[3];
        // Index i ties skin i, gunman i and duelist i together, so all three arrays must keep the
        // same length.
        for (int i = 0; i < skins.Length; i++)
        {
            skins[i] = Prefab("Skin" + i);
            gunmen[i] = Prefab("Gunman" + i);
            Player player = gunmen[i].AddComponent<Player>();
            (player.arm, player.muzzle) = Arm(gunmen[i]);
            player.ammoPrefab = ammo;

            duelists[i] = Prefab("Duelist" + i);
            // The collider lets bullets reach PlayerOnline.OnCollisionEnter2D. The gunmen get
            // none.
            duelists[i].AddComponent<CircleCollider2D>();
            PlayerOnline duelist = duelists[i].AddComponent<PlayerOnline>();
            (duelist.arm, duelist.muzzle) = Arm(duelists[i]);
            duelist.ammoPrefab = ammo;
            duelist.nickText = Add<Text>("Nick", duelists[i].transform);
            // PlayerOnline.Aim clamps to these limits. In one-vs-one the slider value is lerped
            // across them: a value of 0.5 gives Lerp(-30, 60, 0.5) = 15 degrees.
            duelist.eulersMin = -30;
            duelist.eulersMax = 60;
        }

        var levels = new GameObject[LevelCount];
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i] = Level("Level" + i, enemy, i);
        }

        GameObject duel = Prefab("Duel", "Level");
        LevelOnline online = duel.AddComponent<LevelOnline>();
        online.shapes = new[] { new SpriteShape(), new SpriteShape() };
        online.bgs = locations;
        // The two markers stand 5 to either side of the centre, and Char2 is mirrored by its -1 x
        // scale. PlayerOnline.Update returns early for a marker unless it has become Instance or
        // Instance.secondPlayer.
        online.Char1 = Obj("Char1", duel.transform, -5, 0);
        online.Char2 = Obj("Char2", duel.transform, 5, 0);
        online.Char2.transform.localScale = new Vector3(-1, 1, 1);
        foreach (GameObject marker in new[] { online.Char1, online.Char2 })
        {
            marker.AddComponent<PlayerOnline>().eulersMin = -10;
            marker.GetComponent<PlayerOnline>().eulersMax = 40;
        }
        online.grounds = new List<SpriteShapeController> { Add<SpriteShapeController>("Ground", duel.transform) };
        online.backgrounds = new List<SpriteRenderer> { Add<SpriteRenderer>("Background", duel.transform) };
        online.ammo = 3;

        // Each name is also passed as the resource name to Host.Prefab. OnlinePreview destroys its
        // card lifeTime seconds after Setup. Because characters is skins, Setup's charId and
        // enemyId must be 0 to 2.
        foreach ((string name, float lifeTime) in new[] { ("OnlinePreview", 5f), ("OnveVsOnePreview", 3f) })
        {
            GameObject card = Prefab(name, resource: name);
            OnlinePreview preview = card.AddComponent<OnlinePreview>();
            preview.characters = skins;
            preview.charParent = Obj("Char", card.transform).transform;
            preview.enemyParent = Obj("Enemy", card.transform).transform;
            preview.playerNick = Add<Text>("PlayerNick", card.transform);
            preview.enemyNick = Add<Text>("EnemyNick", card.transform);
            preview.background = card.AddComponent<Image>();
            preview.lifeTime = lifeTime;
        }

        foreach (string name in new[] { "OpenedChar", "VideoMoneys" })
        {
            GameObject popup = Prefab(name, resource: name);
            // Close.CloseWindow destroys the whole popup. Close.SpawnChar indexes
            // MenuController.Instance.shop_skinsPrefabs, which is also skins.
            Close close = popup.AddComponent<Close>();
            close.charParent = Obj("Char", popup.transform).transform;
            Add<Text>("Title", popup.transform).text = name == "OpenedChar" ? "NEW CHARACTER" : "+30";
            Btn("Close", popup.transform, close.CloseWindow);
        }

        GameObject chapter = Prefab("Chapter");
        chapter.AddComponent<Image>();
        LocationPreview card2 = chapter.AddComponent<LocationPreview>();
        card2.locationSprites = locations;
        // The sprites, names and enemies each hold two entries, in the same order as the two
        // locations.
        card2.locationNames = new[] { "Town", "Canyon" };
        card2.enemys = new[] { Prefab("Bandit"), Prefab("Sheriff") };
        card2.characters = skins;
        card2.chapterName = Add<Text>("Chapter", chapter.transform);
        card2.locationName = Add<Text>("Location", chapter.transform);
        card2.charParent = Obj("Char", chapter.transform).transform;
        card2.enemParent = Obj("Enemy", chapter.transform).transform;

        GameObject menuAmmo = Prefab("MenuAmmo");
        menuAmmo.AddComponent<RectTransform>();
        AmmoMenu menuBullet = menuAmmo.AddComponent<AmmoMenu>();
        menuBullet.speed = 10;
        menuBullet.delayToDestroy = 1;

        // The scene.
        GameObject game = new GameObject("GameController");
        // This AudioSource is also the only entry of settings.sounds, so the SFX setting mutes it.
        AudioSource clock = game.AddComponent<AudioSource>();
        GameController gc = game.AddComponent<GameController>();
        gc.levelsPrefabs = levels;
        // Passing -1 as the index matches neither level 1's nor level 2's extras.
        gc.instructionLevel = Level("Instruction", enemy, -1);
        gc.charPrefabs = gunmen;
        gc.onlineCharPrefabs = duelists;
        gc.onlineLevelsPrefabs = new[] { duel };

        ADSManager ads = new GameObject("ADSManager").AddComponent<ADSManager>();
        IapManager iap = new GameObject("IapManager").AddComponent<IapManager>();

        MenuController menu = new GameObject("Canvas").AddComponent<MenuController>();
        Transform canvas = menu.transform;
        // Every Home button in the InGame, Win, Lose and OnlineEnd windows runs this: it stops the
        // game with 0, then opens the menu window.
        UnityAction home = () =>
        {
            gc.StopGame(0);
            menu.OpenWindow(menu.w_Menu);
        };

        menu.w_Menu = Obj("Menu", canvas);
        Transform m = menu.w_Menu.transform;
        menu.moneysText = Add<Text>("Moneys", m);
        menu.levelsBgImage = menu.w_Menu.AddComponent<Image>();
        menu.levelsBg = locations;
        menu.chapterPreview = chapter;
        menu.levelButtons = new Button[LevelCount];
        for (int i = 0; i < LevelCount; i++)
        {
            // Each closure captures its own copy of the index. If the closures captured i, all 17
            // buttons would start level 17, the value i has after the loop.
            int level = i;
            menu.levelButtons[i] = Btn("Level" + i, m, () => gc.StartGame(level, false));
            Add<Text>("Level" + i, menu.levelButtons[i].transform);
        }
        Btn("Instruction", m, () => gc.StartGame(-1, false));
        Btn("Duel", m, gc.StartOnlineGame);
        Btn("OneVsOne", m, () => gc.StartOneVsOneGame(-1));
        Video(ads, m, ADSManager.VideoRewardType.RandomSkin);
        Video(ads, m, ADSManager.VideoRewardType.Skin);
        Video(ads, m, ADSManager.VideoRewardType.Moneys);
        menu.shop_skinsPrefabs = skins;
        // Prices line up with skins by index, so Skin2 costs 500.
        menu.prices = new[] { 0, 0, 500 };
        menu.shop_skinsTexts = skins.Select(s => Add<Text>(s.name, m)).ToArray();
        var packs = new (string, UnityAction<Product>)[] { ("Pack1", iap.Pack1), ("Pack2", iap.Pack2), ("Pack3", iap.Pack3), ("Pack4", iap.Pack4), ("NoAds", iap.PackNoAds) };
        foreach ((string id, UnityAction<Product> grant) in packs)
        {
            // These buttons get no onClick listener. Purchases instead run through the IAPButton's
            // onPurchaseComplete and onPurchaseFailed events. Product ids are the lower-cased
            // names, so "NoAds" becomes "noads".
            IAPButton purchase = Btn(id, m, null).gameObject.AddComponent<IAPButton>();
            purchase.productId = id.ToLowerInvariant();
            purchase.onPurchaseComplete.AddListener(grant);
            purchase.onPurchaseFailed.AddListener(iap.OnPurchaseFailed);
        }
        // This is found by name, so it must be the only active, interactable Button called NoAds.
        ads.NoAdsButtons = new List<GameObject> { Find<Button>("NoAds").gameObject };
        iap.RestoreButton = Btn("Restore", m, iap.RestorePurchases);

        SettingsController settings = new GameObject("Settings").AddComponent<SettingsController>();
        settings.music = settings.gameObject.AddComponent<AudioSource>();
        settings.sounds = new[] { clock };
        // The marks are built in the same key order as SettingsController.keys, because
        // CheckSettings pairs marks[i] with keys[i].
        settings.marks = new[] { "Vibration", "SFX", "Music", "Blood" }.Select(k => Add<Text>(k, m)).Select(t => { t.text = "ON"; return t.gameObject; }).ToArray();

        // With rect set, Obj adds the RectTransform before parenting, and the RectTransform casts
        // below rely on that. The hand sits 20 above the gunman, the ammo position 30 along the
        // hand, and the target at (600, 300) under Targets.
        PlayerMenu menuGunman = Obj("MenuGunman", m, 100, 100, true).AddComponent<PlayerMenu>();
        menuGunman.charHand = (RectTransform)Obj("Hand", menuGunman.transform, 0, 20, true).transform;
        menuGunman.ammoPos = (RectTransform)Obj("AmmoPos", menuGunman.charHand, 30, 0, true).transform;
        menuGunman.targetPos = (RectTransform)Obj("Target", Obj("Targets", m, 0, 0, true).transform, 600, 300, true).transform;
        menuGunman.onlineAmmo = menuAmmo;

        menu.w_InGame = Obj("InGame", canvas);
        Transform g = menu.w_InGame.transform;
        menu.ingame_ammoText = Add<Text>("Ammo", g);
        menu.ingame_goldAmmoText = Add<Text>("GoldAmmo", g);
        menu.ingame_timerText = Add<Text>("Timer", g);
        // PlayerOnline.Setup gives Joy1 to the player and Joy2 to the other duelist. So "slide
        // Joy1 0.5" aims the first player's arm in one-vs-one.
        menu.joy_pl1 = Add<Slider>("Joy1", g);
        menu.joy_pl2 = Add<Slider>("Joy2", g);
        Btn("Restart", g, gc.RestartGame);
        Btn("Home", g, home);

        menu.w_Win = Obj("Win", canvas);
        Transform w = menu.w_Win.transform;
        menu.win_starsText = Add<Text>("Stars", w);
        menu.win_moneysAdd = Add<Text>("MoneysAdd", w);
        // Order here is Stars, x2, LevelMoneys.
        menu.winVideoButtons = new[] { Video(ads, w, ADSManager.VideoRewardType.Stars), Video(ads, w, ADSManager.VideoRewardType.x2), Video(ads, w, ADSManager.VideoRewardType.LevelMoneys) };
        Btn("Next", w, gc.NextLevel);
        Btn("Restart", w, gc.RestartGame);
        Btn("Home", w, home);

        menu.w_Lose = Obj("Lose", canvas);
        Add<Text>("Title", menu.w_Lose.transform).text = "YOU LOSE";
        Video(ads, menu.w_Lose.transform, ADSManager.VideoRewardType.SkipLevel);
        Btn("Restart", menu.w_Lose.transform, gc.RestartGame);
        Btn("Home", menu.w_Lose.transform, home);

        menu.w_OnlineEnd = Obj("OnlineEnd", canvas);
        menu.online_resultText = Add<Text>("Result", menu.w_OnlineEnd.transform);
        Btn("Home", menu.w_OnlineEnd.transform, home);

        // Only the menu window starts active. Find and the screen command see only active objects,
        // so these windows' buttons cannot be pressed until they are opened.
        foreach (GameObject window in new[] { menu.w_InGame, menu.w_Win, menu.w_Lose, menu.w_OnlineEnd })
        {
            window.SetActive(false);
        }

        // When GameTest.Instance is set, Player fires without spending ammo, and Enemy.Die lowers
        // enemysAlive instead of calling GameController.EnemyDead.
        if (harness)
        {
            GameTest test = new GameObject("GameTest").AddComponent<GameTest>();
            test.Levels = levels;
            Transform h = Obj("Harness", canvas).transform;
            Btn("Next", h, test.NextLevel);
            Btn("Prev", h, test.PrevLevel);
            Btn("Restart", h, test.RestartLevel);
        }

        Host.Load();
        Host.Frame();
    }

    /// <summary>Plays one command; what it prints, if anything, comes back.</summary>
    public static string Run(string line)
    {
        // Empty entries are dropped, so a blank line gives an empty array and w[0] throws
        // IndexOutOfRangeException. Missing arguments throw the same way, a bad number gives
        // FormatException, and a slider that is not found gives NullReferenceException. Program
        // catches all three and prints Usage.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w[0])
        {
            case "press":
                // Only an active, interactable button is found. The click's listeners run first,
                // then one frame.
                Button button = Find<Button>(w[1]);
                if (button == null)
                {
                    return "no button " + w[1] + " to press";
                }
                button.onClick.Invoke();
                Host.Frame();
                return "";
            case "tap":
                // The point is built with z = 0.
                Host.Tap(new Vector3(F(w[1]), F(w[2])));
                return "";
            case "slide":
                Find<Slider>(w[1]).value = F(w[2]);
                Host.Frame();
                return "";
            case "wait":
                Host.Advance(F(w[1]));
                return "";
            case "screen":
                // Each active Text is grouped under the name of its ancestor that sits directly on
                // the canvas, or of its root when it is not under the canvas. The result is one
                // line per group, such as "InGame: Ammo=..., Timer=...".
                Transform canvas = MenuController.Instance.transform;
                return string.Join("\n", UnityEngine.Object.FindObjectsOfType<Text>().GroupBy(t => Window(t.transform, canvas))
                    .Select(group => group.Key + ": " + string.Join(", ", group.Select(t => t.name + "=" + t.text))));
        }
        return Usage;
    }

    /// <summary>An active object's component by name; a button only while interactable.</summary>
    public static T Find<T>(string name) where T : Component => UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name && !(c is Button b && !b.interactable));

    /// <summary>
    /// Text Level3 climbs through button Level3 to Menu, whose parent is the canvas, so it is
    /// grouped under "Menu".
    /// </summary>
    static string Window(Transform t, Transform canvas) => t.parent == canvas || t.parent == null ? t.name : Window(t.parent, canvas);

    /// <summary>
    /// Parsing is culture-invariant, so "0.5" works on every locale and "0,5" throws
    /// FormatException.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, bool rect = false)
    {
        var go = new GameObject(name);
        if (rect)
        {
            go.AddComponent<RectTransform>();
        }
        // The position is set after parenting, so x and y are relative to the parent.
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    static T Add<T>(string name, Transform parent, float x = 0, float y = 0) where T : Component, new() => Obj(name, parent, x, y).AddComponent<T>();

    static GameObject Prefab(string name, string tag = "Untagged", string resource = null)
    {
        // Every prefab goes to Host.Prefab; its resource name is null unless given.
        var go = new GameObject(name) { tag = tag };
        Host.Prefab(go, resource);
        return go;
    }

    static Button Btn(string name, Transform parent, UnityAction action)
    {
        Button button = Add<Button>(name, parent);
        if (action != null)
        {
            button.onClick.AddListener(action);
        }
        return button;
    }

    /// <summary>
    /// The button is named "Video" plus the reward's enum name, for example "VideoMoneys". Its
    /// listener passes the reward as an int.
    /// </summary>
    static GameObject Video(ADSManager ads, Transform parent, ADSManager.VideoRewardType type) => Btn("Video" + type, parent, () => ads.ARewardVideo((int)type)).gameObject;

    static (Transform, Transform) Arm(GameObject owner)
    {
        Transform arm = Obj("Arm", owner.transform, 0, 0.3f).transform;
        // The muzzle sits 1 unit along the arm's x axis. A shot's direction, muzzle.position -
        // arm.position, therefore turns with the arm.
        return (arm, Obj("Muzzle", arm, 1, 0).transform);
    }

    /// <summary>
    /// A level: the gunman's marker, an enemy's marker 5 to the right, 2 ammo and 1 gold ammo. Level 1 also has an empty
    /// enemy slot and a left-facing marker whose scale the enemy takes; level 2 has TNT with its button (above the gunman),
    /// a deactivate button (left) and an activate button (below), and an Ice block on a moving Ice platform.
    /// </summary>
    static GameObject Level(string name, GameObject enemy, int i)
    {
        GameObject level = Prefab(name, "Level");
        Transform t = level.transform;
        LevelInfo info = level.AddComponent<LevelInfo>();
        info.enemyPrefab = enemy;
        info.charPos = Obj("CharPos", t).transform;
        info.enemyPos = new List<Transform> { Obj("EnemyPos", t, 5, 0).transform };
        info.grounds = new List<SpriteShapeController> { Add<SpriteShapeController>("Ground", t, 0, -1) };
        info.backgrounds = new List<SpriteRenderer> { Add<SpriteRenderer>("Background", t) };
        info.ammo = 2;
        info.ammoGold = 1;
        if (i == 1)
        {
            info.enemyPos[0].localScale = new Vector3(-1, 1, 1);
            info.enemyPos.Add(null);
            info.customEnScale = true;
        }
        if (i == 2)
        {
            info.enemyPos.Add(Obj("EnemyPos", t, 6, 2.5f).transform);
            // TNT.Explode kills enemies within radius 2. Enemies standing at (5, 0) and (6, 2.5)
            // would be 1.5 and about 1.41 away, so both are in reach.
            TNT tnt = Add<TNT>("TNT", t, 5, 1.5f);
            tnt.radius = 2;
            GameObject bridge = Obj("Bridge", t, 3, -3);
            // The bridge starts inactive; it is the ActivateButton's target.
            bridge.SetActive(false);
            Switch(t, "TntButton", 0, 5, IngameButton.ButtonType.tnt, tnt.gameObject);
            Switch(t, "DeactivateButton", -5, 0.3f, IngameButton.ButtonType.deactivate, Obj("Wall", t, -3, 3));
            Switch(t, "ActivateButton", 0, -5, IngameButton.ButtonType.activate, bridge);

            GameObject platform = Obj("Platform", t, -3, -3.8f);
            platform.tag = "Ice";
            platform.AddComponent<CircleCollider2D>();
            Moover moover = platform.AddComponent<Moover>();
            // Moover moves the platform from local (-3, -3.8) to (0, -3.8) and back at 1 unit a
            // second, so 3 seconds each way. It turns at each end once MoveTowards reaches the
            // target exactly.
            moover.offset = new Vector3(3, 0);
            moover.speed = 1;
            // The ice block starts 0.8 above the platform. Both carry the "Ice" tag.
            GameObject ice = Obj("Ice", t, -3, -3);
            ice.tag = "Ice";
            ice.AddComponent<CircleCollider2D>();
            ice.AddComponent<Ice>();
        }
        return level;
    }

    static void Switch(Transform level, string name, float x, float y, IngameButton.ButtonType type, GameObject target)
    {
        GameObject go = Obj(name, level, x, y);
        IngameButton button = go.AddComponent<IngameButton>();
        button.type = type;
        button.interactionObject = target;
        button.usedSprite = Obj("Used", go.transform);
        // The used sprite starts hidden and the unused one shown.
        button.usedSprite.SetActive(false);
        button.unUsedSprite = Obj("UnUsed", go.transform);
        go.AddComponent<CircleCollider2D>();
        // The collider component points back to its button through ingb.
        go.AddComponent<IngameButtonCollider>().ingb = button;
    }
}
