// Stand-in for Unity Purchasing (UnityEngine.Purchasing, UnityEngine.Purchasing.Security): there is no store here.
// It answers unpaid: a purchase fails unless a test's own call has marked its product paid (Host.Paid), and a
// restore is accepted but finds nothing to restore.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    }

    public interface IStoreController
    {
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class Product
    {
    }

    public class PurchaseEventArgs
    {
    }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PaymentDeclined }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Initialization answers at once, inside this call, and ignores the builder. In Unity
        /// Purchasing, Initialize returns first and the listener is called back later,
        /// asynchronously.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store();
            listener.OnInitialized(store, store);
        }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

        public void RestoreTransactions(Action<bool> callback) => callback(true);
    }

    /// <summary>The codeless purchase button: a click buys its product.</summary>
    public class IAPButton : MonoBehaviour
    {
        public string productId;
        public UnityEvent<Product> onPurchaseComplete = new UnityEvent<Product>();
        public UnityEvent<Product, PurchaseFailureReason> onPurchaseFailed = new UnityEvent<Product, PurchaseFailureReason>();

        private void Start() => GetComponent<Button>().onClick.AddListener(Purchase);

        private void Purchase()
        {
            if (Host.Paid.Remove(productId))
            {
                onPurchaseComplete.Invoke(new Product());
            }
            else
            {
                Debug.Log("Purchase of " + productId + " failed: not paid");
                onPurchaseFailed.Invoke(new Product(), PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    /// <summary>Receipt checks: none here (the namespace is imported by IapManager).</summary>
    class Validator
    {
    }
}
