// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Security) and the app stores
// behind it. Neither can be had outside Unity, so nothing here takes money: the store initializes
// and answers EVERY purchase unpaid (OnPurchaseFailed, PaymentDeclined). Only a test's own call to
// the internal UnityPurchasing.SetPaidForTests(true) makes it pay; no setting or start option can.
// When paying it issues a receipt and a transaction id, and CrossPlatformValidator accepts only
// receipts it issued for the validator's app identifier. Obfuscator decodes nothing.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Triglav.Tests")]

namespace UnityEngine.Purchasing
{
    using System;
    using System.Collections.Generic;

    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseFailureReason { ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider { }
    public interface IPurchasingModule { }
    public interface IStoreConfiguration { }
    public interface IGooglePlayConfiguration : IStoreConfiguration { void SetPublicKey(string key); }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder : IGooglePlayConfiguration
    {
        internal readonly List<Product> m_Products = new List<Product>();
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        /// <summary>Only Google Play's configuration; its key is not used (no store signatures here).</summary>
        public T Configure<T>() where T : IStoreConfiguration { return (T)(object)this; }
        public void SetPublicKey(string key) { }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            m_Products.Add(new Product { definition = new ProductDefinition { id = id, type = type } });
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        /// <summary>A placeholder price: no store reports real ones here.</summary>
        public string localizedPriceString { get { return "$0.99"; } }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal List<Product> m_Products;
        /// <summary>Null for an id that was not added to the builder.</summary>
        public Product WithID(string id) { return m_Products.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public static class UnityPurchasing
    {
        static bool s_PaidForTests;

        /// <summary>TESTS ONLY: the store pays (true) or answers unpaid (false, the start state).</summary>
        internal static void SetPaidForTests(bool paid) { s_PaidForTests = paid; }

        /// <summary>Answers at once with a controller holding the builder's products.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreController controller = new StoreController { m_Listener = listener };
            controller.products.m_Products = builder.m_Products;
            listener.OnInitialized(controller, controller);
        }

        sealed class StoreController : IStoreController, IExtensionProvider
        {
            internal IStoreListener m_Listener;
            readonly HashSet<string> m_Pending = new HashSet<string>();
            public ProductCollection products { get; } = new ProductCollection();

            /// <summary>Answers before returning: unpaid, or (tests) a paid purchase with an issued receipt.</summary>
            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                if (product == null || m_Pending.Contains(productId))
                {
                    m_Listener.OnPurchaseFailed(product ?? new Product { definition = new ProductDefinition { id = productId } },
                        product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.ExistingPurchasePending);
                    return;
                }
                if (!s_PaidForTests)
                {
                    Debug.Log("IAP stand-in: no store here, purchase of " + productId + " answered unpaid");
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.transactionID = "standin." + Guid.NewGuid().ToString("N");
                product.receipt = Security.CrossPlatformValidator.issue(product, Application.identifier);
                if (m_Listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product }) == PurchaseProcessingResult.Pending)
                {
                    m_Pending.Add(productId);
                }
            }

            public void ConfirmPendingPurchase(Product product) { m_Pending.Remove(product.definition.id); }
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    using System;
    using System.Collections.Generic;

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        string transactionID { get; }
    }

    /// <summary>Decodes nothing: the tangle data stays as it is; the bytes come back unchanged.</summary>
    public static class Obfuscator
    {
        public static byte[] DeObfuscate(byte[] data, int[] order, int key) { return (byte[])data.Clone(); }
    }

    /// <summary>Accepts only receipts the stand-in store issued for appBundleId; the keys are not used.</summary>
    public class CrossPlatformValidator
    {
        sealed class Receipt : IPurchaseReceipt
        {
            public string productID { get; set; }
            public string transactionID { get; set; }
            public string appId;
        }

        static readonly Dictionary<string, Receipt> s_Issued = new Dictionary<string, Receipt>();
        readonly string m_AppBundleId;

        internal static void reset() { s_Issued.Clear(); }

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { m_AppBundleId = appBundleId; }

        internal static string issue(Product product, string appId)
        {
            string receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + Guid.NewGuid().ToString("N") + "\"}";
            s_Issued[receipt] = new Receipt { productID = product.definition.id, transactionID = product.transactionID, appId = appId };
            return receipt;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            if (unityIAPReceipt == null || !s_Issued.TryGetValue(unityIAPReceipt, out Receipt r)) throw new IAPSecurityException("Receipt was not issued by this store");
            if (r.appId != m_AppBundleId) throw new IAPSecurityException("Receipt was issued for another app identifier");
            return new IPurchaseReceipt[] { r };
        }
    }
}
