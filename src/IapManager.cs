using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class IapManager : MonoBehaviour, IStoreListener
{
    public static IapManager Instance;

    public Button RestoreButton;
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    private void Awake()
    {
        // && binds tighter than ||, so the button is disabled on every player except iPhone and
        // macOS, and also once a restore has succeeded on this device.
        if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.OSXPlayer ||PlayerPrefs.GetInt("Restored") == 1)
        {
            RestoreButton.interactable = false;
        }

        Instance = this;

        // Initialization is asynchronous. Until OnInitialized stores both references,
        // IsInitialized is false and RestorePurchases only logs.
        UnityPurchasing.Initialize(this, ConfigurationBuilder.Instance(StandardPurchasingModule.Instance()));
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                if (result)
                {
                    // The flag persists across launches, so the next Awake disables the restore
                    // button.
                    PlayerPrefs.SetInt("Restored", 1);
                }
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
        // This restore request's result is ignored. Only the manual restore in RestorePurchases
        // sets the Restored flag.
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) => { });
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Every purchase is reported complete straight away, so the store treats it as finished.
        // Nothing is granted here.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// The product argument is not read. Each pack adds a fixed amount to the saved Moneys balance
    /// and then refreshes the menu.
    /// </summary>
    public void Pack1(Product product)
    {
        PlayerPrefs.SetInt("Moneys", PlayerPrefs.GetInt("Moneys") + 5000);
        MenuController.Instance.RefreshMoneys();
    }

    public void Pack2(Product product)
    {
        PlayerPrefs.SetInt("Moneys", PlayerPrefs.GetInt("Moneys") + 25000);
        MenuController.Instance.RefreshMoneys();
    }

    public void Pack3(Product product)
    {
        PlayerPrefs.SetInt("Moneys", PlayerPrefs.GetInt("Moneys") + 50000);
        MenuController.Instance.RefreshMoneys();
    }

    public void Pack4(Product product)
    {
        PlayerPrefs.SetInt("Moneys", PlayerPrefs.GetInt("Moneys") + 100000);
        MenuController.Instance.RefreshMoneys();
    }

    public void PackNoAds(Product product)
    {
        // The value is written before CheckADS runs, so that call reads the new setting.
        PlayerPrefs.SetInt("ADS", 0);
        ADSManager.Instance.CheckADS();
    }
}
