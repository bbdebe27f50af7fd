// The jobs of the game, played through the scene of example/ as a player would (the engine is one static world,
// so the tests run one at a time).
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example scene end to end and checks what a player would see: first-launch saves, level
/// wins and losses with their stars and money, props inside levels, the harness, the menu gunman,
/// duels, rewarded videos, interstitials, purchases and restore. Most tests begin with Start, which
/// resets the host and rebuilds the scene, then drive it with Do, handing command strings such as
/// press, tap, slide and wait to Scene.Run. Random is seeded with 7, so the random picks the tests
/// count on come out the same every run. Money, stars and unlock states are read back from
/// PlayerPrefs.
/// </summary>
public class GameTests
{
    static MenuController Menu => MenuController.Instance;

    /// <summary>
    /// Platform and seed are set before Scene.Build, so whatever the build reads of them is already
    /// in place.
    /// </summary>
    static void Start(bool harness = false, string prefs = null, RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
    {
        Host.Init(prefs);
        Application.platform = platform;
        Random.InitState(7);
        Scene.Build(harness);
    }

    static void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Scene.Run(command);
        }
    }

    static string Level => GameObject.FindGameObjectWithTag("Level")?.name;

    /// <summary>
    /// A key never saved reads 0, since the stub's GetInt falls back to 0.
    /// </summary>
    static int Prefs(string key) => PlayerPrefs.GetInt(key);

    [Fact]
    public void FirstLaunchSeedsTheSavesOnce()
    {
        // GetTempFileName creates the file, so it is deleted to leave a path with no saves and
        // make this a first launch.
        string file = Path.GetTempFileName();
        File.Delete(file);
        Start(prefs: file);
        // Level0 starts at -1 and Level1 and Level16 at -2; as Level1's button is off here and on
        // once Level0 is won, -2 marks a locked level and -1 an open one.
        Assert.Equal((-1, -2, -2, 1, 0, 1), (Prefs("Level0"), Prefs("Level1"), Prefs("Level16"), Prefs("Character0"), Prefs("Character1"), Prefs("ADS")));
        Assert.Equal("0", Menu.moneysText.text);
        Assert.NotNull(Scene.Find<UnityEngine.UI.Button>("NoAds"));
        Assert.False(Menu.levelButtons[1].interactable);

        PlayerPrefs.SetInt("Moneys", 77);
        // Starting again on the same file keeps the 77, so the seeding does not run a second time.
        Start(prefs: file);
        Assert.Equal("77", Menu.moneysText.text);
        File.Delete(file);
    }

    [Fact]
    public void SavedMusicOffIsMutedAtStart()
    {
        Host.Init(null);
        // FirstEnter is saved before the build, so the saved Music 0 and SFX 1 are what the
        // settings read.
        PlayerPrefs.SetInt("FirstEnter", 1);
        PlayerPrefs.SetInt("Music", 0);
        PlayerPrefs.SetInt("SFX", 1);
        Scene.Build(false);
        SettingsController settings = SettingsController.Instance;
        Assert.True(settings.music.mute);
        Assert.False(settings.sounds[0].mute);
        Assert.Null(Scene.Find<UnityEngine.UI.Text>("Music"));
    }

    [Fact]
    public void ShootingTheEnemyWinsTheLevelOneSecondLater()
    {
        Start();
        Do("press Level0");
        Assert.Equal("CHAPTER 1", Object.FindObjectOfType<LocationPreview>().chapterName.text);
        // The hit shows blood by 0.9 s, while the win window appears only between 0.9 and 1.2 s
        // after the tap.
        Do("tap 5 0", "wait 0.9");
        Assert.True(Object.FindObjectOfType<Enemy>().blood.activeSelf);
        Assert.False(Menu.w_Win.activeSelf);
        Do("wait 0.3");
        Assert.True(Menu.w_Win.activeSelf);
        // A first-shot hit gives three stars and 30 money, taking the balance from 0 to 30.
        Assert.Equal(("***", "+30", "30"), (Menu.win_starsText.text, Menu.win_moneysAdd.text, Menu.moneysText.text));
        Assert.Equal((3, -1), (Prefs("Level0"), Prefs("Level1")));
        Assert.True(Menu.levelButtons[1].interactable);
        Do("wait 4");
        Assert.Null(Object.FindObjectOfType<LocationPreview>());

        Do("press Restart");
        Assert.Null(Object.FindObjectOfType<LocationPreview>());
        // The short wait lets the end-of-frame destruction run before checking that no level or
        // ammo remains.
        Do("press Home", "wait 0.1");
        Assert.Null(Level);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Ammo"));
    }

    [Fact]
    public void MissingWithEveryShotLosesTwoSecondsAfterTheLast()
    {
        Start();
        Do("press Level0", "tap 0 10");
        // One miss leaves 2 shots and no gold shot; two more misses empty it, and the loss comes
        // between 1.9 and 2.1 s after the last.
        Assert.Equal(("2", "0"), (Menu.ingame_ammoText.text, Menu.ingame_goldAmmoText.text));
        Do("tap 0 10", "tap 0 10", "wait 1.9");
        Assert.Equal("0", Menu.ingame_ammoText.text);
        Assert.False(Menu.w_Lose.activeSelf);
        Do("wait 0.2");
        Assert.True(Menu.w_Lose.activeSelf);

        Do("press Restart");
        // After the loss the restarted level offers 2 shots plus 1 gold shot, and hitting on the
        // third shot earns a single star.
        Assert.Equal(("Level0", "2", "1"), (Level, Menu.ingame_ammoText.text, Menu.ingame_goldAmmoText.text));
        Do("tap 0 10", "tap 0 10", "tap 5 0", "wait 3");
        Assert.True(Menu.w_Win.activeSelf);
        Assert.Equal("*", Menu.win_starsText.text);
        Do("press Next");
        Assert.Equal("Level1", Level);
    }

    [Fact]
    public void LevelButtonsTntAndIceWork()
    {
        Start();
        // Opens the third level directly instead of through the menu.
        GameController.Instance.StartGame(2, false);
        Do("wait 0.1");
        IngameButton[] buttons = Object.FindObjectsOfType<IngameButton>();
        Ice ice = Object.FindObjectOfType<Ice>();
        float x = ice.transform.position.x;
        // The two taps hit the level's buttons: one hides its object, the other shows its own, and
        // the ice slides more than 0.4 right and ends up parented to the Platform.
        Do("tap -5 0.3", "tap 0 -5", "wait 0.5");
        Assert.False(buttons.First(b => b.type == IngameButton.ButtonType.deactivate).interactionObject.activeSelf);
        Assert.True(buttons.First(b => b.type == IngameButton.ButtonType.activate).interactionObject.activeSelf);
        Assert.True(ice.transform.position.x > x + 0.4f);
        Assert.Equal("Platform", ice.transform.parent.name);

        // The tap on the TNT removes it within 0.5 s, and the win follows by 1.3 s.
        Do("tap 0 5", "wait 0.5");
        Assert.Null(Object.FindObjectOfType<TNT>());
        Do("wait 0.8");
        Assert.True(Menu.w_Win.activeSelf);
    }

    [Fact]
    public void EmptyEnemySlotAndLeftFacingMarker()
    {
        Start();
        GameController.Instance.StartGame(1, false);
        // A negative x scale marks the enemy that faces left.
        Assert.True(Object.FindObjectOfType<Enemy>().transform.localScale.x < 0);
        Do("tap 5 0", "wait 1.3");
        Assert.True(Menu.w_Win.activeSelf);
    }

    [Fact]
    public void HarnessMovesOnThreeSecondsAfterTheLastKillAndWraps()
    {
        Start(harness: true);
        Assert.Equal("Level0", Level);
        // The kill is counted within 0.3 s; the level is still Level0 3.1 s after the tap and
        // Level1 by 3.4 s.
        Do("tap 5 0", "wait 0.3");
        Assert.Equal(0, GameTest.Instance.enemysAlive);
        Do("wait 2.8");
        Assert.Equal("Level0", Level);
        Do("wait 0.3");
        Assert.Equal("Level1", Level);
        Do("press Prev");
        Assert.Equal("Level0", Level);
        // Prev from the first level wraps to Level16.
        Do("press Prev");
        Assert.Equal("Level16", Level);
    }

    [Fact]
    public void MenuGunmanFiresAMenuBullet()
    {
        Start();
        // The Transform count taken before the shot must match the count after the bullet is gone,
        // so nothing it made is left behind.
        int objects = Object.FindObjectsOfType<Transform>().Length;
        Do("tap 400 300");
        AmmoMenu bullet = Object.FindObjectOfType<AmmoMenu>();
        Vector3 start = bullet.transform.localPosition;
        Do("wait 0.2");
        // Screen points are world points here, so the bullet aims at (600, 300) and must close
        // more than 50 units of distance in 0.2 s.
        Assert.True(Vector3.Distance(bullet.transform.localPosition, new Vector3(600, 300)) < Vector3.Distance(start, new Vector3(600, 300)) - 50);
        Do("wait 0.9");
        Assert.Null(Object.FindObjectOfType<AmmoMenu>());
        Assert.Equal(objects, Object.FindObjectsOfType<Transform>().Length);
    }

    static (PlayerOnline player, PlayerOnline computer) Duel(float computerAngle)
    {
        // The preview is still up 4.9 s after Duel, showing both nicknames, the computer's drawn
        // from Resources/nick.txt, and is gone by 5.1 s.
        Do("press Duel", "wait 4.9");
        OnlinePreview card = Object.FindObjectOfType<OnlinePreview>();
        Assert.Equal(("Player", GameController.Instance.EnNickname), (card.playerNick.text, card.enemyNick.text));
        Assert.Contains(GameController.Instance.EnNickname, File.ReadAllText("Resources/nick.txt").Split('\n'));
        Assert.Null(Object.FindObjectOfType<LevelOnline>());
        Do("wait 0.2");
        Assert.Null(Object.FindObjectOfType<OnlinePreview>());
        PlayerOnline player = PlayerOnline.Instance;
        // Setting both bounds to one angle pins the computer's aim so each duel ends the same way.
        player.secondPlayer.eulersMin = player.secondPlayer.eulersMax = computerAngle;
        return (player, player.secondPlayer);
    }

    [Fact]
    public void DuelAgainstTheComputerEndsInWinLossOrDraw()
    {
        Start();
        var (player, computer) = Duel(80);
        Do("wait 1");
        // One second into the round the timer reads 8.
        Assert.Equal("8", Menu.ingame_timerText.text);
        Vector3 at = computer.transform.position;
        // Tapping the computer's own position fires at it; by 8.7 s later no bullet of the
        // player's remains, and the round ends as a win with 2 shots left.
        Do($"tap {at.x} {at.y}", "wait 8.7");
        Assert.DoesNotContain(GameObject.FindGameObjectsWithTag("Ammo"), a => a.GetComponent<AmmoBehaviour>().owner == player.gameObject);
        Do("wait 3");
        Assert.Equal(("YOU WIN", "2"), (Menu.online_resultText.text, Menu.ingame_ammoText.text));

        Do("press Home");
        Duel(0);
        // With the computer at 0 and the player shooting straight up, the round is lost; at 80 the
        // same shot gives a draw after 33 s with no shots left.
        Do("tap 0 20", "wait 10");
        Assert.Equal("YOU LOSE", Menu.online_resultText.text);

        Do("press Home");
        Duel(80);
        Do("tap 0 20", "wait 33");
        Assert.Equal(("DRAW", "0"), (Menu.online_resultText.text, Menu.ingame_ammoText.text));
    }

    [Fact]
    public void OneVsOneFiresOnlyArmedPlayers()
    {
        Start();
        // Only the second player's control is slid, so the only bullet in flight is that player's.
        Do("press OneVsOne", "wait 3.1", "slide Joy2 0.9", "wait 10");
        PlayerOnline first = PlayerOnline.Instance;
        Assert.Equal(first.secondPlayer.gameObject, Object.FindObjectOfType<AmmoBehaviour>().owner);
        Assert.Equal("2", Menu.ingame_ammoText.text);

        // Sliding the first player's control then makes that player the only one firing, and
        // player 1 wins.
        Do("wait 3", "slide Joy1 0.3333", "wait 7");
        Assert.Equal(new[] { first.gameObject }, Object.FindObjectsOfType<AmmoBehaviour>().Select(a => a.owner));
        Do("wait 3");
        Assert.Equal("PLAYER 1 WINS", Menu.online_resultText.text);
    }

    [Fact]
    public void DuelsTakePlaceInEveryOpenLocation()
    {
        Start();
        // With Level16 opened, twenty duel presses under seed 7 must land in both locations 0 and
        // 1 and in no other.
        PlayerPrefs.SetInt("Level16", -1);
        var locations = Enumerable.Range(0, 20).Select(i =>
        {
            Do("press Duel");
            return GameController.Instance.OnlineLocation;
        }).ToHashSet();
        Assert.Equal(new[] { 0, 1 }, locations.OrderBy(l => l));
    }

    [Fact]
    public void RewardedVideosGiveTheirRewards()
    {
        Start();
        Do("press Level0", "tap 5 0", "wait 1.3", "press Videox2", "wait 0.2");
        // The x2 video doubles the 30 reward to 60, and the stars video is no longer offered after
        // a three-star win.
        Assert.Equal(("60", "+60"), (Menu.moneysText.text, Menu.win_moneysAdd.text));
        Assert.Null(Scene.Find<UnityEngine.UI.Button>("VideoStars"));

        Do("press Restart", "tap 0 10", "tap 0 10", "tap 5 0", "wait 1.3");
        Assert.Equal("*", Menu.win_starsText.text);
        Do("press VideoStars", "wait 0.2");
        // The stars video turns a one-star win (30, balance 90) into three stars; the level-money
        // video then adds 30 more, to 120.
        Assert.Equal(("***", "90"), (Menu.win_starsText.text, Menu.moneysText.text));
        Do("press VideoLevelMoneys", "wait 0.2");
        Assert.Equal(("120", "+30"), (Menu.moneysText.text, Menu.win_moneysAdd.text));

        Do("press Next", "tap 0 10", "tap 0 10", "tap 0 10", "wait 2.1", "press VideoSkipLevel", "wait 0.2");
        // Skipping the lost Level1 records three stars, adds 30 (150) and opens Level2.
        Assert.Equal(("***", "150", 3, -1), (Menu.win_starsText.text, Menu.moneysText.text, Prefs("Level1"), Prefs("Level2")));

        Do("press Home", "press VideoRandomSkin", "wait 0.2");
        // Under seed 7 the random skin video unlocks skin 1 and wears it; a second press adds 30
        // money instead and leaves a Close window open.
        Assert.Equal((1, 1), (Prefs("Character1"), Prefs("Character")));
        Do("press Close");
        Assert.Null(Object.FindObjectOfType<Close>());
        Do("press VideoRandomSkin", "wait 0.2");
        Assert.Equal(("180", 1), (Menu.moneysText.text, Object.FindObjectsOfType<Close>().Length));

        Menu.selectedSkin = 2;
        Do("press VideoSkin", "wait 0.2");
        // The skin video unlocks and wears the selected skin 2, and its shop label reads WORN; the
        // money video adds 30, to 210.
        Assert.Equal((1, 2, "WORN"), (Prefs("Character2"), Prefs("Character"), Menu.shop_skinsTexts[2].text));
        Do("press VideoMoneys", "wait 0.2");
        Assert.Equal(("210", 2), (Menu.moneysText.text, Object.FindObjectsOfType<Close>().Length));
    }

    static int Interstitials => Host.Log.Count(l => l == "Appodeal: interstitial shown");

    [Fact]
    public void InterstitialsFollowTheSixthWinAndLossWhileAdsAreOn()
    {
        Start();
        Do("press Level0");
        // No interstitial shows before each of the first six wins; one shows after the sixth, and
        // a second after six more games lost.
        for (int win = 1; win <= 6; win++)
        {
            Assert.Equal(0, Interstitials);
            Do("tap 5 0", "wait 1.3", "press Restart");
        }
        Assert.Equal(1, Interstitials);
        for (int loss = 1; loss <= 6; loss++)
        {
            Assert.Equal(1, Interstitials);
            Do("tap 0 10", "tap 0 10", "tap 0 10", "wait 2.1", "press Restart");
        }
        Assert.Equal(2, Interstitials);

        // With ADS set to 0, seven more wins show no further interstitial.
        PlayerPrefs.SetInt("ADS", 0);
        for (int win = 1; win <= 7; win++)
        {
            Do("tap 5 0", "wait 1.3", "press Restart");
        }
        Assert.Equal(2, Interstitials);
    }

    [Fact]
    public void PurchasesGrantOnlyWhenPaid()
    {
        Start();
        Assert.Equal("Appodeal: banner shown", Host.Log.Last(l => l.StartsWith("Appodeal: banner")));
        Do("press Pack1", "press NoAds");
        // Unpaid presses grant nothing: money stays 0 and ADS stays 1.
        Assert.Equal(("0", 1), (Menu.moneysText.text, Prefs("ADS")));

        foreach (string pack in new[] { "pack1", "pack2", "pack3", "pack4", "noads" })
        {
            // Marks these product ids as paid for the host.
            Host.Paid.Add(pack);
        }
        Do("press Pack1", "press Pack2", "press Pack3", "press Pack4", "press Pack4");
        // Pack4 is bought twice, and the four packs together bring the balance to 180000.
        Assert.Equal("180000", Menu.moneysText.text);
        Do("press NoAds");
        Assert.Equal(0, Prefs("ADS"));
        Assert.Null(Scene.Find<UnityEngine.UI.Button>("NoAds"));
        // Paid NoAds sets ADS to 0, removes its button and hides the banner.
        Assert.Equal("Appodeal: banner hidden", Host.Log.Last(l => l.StartsWith("Appodeal: banner")));
    }

    [Fact]
    public void RestoreWorksOnApplePlatformsOnly()
    {
        Start();
        // On the default Linux platform there is no Restore button; on iPhone pressing it saves
        // Restored as 1.
        Assert.Null(Scene.Find<UnityEngine.UI.Button>("Restore"));

        Start(platform: RuntimePlatform.IPhonePlayer);
        Do("press Restore");
        Assert.Equal(1, Prefs("Restored"));
    }
}
