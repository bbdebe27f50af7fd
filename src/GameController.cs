/*
 * Runs the game's rounds: single-player levels, matches against a computer opponent and local
 * one-vs-one matches. StartGame clears the scene and spawns a level prefab, which sets the enemy
 * count and ammo; other scripts then report shots through AmmoDecrease, kills through EnemyDead
 * and deaths through PlayerDead. Single-player rounds end through the Win or Lose coroutines, and
 * online rounds end through one CheckOnlineResult at a time. Online matches pick a location and
 * opponent, show a preview, then spawn an arena after a delay, while FixedUpdate runs a 10-second
 * turn timer. gameStarted, enemysAlive, curAmmo and the two stored coroutines are the state these
 * paths share.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so scripts that run later, in their own Start or afterwards, can reach
    /// the controller without a reference; the last controller to run Awake is the one kept.
    /// </summary>
    public static GameController Instance; 
    /// <summary>
    /// Indexed by level number; levels are grouped into chapters of 16, so level 16 opens chapter
    /// 1. Its length also sets how many Level keys CheckSaves seeds.
    /// </summary>
    public GameObject[] levelsPrefabs;
    public GameObject[] onlineLevelsPrefabs;
    public GameObject instructionLevel;
    public GameObject[] charPrefabs;
    public GameObject[] onlineCharPrefabs;

    public bool gameStarted;
    /// <summary>
    /// Set on spawn from the level's filled enemy slots, or to 1 in online matches. EnemyDead
    /// lowers it, and reaching zero decides the round.
    /// </summary>
    public int enemysAlive;

    /// <summary>
    /// Regular shots left. Only this count reaching zero ends a round; gold shots are spent first.
    /// </summary>
    public int curAmmo;
    private int goldAmmo;

    public int curLevel;

    /// <summary>
    /// Holds the running WinGame. While it is non-null, CheckLose shows no lose screen, so a kill
    /// after the last shot still counts as a win; the cleanup methods clear it.
    /// </summary>
    private IEnumerator gameStatusCoroutine;

    /// <summary>
    /// Raised by Lose and cleared by the cleanup methods, so a restart during CheckLose's 2-second
    /// wait cancels the pending lose screen.
    /// </summary>
    private bool showLose;

    /// <summary>
    /// Set false by PlayerDead and back to true only when an online match finishes spawning.
    /// </summary>
    private bool playerAlive = true;

    public int OnlineLocation;
    public int OnlineEnemy;
    public bool OnlineGame = false;

    public string EnNickname = string.Empty;

    /// <summary>
    /// Seconds left in the current online turn; it is reset to 10 after every turn.
    /// </summary>
    public float onlineTimer;

    /// <summary>
    /// Holds the running CheckOnlineResult. A non-null value means a result is already pending, so
    /// later kills, deaths or empty ammo start no second check. It is cleared only when the next
    /// online match spawns.
    /// </summary>
    private IEnumerator onlineGameStatus;
    
    void Awake()
    {
        Application.targetFrameRate = 60;

        Instance = this;
    }

    private void Start()
    {
        // Defaults are seeded first, so on a first launch they are already written before the menu
        // and settings are refreshed.
        CheckSaves();

        MenuController.Instance.Refresh();

        SettingsController.Instance.CheckSettings();

        
    }

    private void FixedUpdate()
    {
        // The timer runs only during a started online match, so it stops once gameStarted is
        // cleared while a result is pending.
        if (OnlineGame && gameStarted)
        {
            if (onlineTimer > 0f)
            {
                // Counts down by the physics step, and the display truncates the value: 9.98 shows
                // "9".
                onlineTimer -= Time.fixedDeltaTime;
                MenuController.Instance.ingame_timerText.text = ((int)onlineTimer).ToString();
            }
            else
            {
                // The value here is zero or slightly below, for example -0.01, which truncates to
                // "0".
                MenuController.Instance.ingame_timerText.text = ((int)onlineTimer).ToString();
                // Resolves the turn's shots and restarts the countdown.
                OnlineTimerOut();
            }
        }
    }


    private void OnlineTimerOut()
    {
        // Stop then Play restarts the turn sound from its beginning.
        GetComponent<AudioSource>().Stop();
        GetComponent<AudioSource>().Play();

        bool shootNow = false;

        // Against the computer opponent the player fires on every expiry; in one-vs-one the player
        // fires only if ready.
        if(PlayerOnline.Instance.readyToShoot || !PlayerOnline.Instance.OneVsOneMode)
        {
            shootNow = true;
            PlayerOnline.Instance.Shoot();
        }

        // Cleared so that each turn needs a fresh ready signal.
        PlayerOnline.Instance.readyToShoot = false;


        // Against the computer, the opponent's shot state is reset. In one-vs-one, the second
        // player fires only if ready and only if the first player did not fire this turn, and that
        // shot also goes through AmmoDecrease.
        if (!PlayerOnline.Instance.secondPlayer.OneVsOneMode)
        {
            PlayerOnline.Instance.secondPlayer.ResetShoot();
        }
        else
        {
            if (PlayerOnline.Instance.secondPlayer.readyToShoot && !shootNow)
            {
                PlayerOnline.Instance.secondPlayer.Shoot();
                Instance.AmmoDecrease();
            }
        }

        

        // Next turn starts at 10 seconds.
        onlineTimer = 10f;
    }


    /// <summary>
    /// Starts a new turn the same way a timer expiry does, but resolves no shots: it clears both
    /// ready states and restarts the countdown and sound.
    /// </summary>
    public void OnlineTimerReset()
    {
        GetComponent<AudioSource>().Stop();
        GetComponent<AudioSource>().Play();

        PlayerOnline.Instance.readyToShoot = false;

        PlayerOnline.Instance.secondPlayer.ResetShoot();

        onlineTimer = 10f;
    }



    //Проверка на первый вход
    private void CheckSaves()
    {
        // GetInt returns 0 for a missing key, so this block runs only when FirstEnter has never
        // been set.
        if(PlayerPrefs.GetInt("FirstEnter") == 0)
        {
            PlayerPrefs.SetInt("FirstEnter", 1);

            // Only the first location starts unlocked (1); the other five start at 0.
            PlayerPrefs.SetInt("Location0", 1);
            PlayerPrefs.SetInt("Location1", 0);
            PlayerPrefs.SetInt("Location2", 0);
            PlayerPrefs.SetInt("Location3", 0);
            PlayerPrefs.SetInt("Location4", 0);
            PlayerPrefs.SetInt("Location5", 0);

            PlayerPrefs.SetInt("Moneys", 0);

            // Level0 starts at -1 and every other level at -2. StartOnlineGame treats a chapter's
            // first level as reached when its value is at least -1, so at first only chapter 0
            // qualifies.
            PlayerPrefs.SetInt("Level0", -1);

            for (int i = 1; i < levelsPrefabs.Length; i++)
            {
                PlayerPrefs.SetInt("Level" + i, -2);
            }

            PlayerPrefs.SetInt("Character", 0);

            PlayerPrefs.SetInt("Character0", 1);

            // Character 0 is owned from the start, and each other skin in the shop list starts at
            // 0.
            for (int i = 1; i < MenuController.Instance.shop_skinsPrefabs.Length; i++)
            {
                PlayerPrefs.SetInt("Character" + i, 0);
            }

            PlayerPrefs.SetInt("Vibration", 1);
            
            PlayerPrefs.SetInt("SFX", 1);

            PlayerPrefs.SetInt("Music", 1);

            PlayerPrefs.SetInt("Blood", 1);

            PlayerPrefs.SetString("Nickname", "Player");

            PlayerPrefs.SetInt("ADS", 1);
        }
    }


    /// <summary>
    /// The chapter preview appears only when the game is not a restart and the level opens a
    /// chapter: level 32 gives 32 % 16 == 0 and chapter 2. The instruction level -1 shows none,
    /// because -1 % 16 is -1 in C#.
    /// </summary>
    public void StartGame(int LevelNumber, bool byRestart)
    {
        OnlineGame = false;

        if(!byRestart)
        {
            if(LevelNumber == 0 || LevelNumber % 16 == 0)
            {
                int instantChapter = LevelNumber / 16;

                MenuController.Instance.InstantiateChapterPreview(instantChapter);
            }
        }
        

        // The cleanup runs before the new level is instantiated, so its tag lookup finds the old
        // level and not the new one.
        CleanGameWithoutDelay();

        SpawnLevel(LevelNumber);

        // Set after spawning because the cleanup clears it.
        gameStarted = true;
    }


    /// <summary>
    /// Same steps as CleanDelay without the wait: it resets the round flags, destroys every
    /// Ammo-tagged object and the first Level-tagged object, and stops a pending win.
    /// </summary>
    private void CleanGameWithoutDelay()
    {
        showLose = false;
        gameStarted = false;
        enemysAlive = 0;

        GameObject[] bullets = GameObject.FindGameObjectsWithTag("Ammo");

        for (int i = bullets.Length - 1; i >= 0; i--)
        {
            Destroy(bullets[i]);
        }

        GameObject curLevel = GameObject.FindGameObjectWithTag("Level");

        if (curLevel != null)
        {
            Destroy(curLevel);
        }

        if (gameStatusCoroutine != null)
        {
            StopCoroutine(gameStatusCoroutine);
        }

        // Clearing it lets CheckLose show a lose screen again in the next round.
        gameStatusCoroutine = null;
    }

    /// <summary>
    /// Used by StopGame; it runs the same cleanup as CleanGameWithoutDelay after the given number
    /// of seconds.
    /// </summary>
    private void CleanGame(float delay)
    {
        StartCoroutine(CleanDelay(delay));
    }

    IEnumerator CleanDelay(float del)
    {
        yield return new WaitForSeconds(del);

        showLose = false;
        gameStarted = false;
        enemysAlive = 0;

        GameObject[] bullets = GameObject.FindGameObjectsWithTag("Ammo");

        for (int i = bullets.Length - 1; i >= 0; i--)
        {
            Destroy(bullets[i]);
        }

        GameObject curLevel = GameObject.FindGameObjectWithTag("Level");

        if(curLevel != null)
        {
            Destroy(curLevel);
        }

        if (gameStatusCoroutine != null)
        {
            StopCoroutine(gameStatusCoroutine);
        }

        gameStatusCoroutine = null;
    }


    /// <summary>
    /// A number of -1 spawns the instruction level; any other number indexes levelsPrefabs.
    /// curLevel keeps the number for RestartGame and NextLevel. LevelInfo.Awake runs inside
    /// Instantiate, so the level's characters and enemies exist before its values are read here.
    /// </summary>
    private void SpawnLevel(int number)
    {
        curLevel = number;
        GameObject newLevel = null;

        if(number != -1)
        {
            newLevel = Instantiate(levelsPrefabs[number]);
        }
        else
        {
            newLevel = Instantiate(instructionLevel);
        }
                
        // Enemy count is taken from the set spawn slots only, as LevelInfo skips null slots.
        enemysAlive = newLevel.GetComponent<LevelInfo>().enemyPos.FindAll(pos => pos != null).Count;
        curAmmo = newLevel.GetComponent<LevelInfo>().ammo;
        goldAmmo = newLevel.GetComponent<LevelInfo>().ammoGold;

        MenuController.Instance.SetInGame(curAmmo, goldAmmo);
    }

    /// <summary>
    /// Gold shots are spent before regular ones. With gold 1 and regular 3, the first call leaves
    /// gold 0 and regular 3, and the next leaves regular 2. The zero check below runs after every
    /// call.
    /// </summary>
    public void AmmoDecrease()
    {
        if(goldAmmo > 0)
        {
            goldAmmo--;
        }
        else if (curAmmo > 0)
        {
            curAmmo--;
        }

        MenuController.Instance.DecreaseAmmo();

        if(curAmmo == 0)
        {
            // Offline, Lose waits before showing the lose screen, so a kill from the last shot can
            // still start Win. Online, only the first trigger starts a result check.
            if (!OnlineGame)
            {
                Lose();
            }
            else
            {
                if(onlineGameStatus == null)
                {
                    onlineGameStatus = CheckOnlineResult();
                    StartCoroutine(onlineGameStatus);
                }
            }
        }
    }

    /// <summary>
    /// At zero, offline rounds call Win and online rounds start the result check once; gameStarted
    /// is cleared in both cases.
    /// </summary>
    public void EnemyDead()
    {
        enemysAlive--;

        if(enemysAlive == 0)
        {
            if (OnlineGame)
            {
                if (onlineGameStatus == null)
                {
                    onlineGameStatus = CheckOnlineResult();
                    StartCoroutine(onlineGameStatus);
                }
            }
            else if (!OnlineGame)
            {
                Win();
            }

            gameStarted = false;
        }
    }


    /// <summary>
    /// Storing the coroutine matters for timing. If the last shot starts Lose and its enemy dies
    /// within the 2-second wait, CheckLose then sees this field set and shows nothing.
    /// </summary>
    private void Win()
    {
        gameStatusCoroutine = WinGame();
        StartCoroutine(gameStatusCoroutine);
    }

    IEnumerator WinGame()
    {
        yield return new WaitForSeconds(1f);

        // The win screen gets the regular shots still unused and the level number.
        MenuController.Instance.WinGame(curAmmo, curLevel, true);

        ADSManager.Instance.WinInterstitial();
    }

    private void Lose()
    {
        showLose = true;

        StartCoroutine(CheckLose());
    }

    /// <summary>
    /// Shows the lose screen only if, after 2 seconds, no cleanup has cleared showLose and no win
    /// has started.
    /// </summary>
    IEnumerator CheckLose()
    {
        yield return new WaitForSeconds(2f);

        if (!OnlineGame)
        {
            if (showLose && gameStatusCoroutine == null)
            {
                gameStarted = false;

                MenuController.Instance.LoseGame();

                ADSManager.Instance.LoseInterstitial();
            }
        }
    }



    /// <summary>
    /// Passing true skips the chapter preview when the level is replayed.
    /// </summary>
    public void RestartGame()
    {
        StartGame(curLevel, true);
    }

    public void StopGame(float delay)
    {
        CleanGame(delay);
    }

    /// <summary>
    /// From the instruction level -1 this starts level 0, which opens chapter 0 and shows its
    /// preview.
    /// </summary>
    public void NextLevel()
    {
        StartGame(curLevel + 1, false);
    }

    /// <summary>
    /// Starts the result check unless one is already pending; CheckOnlineResult reads playerAlive
    /// as false from then on.
    /// </summary>
    public void PlayerDead()
    {
        gameStarted = false;

        playerAlive = false;

        if (onlineGameStatus == null)
        {
            onlineGameStatus = CheckOnlineResult();
            StartCoroutine(onlineGameStatus);
        }
    }

    public void OnlineLose()
    {
        GetComponent<AudioSource>().Stop();
        MenuController.Instance.OnlineLose();
    }

    public void OnlineWin()
    {
        GetComponent<AudioSource>().Stop();
        MenuController.Instance.OnlineWin();
    }

    public void OnlineDraw()
    {
        GetComponent<AudioSource>().Stop();
        MenuController.Instance.OnlineDraw();
    }

    public void OneVsOneDraw()
    {
        GetComponent<AudioSource>().Stop();
        MenuController.Instance.OneVsOneDraw();
    }

    public void OneVsOneWin(bool firstPlayer)
    {
        GetComponent<AudioSource>().Stop();
        MenuController.Instance.OneVsOneSetWiner(firstPlayer);
    }

    /// <summary>
    /// Clears gameStarted at once, then waits 2 seconds so enemysAlive and playerAlive can still
    /// change before they are read, and destroys every AmmoBehaviour in the scene. Running out of
    /// ammo with both sides alive gives enemysAlive 1 and playerAlive true, which is a draw.
    /// </summary>
    private IEnumerator CheckOnlineResult()
    {
        gameStarted = false;
        yield return new WaitForSeconds(2f);

        AmmoBehaviour[] ammos = FindObjectsOfType<AmmoBehaviour>();
        foreach(AmmoBehaviour ammo in ammos)
        {
            Destroy(ammo.gameObject);
        }
        // Both alive is a draw; opponent alive with the player dead is a loss, or a second-player
        // win in one-vs-one; opponent dead with the player alive is a win; both dead is a draw.
        if (enemysAlive > 0 && playerAlive)
        {
            //Draw
            if (PlayerOnline.Instance.OneVsOneMode)
            {
                OneVsOneDraw();
            }
            else
            {
                OnlineDraw();
            }
        }
        else if(enemysAlive > 0)
        {
            //Player 2 win
            if (PlayerOnline.Instance.OneVsOneMode)
            {
                OneVsOneWin(false);
            }
            else
            {
                OnlineLose();
            }
        }    
        else if(playerAlive)
        {
            //Player 1 win
            if (PlayerOnline.Instance.OneVsOneMode)
            {
                OneVsOneWin(true);
            }
            else
            {
                OnlineWin();
            }
        }
        else if(enemysAlive <= 0 && !playerAlive)
        {
            //Draw
            if (PlayerOnline.Instance.OneVsOneMode)
            {
                OneVsOneDraw();
            }
            else
            {
                OnlineDraw();
            }
        }
    }

    //Online Game

    public void StartOnlineGame()
    {
        // Hides both on-screen joysticks for matches against the computer; StartOneVsOneGame shows
        // them.
        MenuController.Instance.joy_pl1.gameObject.SetActive(false);
        MenuController.Instance.joy_pl2.gameObject.SetActive(false);

        OnlineGame = true;

        // Finds the highest chapter whose first level is at least -1; chapter i's key is "Level" +
        // i * 16, so i = 2 reads "Level32". The loop does not stop at a locked chapter, so the
        // last qualifying index is kept.
        int maxLoc = 0;
        for (int i = 0; i < MenuController.Instance.levelsBg.Length; i++)
        {
            if (PlayerPrefs.GetInt("Level" + i * 16) >= -1)
            {
                maxLoc = i;
            }
        }

        // Random.Range with ints excludes the upper bound, so maxLoc + 1 lets the highest unlocked
        // location be picked.
        OnlineLocation = Random.Range(0, maxLoc + 1);
        OnlineEnemy = Random.Range(0, onlineCharPrefabs.Length);

        EnNickname = "Bullet" + Random.Range(0, 9999);

        TextAsset mytxtData = (TextAsset)Resources.Load("nick", typeof(TextAsset));
        // The split uses the platform newline and keeps empty entries, so every line of the asset,
        // blank ones included, can be picked.
        string[] nickArray = mytxtData.text.Split(new string[] { System.Environment.NewLine }, System.StringSplitOptions.None);

        EnNickname = nickArray[Random.Range(0, nickArray.Length)];

        // Removes the previous match's arena before the new one is spawned.
        LevelOnline lvl = FindObjectOfType<LevelOnline>();
        if(lvl != null)
        {
            Destroy(lvl.gameObject);
        }

        StartCoroutine(SpawnOnlineGame());
    }

    /// <summary>
    /// Shows the preview at once, opens the in-game window after 1 second, and spawns the arena 4
    /// seconds later. It then resets the round state, and clearing onlineGameStatus here lets the
    /// next result check start.
    /// </summary>
    IEnumerator SpawnOnlineGame()
    {
        GameObject onlinePreview = Instantiate(Resources.Load<GameObject>("OnlinePreview"), MenuController.Instance.transform);
        onlinePreview.GetComponent<OnlinePreview>().Setup(PlayerPrefs.GetInt("Character"), OnlineEnemy, OnlineLocation);

        yield return new WaitForSeconds(1);

        MenuController.Instance.OpenWindow(MenuController.Instance.w_InGame);

        yield return new WaitForSeconds(4);

        // The arena layout is chosen at random and separately from OnlineLocation, which only sets
        // the arena's sprites.
        GameObject newLevel = Instantiate(onlineLevelsPrefabs[UnityEngine.Random.Range(0, onlineLevelsPrefabs.Length)]);

        newLevel.GetComponent<LevelOnline>().SetupOnline(OnlineLocation, PlayerPrefs.GetInt("Character"), OnlineEnemy, EnNickname, false);

        curAmmo = newLevel.GetComponent<LevelOnline>().ammo;
        goldAmmo = 0;

        MenuController.Instance.SetInGame(curAmmo, goldAmmo);

        // A single opponent is the only enemy to defeat.
        enemysAlive = 1;

        gameStarted = true;

        onlineTimer = 10f;

        GetComponent<AudioSource>().Stop();
        GetComponent<AudioSource>().Play();

        onlineGameStatus = null;

        playerAlive = true;
    }

    /// <summary>
    /// An enId of -1 keeps the previous OnlineEnemy; any other value picks that opponent character.
    /// </summary>
    public void StartOneVsOneGame(int enId)
    {
        MenuController.Instance.joy_pl1.gameObject.SetActive(true);
        MenuController.Instance.joy_pl2.gameObject.SetActive(true);

        OnlineGame = true;

        int maxLoc = 0;
        for (int i = 0; i < MenuController.Instance.levelsBg.Length; i++)
        {
            if (PlayerPrefs.GetInt("Level" + i * 16) >= -1)
            {
                maxLoc = i;
            }
        }

        OnlineLocation = Random.Range(0, maxLoc + 1);
        if (enId != -1)
        {
            OnlineEnemy = enId;
        }

        EnNickname = "Player 2";

        LevelOnline lvl = FindObjectOfType<LevelOnline>();
        if (lvl != null)
        {
            Destroy(lvl.gameObject);
        }

        StartCoroutine(SpawnOneVsOne());
    }

    /// <summary>
    /// Follows the same steps as SpawnOnlineGame, but waits 2 seconds instead of 4, loads a
    /// different preview and sets up the arena in one-vs-one mode.
    /// </summary>
    IEnumerator SpawnOneVsOne()
    {
        GameObject onlinePreview = Instantiate(Resources.Load<GameObject>("OnveVsOnePreview"), MenuController.Instance.transform);
        onlinePreview.GetComponent<OnlinePreview>().Setup(PlayerPrefs.GetInt("Character"), OnlineEnemy, OnlineLocation);

        yield return new WaitForSeconds(1);

        MenuController.Instance.OpenWindow(MenuController.Instance.w_InGame);

        yield return new WaitForSeconds(2);

        GameObject newLevel = Instantiate(onlineLevelsPrefabs[UnityEngine.Random.Range(0, onlineLevelsPrefabs.Length)]);

        newLevel.GetComponent<LevelOnline>().SetupOnline(OnlineLocation, PlayerPrefs.GetInt("Character"), OnlineEnemy, EnNickname, true);

        curAmmo = newLevel.GetComponent<LevelOnline>().ammo;
        goldAmmo = 0;

        MenuController.Instance.SetInGame(curAmmo, goldAmmo);

        enemysAlive = 1;

        gameStarted = true;

        onlineTimer = 10f;

        GetComponent<AudioSource>().Stop();
        GetComponent<AudioSource>().Play();

        onlineGameStatus = null;

        playerAlive = true;
    }
}
