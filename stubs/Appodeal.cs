// Stand-in for the Appodeal ads SDK (AppodealAds.Unity.Api, AppodealAds.Unity.Common): there is no ad network here.
// Once initialized every kind of ad counts as loaded; a shown ad is logged and plays through at once.
using UnityEngine;

namespace AppodealAds.Unity.Common
{
    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoShown();
        void onRewardedVideoFinished(double amount, string name);
        void onRewardedVideoClosed(bool finished);
    }

    public interface IInterstitialAdListener
    {
        void onInterstitialShown();
        void onInterstitialClosed();
    }

    /// <summary>The stand-in makes no banner callbacks.</summary>
    public interface IBannerAdListener
    {
    }
}

namespace AppodealAds.Unity.Api
{
    using AppodealAds.Unity.Common;

    public static class Appodeal
    {
        public const int INTERSTITIAL = 1;
        public const int BANNER_BOTTOM = 2;
        public const int REWARDED_VIDEO = 4;

        static int loadedTypes;
        static IRewardedVideoAdListener rewardedListener;
        static IInterstitialAdListener interstitialListener;

        internal static void Reset()
        {
            loadedTypes = 0;
            rewardedListener = null;
            interstitialListener = null;
        }

        /// <summary>
        /// appKey is ignored, and the given types count as loaded at once. The Appodeal SDK
        /// initializes with the key and loads ads over the network.
        /// </summary>
        public static void initialize(string appKey, int adTypes) => loadedTypes = adTypes;

        public static void setSmartBanners(bool value)
        {
        }

        public static void setTesting(bool value)
        {
        }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) => rewardedListener = listener;

        public static void setInterstitialCallbacks(IInterstitialAdListener listener) => interstitialListener = listener;

        public static bool isLoaded(int adType) => (loadedTypes & adType) != 0;

        public static void show(int adType)
        {
            if (adType == REWARDED_VIDEO)
            {
                Debug.Log("Appodeal: rewarded video shown");
                rewardedListener?.onRewardedVideoShown();
                rewardedListener?.onRewardedVideoFinished(1, "reward");
                rewardedListener?.onRewardedVideoClosed(true);
            }
            else if (adType == INTERSTITIAL)
            {
                Debug.Log("Appodeal: interstitial shown");
                interstitialListener?.onInterstitialShown();
                interstitialListener?.onInterstitialClosed();
            }
            else
            {
                Debug.Log("Appodeal: banner shown");
            }
        }

        /// <summary>
        /// In this stub adType is ignored and nothing is hidden, whereas the SDK hides the ad of
        /// the given type.
        /// </summary>
        public static void hide(int adType) => Debug.Log("Appodeal: banner hidden");
    }
}
