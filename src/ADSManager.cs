/*
 * Drives Appodeal interstitial, bottom-banner and rewarded-video ads, and turns finished rewarded
 * videos into in-game rewards. Awake sets the static Instance, initializes the SDK with the
 * android key and loads the win and loss thresholds. Game code calls WinInterstitial or
 * LoseInterstitial after each result, and ShowRewardedVideo or ARewardVideo with a reward type.
 * That type waits in vrtype until the SDK calls onRewardedVideoFinished, which grants the reward;
 * the VideoReward coroutine then updates MenuController's UI. Interstitials and the banner are
 * shown only while the PlayerPrefs key ADS equals 1.
 */
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ADSManager : MonoBehaviour, IRewardedVideoAdListener, IInterstitialAdListener, IBannerAdListener
{
    /// <summary>
    /// Each Awake overwrites this, so it points at the ADSManager that woke last.
    /// </summary>
    public static ADSManager Instance;

    public bool isTest;
    public string androidKey;
    public string iosKey;

    public List<GameObject> NoAdsButtons;
    /// <summary>
    /// Holds the reward from the latest ShowRewardedVideo call, even when no video was loaded, and
    /// is read only when a video finishes.
    /// </summary>
    VideoRewardType vrtype;
    /// <summary>
    /// ARewardVideo casts an int to this enum, so member order fixes the numbers UI callers pass:
    /// Stars is 0 and Moneys is 6.
    /// </summary>
    public enum VideoRewardType { Stars, x2, LevelMoneys, SkipLevel, RandomSkin, Skin, Moneys}

    /// <summary>
    /// Set the first time the bottom banner reports loaded, so FixedUpdate stops polling whether or
    /// not the banner was actually shown.
    /// </summary>
    bool bannerShowed = false;

    //ВЫВОД РЕКЛАМЫ ПРИ ОПРЕДЕЛЕННОМ КОЛИЧЕСТВЕ ПРОЙГРЫШЕЙ И ВЫИГРЫШЕЙ
    public int curWin;
    public int curLose;
    public int interstitialWin = -1;
    public int interstitialLose = -1;

    private void Awake()
    {
        Instance = this;

        Appodeal.initialize(androidKey, Appodeal.INTERSTITIAL | Appodeal.BANNER_BOTTOM | Appodeal.REWARDED_VIDEO);
        Appodeal.setSmartBanners(false);
        Appodeal.setRewardedVideoCallbacks(this);
        Appodeal.setInterstitialCallbacks(this);

        Appodeal.setTesting(isTest);

        CheckADS();

        //ПОЛУЧЕНИЕ КОЛЛИЧЕСТВО ВЫИГРЫШЕЙ И ПРОИГРЫШЕЙ С УДАЛЕННОГО ФАЙЛА, ИНАЧЕ НАЗНАЧИТЬ ПРИБЛИЗЕННОЕ ЗАРАНЕЕ
        RemoteSettings.ForceUpdate();
        if (RemoteSettings.WasLastUpdatedFromServer())
        {
            interstitialWin = RemoteSettings.GetInt("InterstitialWin");
            interstitialLose = RemoteSettings.GetInt("InterstitialLose");
        }
        else
        {
            interstitialWin = 5;
            interstitialLose = 5;
        }
    }

    public void WinInterstitial()
    {
        // The counter counts results since the last ad, so with a threshold of 5 the first ad
        // comes on the sixth win: counts 0 to 4 step up, then at 5 it resets and shows. A
        // threshold of 0 shows on every win. The counter resets even if ShowInterstitial ends up
        // showing nothing.
        if (curWin >= interstitialWin)
        {
            curWin = 0;
            ShowInterstitial();
        }
        else { curWin++; }
    }
    public void LoseInterstitial()
    {
        // Same counting as WinInterstitial, on its own counter and threshold.
        if (curLose >= interstitialLose)
        {
            curLose = 0;
            ShowInterstitial();
        }
        else { curLose++; }
    }

    private void FixedUpdate()
    {
        //НАПРИМЕР ТУТ ОН ПОКАЗЫВАЕТ БЕНЕР КАК ТОЛЬКО ТАКОВОЙ БУДЕТ ЗАГРУЖЕН
        if (!bannerShowed)
        {
            // The ADS check sits inside the load check, so when ADS is not 1 the flag is still set
            // and the banner is not tried again while this object lives.
            if (Appodeal.isLoaded(Appodeal.BANNER_BOTTOM))
            {
                if (PlayerPrefs.GetInt("ADS") == 1)
                {
                    ShowBottomBanner();
                }

                bannerShowed = true;
            }
        }
    }

    //ЕСЛИ ИГРОК ХОЧЕТ СМОТРЕТЬ РЕКЛАМУ
    public void ARewardVideo(int type)
    {
        ShowRewardedVideo((VideoRewardType)type);
    }

    public void ShowRewardedVideo(VideoRewardType type)
    {
        // Stored before the load check, so if no video is loaded nothing plays and this type waits
        // for a later request.
        vrtype = type;
        if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
        {
            Appodeal.show(Appodeal.REWARDED_VIDEO);
        }
    }
    public bool IsRewardedReady()
    {
        return Appodeal.isLoaded(Appodeal.REWARDED_VIDEO);
    }
    public void onRewardedVideoLoaded(bool precache)
    {
    }

    public void onRewardedVideoFailedToLoad()
    {
    }

    public void onRewardedVideoShown()
    {
    }

    /// <summary>
    /// The double overload grants the reward; the int overload further down does nothing. Coins go
    /// to PlayerPrefs at once and the UI follows 0.1 seconds later in VideoReward.
    /// </summary>
    public void onRewardedVideoFinished(double amount, string name)
    {
        if (vrtype == VideoRewardType.Stars) { }
        else if (vrtype == VideoRewardType.x2)
        {
            PlayerPrefs.SetInt("Moneys", PlayerPrefs.GetInt("Moneys") + 30);
        }
        else if (vrtype == VideoRewardType.LevelMoneys)
        {
            PlayerPrefs.SetInt("Moneys", PlayerPrefs.GetInt("Moneys") + 30);
        }
        else if (vrtype == VideoRewardType.SkipLevel)
        {
        }
        else if (vrtype == VideoRewardType.RandomSkin)
        {
            // Candidates are skins not yet owned (Character plus index is 0) with a price of 0.
            // With none left, the reward becomes 30 coins and vrtype switches to Moneys, so
            // VideoReward shows the coin popup instead of refreshing the shop.
            List<int> skins = new List<int>();
            for (int i = 0; i < MenuController.Instance.shop_skinsPrefabs.Length; i++)
            {
                if (PlayerPrefs.GetInt("Character" + i.ToString()) == 0 && MenuController.Instance.prices[i] == 0)
                {
                    skins.Add(i);
                }
            }

            if (skins.Count > 0)
            {
                int skinNumb = skins[UnityEngine.Random.Range(0, skins.Count)];
                PlayerPrefs.SetInt("Character" + skinNumb.ToString(), 1);
                PlayerPrefs.SetInt("Character", skinNumb);
                MenuController.Instance.selectedSkin = skinNumb;
                StartCoroutine(DelayRandomSkin(skinNumb));
            }
            else
            {
                PlayerPrefs.SetInt("Moneys", PlayerPrefs.GetInt("Moneys") + 30);
                vrtype = VideoRewardType.Moneys;
            }

        }
        else if (vrtype == VideoRewardType.Skin)
        {
            // Unlocks whichever skin MenuController has selected at the moment the video ends.
            int skinNumb = MenuController.Instance.selectedSkin;
            PlayerPrefs.SetInt("Character" + skinNumb.ToString(), 1);
            PlayerPrefs.SetInt("Character", skinNumb);
        }
        else if (vrtype == VideoRewardType.Moneys)
        {
            PlayerPrefs.SetInt("Moneys", PlayerPrefs.GetInt("Moneys") + 30);
        }

        MenuController.Instance.RefreshMoneys();
        StartCoroutine(VideoReward());
    }
    IEnumerator DelayRandomSkin(int skinNumb)
    {
        yield return new WaitForSeconds(0.05f);
        // Spawns the opened-skin display as a child of the menu after a 0.05 second wait.
        Close c = Instantiate(Resources.Load<GameObject>("OpenedChar"), MenuController.Instance.transform).GetComponent<Close>();
        c.SpawnChar(skinNumb);
    }

    IEnumerator VideoReward()
    {
        yield return new WaitForSeconds(0.1f);
        if (vrtype == VideoRewardType.Stars) // stars
        {
            // Stars and SkipLevel both end the current level as a 3-star win; SkipLevel also
            // passes true to WinGame.
            MenuController.Instance.WinGame(3, GameController.Instance.curLevel);
        }
        else if (vrtype == VideoRewardType.x2)
        {
            // Only the label changes here; coins were already added in onRewardedVideoFinished.
            MenuController.Instance.win_moneysAdd.text = "+60";
            MenuController.Instance.DeactivateWinVideoButtons();
        }
        else if (vrtype == VideoRewardType.LevelMoneys)
        {
            MenuController.Instance.win_moneysAdd.text = "+30";
            MenuController.Instance.DeactivateWinVideoButtons();
        }
        else if (vrtype == VideoRewardType.SkipLevel)
        {
            MenuController.Instance.WinGame(3, GameController.Instance.curLevel, true);
        }
        else if (vrtype == VideoRewardType.RandomSkin)
        {
            MenuController.Instance.RefreshShop();
        }
        else if (vrtype == VideoRewardType.Skin)
        {
            MenuController.Instance.RefreshShop();
        }
        else if (vrtype == VideoRewardType.Moneys)
        {
            Instantiate(Resources.Load<GameObject>("VideoMoneys"), MenuController.Instance.transform);
        }

        MenuController.Instance.RefreshMenu();
    }

    public void onRewardedVideoClosed(bool finished)
    {
    }

    public void onRewardedVideoExpired()
    {
    }

    public void onRewardedVideoLoaded()
    {
    }

    public void onRewardedVideoFinished(int amount, string name)
    {
    }

    public void ShowInterstitial()
    {
        //ТО ВСЕ РАБОТАЕТ ТОЛЬКО КОГДА ADS=1 В PLAYERPREFS
        if (PlayerPrefs.GetInt("ADS") == 1) {
            // If no interstitial is loaded, the call is dropped without retrying.
            if (Appodeal.isLoaded(Appodeal.INTERSTITIAL))
            {
                Appodeal.show(Appodeal.INTERSTITIAL);
            }
        }
    }

    //ПЕРВЫЙ МЕТОД СРАБАТЫВАЕТ КОГДА ИНТТЕСТИЯЛ ЗАГРУЖЕН, ВТОРОЙ - НЕ ЗАГРУЗИЛСЯ, ОСТАЛЬНЫЕ -
    //КОГДА ИНТЕСТИЯЛ ОТКРЫЛСЯ, ЗАКРЫЛСЯ, НАЖАЛИ НА НЕГО ИЛИ В ЗАКЛЮЧИТЕЛЬНОМ МЕТОДЕ - КОГДА СРОК ДЕЙСТВИЯ ИСЧЕРПАН
    public void onInterstitialLoaded(bool isPrecache)
    {
    }

    public void onInterstitialFailedToLoad()
    {
    }

    public void onInterstitialShown()
    {
    }

    public void onInterstitialClosed()
    {
    }

    public void onInterstitialClicked()
    {
    }

    public void onInterstitialExpired()
    {
    }

    public void onBannerLoaded(bool isPrecache)
    {
    }

    public void onBannerFailedToLoad()
    {
    }

    public void onBannerShown()
    {
    }

    public void onBannerClicked()
    {
    }

    public void onBannerExpired()
    {
    }

    public void ShowBottomBanner()
    {
        if (PlayerPrefs.GetInt("ADS") == 1)
        {
            Appodeal.show(Appodeal.BANNER_BOTTOM);
        }
    }

    public void HideBottomBanner()
    {
        // Hides without checking ADS, so CheckADS can remove the banner once ads are turned off.
        Appodeal.hide(Appodeal.BANNER_BOTTOM);
    }
    //ЭТО ЧИСТО ДЛЯ ИНТЕРФЕЙСА МАГАЗИНА ГДЕ НАЛИЧСТВУЕТ КНОПКА С НАДПИСЬЮ БЕЗ РЕКЛЫ 
    public void CheckADS()
    {
        // Called from Awake and callable again after ADS changes. With ADS at 1 the no-ads buttons
        // are visible; otherwise they are hidden along with the banner.
        if (PlayerPrefs.GetInt("ADS")==1)
        {
            foreach (GameObject a in NoAdsButtons)
            {
                a.SetActive(true);
            }
        }
        else
        {
            HideBottomBanner();
            foreach (GameObject a in NoAdsButtons)
            {
                a.SetActive(false);
            }
        }
    }
}
