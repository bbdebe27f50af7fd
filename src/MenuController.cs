/*
 * The scene's UI singleton keeps the screens in step with the saved state. It reads PlayerPrefs to
 * draw the coin count, the level buttons, the chapter background and the shop labels, and after a
 * win it writes stars, newly opened levels and coins back. Awake publishes the instance, so other
 * scripts can reach it only after that. Every screen change goes through OpenWindow, which leaves
 * exactly one of the five windows active. SetInGame copies in the round's ammo, and DecreaseAmmo
 * only counts that copy down for display.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The UI singleton: its windows, the coin counter, the level buttons, the shop and the end-of-game screens.
/// </summary>
public class MenuController : MonoBehaviour
{
    public static MenuController Instance;

    [Header("Windows")]
    public GameObject w_Menu;
    public GameObject w_InGame;
    public GameObject w_Win;
    public GameObject w_Lose;
    public GameObject w_OnlineEnd;

    [Header("Menu")]
    public Text moneysText;
    public Button[] levelButtons;
    public Image levelsBgImage;
    // One background per location: duels count the locations by its length.
    public Sprite[] levelsBg;
    public GameObject chapterPreview;

    [Header("In game")]
    public Text ingame_ammoText;
    public Text ingame_goldAmmoText;
    public Text ingame_timerText;
    public Slider joy_pl1;
    public Slider joy_pl2;

    [Header("Results")]
    public Text win_starsText;
    public Text win_moneysAdd;
    public GameObject[] winVideoButtons;
    public Text online_resultText;

    [Header("Shop")]
    public GameObject[] shop_skinsPrefabs;
    public Text[] shop_skinsTexts;
    public int[] prices;
    public int selectedSkin;

    private int ammo;
    private int goldAmmo;

    private void Awake()
    {
        Instance = this;
    }

    public void Refresh()
    {
        RefreshMoneys();
        RefreshMenu();
        RefreshShop();
    }

    public void RefreshMoneys()
    {
        moneysText.text = PlayerPrefs.GetInt("Moneys").ToString();
    }

    /// <summary>
    /// Level states: -2 locked, -1 open, 1 to 3 the best stars. The background is the chapter (16 levels) of the
    /// last open level.
    /// </summary>
    public void RefreshMenu()
    {
        int lastOpen = 0;
        // An unsaved level reads 0 from PlayerPrefs.GetInt, so it counts as open with no stars;
        // lastOpen ends as the highest open index, not the count of open levels.
        for (int i = 0; i < levelButtons.Length; i++)
        {
            int state = PlayerPrefs.GetInt("Level" + i);
            levelButtons[i].interactable = state >= -1;
            // Negative states draw no stars through the Max; for example, index 4 with state 2
            // reads "5 **".
            levelButtons[i].GetComponentInChildren<Text>().text = (i + 1) + " " + new string('*', Mathf.Max(state, 0));
            if (state >= -1)
            {
                lastOpen = i;
            }
        }

        // With lastOpen 20, 20 / 16 gives chapter 1 and levelsBg[1]. Chapters beyond the sprites
        // all show the last sprite, and with nothing open the first sprite shows.
        levelsBgImage.sprite = levelsBg[Mathf.Min(lastOpen / 16, levelsBg.Length - 1)];
    }

    public void RefreshShop()
    {
        selectedSkin = PlayerPrefs.GetInt("Character");
        for (int i = 0; i < shop_skinsPrefabs.Length; i++)
        {
            // The label is WORN only for an owned skin that is also selected; an unowned skin
            // shows its price. prices and shop_skinsTexts need at least as many entries as
            // shop_skinsPrefabs.
            shop_skinsTexts[i].text = PlayerPrefs.GetInt("Character" + i) == 1 ? (i == selectedSkin ? "WORN" : "OWNED") : prices[i].ToString();
        }

        // ADSManager woke before the saves were seeded, so the no-ads buttons are shown from here.
        ADSManager.Instance.CheckADS();
    }

    public void InstantiateChapterPreview(int chapter)
    {
        Instantiate(chapterPreview, transform).GetComponent<LocationPreview>().Setup(chapter);
    }

    public void OpenWindow(GameObject window)
    {
        // A window that is not one of the five leaves all five hidden.
        foreach (GameObject w in new[] { w_Menu, w_InGame, w_Win, w_Lose, w_OnlineEnd })
        {
            w.SetActive(w == window);
        }
    }

    /// <summary>
    /// The turn timer shows only in a duel.
    /// </summary>
    public void SetInGame(int ammo, int goldAmmo)
    {
        this.ammo = ammo;
        this.goldAmmo = goldAmmo;
        OpenWindow(w_InGame);
        ingame_timerText.gameObject.SetActive(GameController.Instance.OnlineGame);
        ShowAmmo();
    }

    /// <summary>
    /// Gold first, as GameController.AmmoDecrease spends it.
    /// </summary>
    public void DecreaseAmmo()
    {
        // With 3 ammo and 1 gold, the first call takes the gold and the second leaves 2 ammo; at 0
        // and 0 nothing changes, but the counters are still redrawn.
        if (goldAmmo > 0)
        {
            goldAmmo--;
        }
        else if (ammo > 0)
        {
            ammo--;
        }

        ShowAmmo();
    }

    private void ShowAmmo()
    {
        ingame_ammoText.text = ammo.ToString();
        ingame_goldAmmoText.text = goldAmmo.ToString();
    }

    /// <summary>
    /// Stars from the ammo left, 1 to 3; the level keeps its best; the next level (and its chapter) opens.
    /// </summary>
    public void WinGame(int ammo, int level, bool reward = false)
    {
        // Ammo left 0 gives 1 star, 1 gives 2, and 2 or more gives 3; a negative count still gives
        // 1.
        int stars = Mathf.Clamp(ammo + 1, 1, 3);
        // Any star count beats the saved -2, -1 or unsaved 0, so a first win always writes.
        if (stars > PlayerPrefs.GetInt("Level" + level))
        {
            PlayerPrefs.SetInt("Level" + level, stars);
        }

        // Only a level saved as locked is opened here; a next level with no saved state reads 0
        // and is left as it is.
        if (PlayerPrefs.GetInt("Level" + (level + 1)) == -2)
        {
            PlayerPrefs.SetInt("Level" + (level + 1), -1);
            // Winning level 15 opens level 16, the first of chapter 1, and sets "Location1",
            // because the division binds before the string concatenation.
            if ((level + 1) % 16 == 0)
            {
                PlayerPrefs.SetInt("Location" + (level + 1) / 16, 1);
            }
        }

        if (reward)
        {
            PlayerPrefs.SetInt("Moneys", PlayerPrefs.GetInt("Moneys") + 30);
            win_moneysAdd.text = "+30";
        }

        win_starsText.text = new string('*', stars);
        OpenWindow(w_Win);
        // Every win shows the video buttons again, after DeactivateWinVideoButtons hid them on an
        // earlier win.
        foreach (GameObject button in winVideoButtons)
        {
            button.SetActive(true);
        }

        // The coin count and level buttons are redrawn now, so the menu is current on return.
        RefreshMoneys();
        RefreshMenu();
    }

    public void DeactivateWinVideoButtons()
    {
        foreach (GameObject button in winVideoButtons)
        {
            button.SetActive(false);
        }
    }

    public void LoseGame()
    {
        OpenWindow(w_Lose);
    }

    public void OnlineWin()
    {
        ShowOnlineResult("YOU WIN");
    }

    public void OnlineLose()
    {
        ShowOnlineResult("YOU LOSE");
    }

    public void OnlineDraw()
    {
        ShowOnlineResult("DRAW");
    }

    public void OneVsOneDraw()
    {
        ShowOnlineResult("DRAW");
    }

    public void OneVsOneSetWiner(bool firstPlayer)
    {
        ShowOnlineResult(firstPlayer ? "PLAYER 1 WINS" : "PLAYER 2 WINS");
    }

    private void ShowOnlineResult(string result)
    {
        online_resultText.text = result;
        OpenWindow(w_OnlineEnd);
    }
}
