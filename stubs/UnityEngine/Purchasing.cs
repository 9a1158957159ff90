// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Security) and the app stores
// behind it (Google Play, App Store). Neither can be had outside Unity, so nothing here takes money.
// The purchase checks stay in force: the store initializes and answers EVERY purchase unpaid
// (IStoreListener.OnPurchaseFailed, PurchaseFailureReason.PaymentDeclined). Only a test's own call to
// the internal UnityPurchasing.SetPaidForTests(true) makes it pay; no setting, environment variable or
// start option can. When paying, it issues a receipt and a transaction id, and CrossPlatformValidator
// accepts only receipts this process issued for the validator's app identifier. Obfuscator decodes
// nothing. Only the members the game calls, with Unity's names.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Triglav.Tests")]

namespace UnityEngine.Purchasing
{
    using System;
    using System.Collections.Generic;

    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseFailureReason
    {
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        Unknown
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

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

    /// <summary>No store extensions exist here.</summary>
    public interface IExtensionProvider
    {
    }

    public interface IPurchasingModule
    {
    }

    public interface IStoreConfiguration
    {
    }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();
        StandardPurchasingModule() { }
        public static StandardPurchasingModule Instance() { return s_Instance; }
    }

    public class ConfigurationBuilder
    {
        sealed class GooglePlayConfiguration : IGooglePlayConfiguration
        {
            public string publicKey;
            /// <summary>Kept only; there is no Google Play here to check signatures with it.</summary>
            public void SetPublicKey(string key) { publicKey = key; }
        }

        readonly GooglePlayConfiguration m_GooglePlay = new GooglePlayConfiguration();
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            if (first == null) throw new ArgumentNullException(nameof(first));
            return new ConfigurationBuilder();
        }

        public T Configure<T>() where T : IStoreConfiguration
        {
            if (m_GooglePlay is T config) return config;
            throw new ArgumentException("No binding for configuration type " + typeof(T));
        }

        /// <summary>Adding an id again replaces its type, as one product per id.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (string.IsNullOrEmpty(id)) throw new ArgumentException("Product id must not be empty", nameof(id));
            for (int i = 0; i < definitions.Count; i++)
            {
                if (string.Equals(definitions[i].id, id, StringComparison.Ordinal))
                {
                    definitions[i] = new ProductDefinition(id, type);
                    return this;
                }
            }
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }
        internal ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        internal ProductMetadata(string localizedPriceString) { this.localizedPriceString = localizedPriceString; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }
    }

    public class ProductCollection
    {
        readonly Dictionary<string, Product> m_ById = new Dictionary<string, Product>(StringComparer.Ordinal);
        internal ProductCollection(IEnumerable<Product> products)
        {
            foreach (Product p in products) m_ById[p.definition.id] = p;
        }
        /// <summary>Null for an id that was not added to the builder.</summary>
        public Product WithID(string id)
        {
            Product p;
            return id != null && m_ById.TryGetValue(id, out p) ? p : null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public static class UnityPurchasing
    {
        /// <summary>The placeholder price every product shows; no store reports real prices here.</summary>
        internal const string placeholderPrice = "$0.99";

        static volatile bool s_PaidForTests;

        /// <summary>
        /// TEST ONLY. Switches the stand-in store between answering every purchase unpaid (false, the
        /// start state) and paying with a receipt it issues (true). Internal: only this assembly and
        /// the test project (InternalsVisibleTo "Triglav.Tests") can call it.
        /// </summary>
        internal static void SetPaidForTests(bool paid) { s_PaidForTests = paid; }
        internal static bool paidForTests { get { return s_PaidForTests; } }

        /// <summary>
        /// Answers at once: OnInitialized with a new controller holding the builder's products, or
        /// OnInitializeFailed(NoProductsAvailable) when none were added.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null) throw new ArgumentNullException(nameof(listener));
            if (builder == null) throw new ArgumentNullException(nameof(builder));
            if (builder.definitions.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var controller = new StandInStoreController(listener, builder.definitions);
            listener.OnInitialized(controller, controller);
        }

        sealed class StandInStoreController : IStoreController, IExtensionProvider
        {
            readonly IStoreListener m_Listener;
            readonly ProductCollection m_Products;
            // Product ids whose paid purchase was answered Pending and not yet confirmed.
            readonly HashSet<string> m_Pending = new HashSet<string>(StringComparer.Ordinal);
            bool m_InProgress;

            public StandInStoreController(IStoreListener listener, List<ProductDefinition> definitions)
            {
                m_Listener = listener;
                var list = new List<Product>();
                foreach (ProductDefinition d in definitions)
                    list.Add(new Product(d, new ProductMetadata(placeholderPrice)));
                m_Products = new ProductCollection(list);
            }

            public ProductCollection products { get { return m_Products; } }

            /// <summary>Answers synchronously, before returning.</summary>
            public void InitiatePurchase(string productId)
            {
                Product product = m_Products.WithID(productId);
                if (product == null)
                {
                    Debug.LogWarning("IAP stand-in: unable to purchase unknown product with id: " + productId);
                    m_Listener.OnPurchaseFailed(new Product(new ProductDefinition(productId ?? string.Empty, ProductType.Consumable),
                        new ProductMetadata(string.Empty)), PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (m_InProgress || m_Pending.Contains(product.definition.id))
                {
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                    return;
                }
                if (!s_PaidForTests)
                {
                    Debug.Log("IAP stand-in: no store here, purchase of " + productId + " answered unpaid");
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }

                m_InProgress = true;
                try
                {
                    string transactionId = "standin." + Guid.NewGuid().ToString("N");
                    product.transactionID = transactionId;
                    product.receipt = Security.StandInReceipts.Issue(product.definition.id, transactionId,
                        Application.identifier, DateTime.UtcNow);
                    PurchaseProcessingResult result = m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
                    if (result == PurchaseProcessingResult.Pending)
                        m_Pending.Add(product.definition.id);
                }
                finally
                {
                    m_InProgress = false;
                }
            }

            public void ConfirmPendingPurchase(Product product)
            {
                if (product == null)
                {
                    Debug.Log("IAP stand-in: unable to confirm purchase with null Product");
                    return;
                }
                if (string.IsNullOrEmpty(product.transactionID))
                {
                    Debug.Log("IAP stand-in: unable to confirm purchase; Product has missing or empty transactionID");
                    return;
                }
                m_Pending.Remove(product.definition.id);
            }
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    using System;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.Json;

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    sealed class StandInPurchaseReceipt : IPurchaseReceipt
    {
        public string transactionID { get; set; }
        public string productID { get; set; }
        public DateTime purchaseDate { get; set; }
    }

    /// <summary>
    /// Decodes nothing: the tangle data stays as it is in the source. A copy of the bytes is returned
    /// unchanged (order and key are ignored); the stand-in validator does not use them.
    /// </summary>
    public static class Obfuscator
    {
        public static byte[] DeObfuscate(byte[] data, int[] order, int key)
        {
            return data == null ? new byte[0] : (byte[])data.Clone();
        }
    }

    /// <summary>
    /// Accepts only receipts the stand-in store issued in this process for appBundleId; the Google
    /// and Apple keys are not used (there are no store signatures here). Anything else throws
    /// IAPSecurityException.
    /// </summary>
    public class CrossPlatformValidator
    {
        readonly string m_AppBundleId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            m_AppBundleId = appBundleId;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            StandInReceipts.Verified r = StandInReceipts.Verify(unityIAPReceipt);
            if (!string.Equals(r.appId, m_AppBundleId, StringComparison.Ordinal))
                throw new IAPSecurityException("Receipt was issued for another app identifier");
            return new IPurchaseReceipt[] { r.receipt };
        }
    }

    /// <summary>
    /// Receipts are Unity-shaped JSON, {"Store":"StandInStore","TransactionID":...,"Payload":...}.
    /// The payload is base64 of a JSON record (product id, transaction id, app identifier, purchase
    /// date), a '.', and base64 of its HMAC-SHA256 under a random secret made once per process and
    /// never stored or shown. Only this process can make a payload that verifies.
    /// </summary>
    static class StandInReceipts
    {
        const string storeName = "StandInStore";
        static readonly byte[] s_Secret = RandomNumberGenerator.GetBytes(32);

        sealed class Record
        {
            public string productId { get; set; }
            public string transactionId { get; set; }
            public string appId { get; set; }
            public long purchaseDateTicks { get; set; }
        }

        internal struct Verified
        {
            public StandInPurchaseReceipt receipt;
            public string appId;
        }

        static byte[] mac(byte[] body)
        {
            using (var h = new HMACSHA256(s_Secret)) return h.ComputeHash(body);
        }

        internal static string Issue(string productId, string transactionId, string appId, DateTime purchaseDateUtc)
        {
            byte[] body = JsonSerializer.SerializeToUtf8Bytes(new Record
            {
                productId = productId,
                transactionId = transactionId,
                appId = appId,
                purchaseDateTicks = purchaseDateUtc.Ticks
            });
            string payload = Convert.ToBase64String(body) + "." + Convert.ToBase64String(mac(body));
            return JsonSerializer.Serialize(new { Store = storeName, TransactionID = transactionId, Payload = payload });
        }

        internal static Verified Verify(string receipt)
        {
            if (string.IsNullOrEmpty(receipt)) throw new IAPSecurityException("Empty receipt");
            try
            {
                string store, outerTransactionId, payload;
                using (JsonDocument doc = JsonDocument.Parse(receipt))
                {
                    JsonElement root = doc.RootElement;
                    store = root.GetProperty("Store").GetString();
                    outerTransactionId = root.GetProperty("TransactionID").GetString();
                    payload = root.GetProperty("Payload").GetString();
                }
                if (!string.Equals(store, storeName, StringComparison.Ordinal) || payload == null)
                    throw new IAPSecurityException("Receipt was not issued by this store");
                int dot = payload.IndexOf('.');
                if (dot <= 0) throw new IAPSecurityException("Malformed receipt payload");
                byte[] body = Convert.FromBase64String(payload.Substring(0, dot));
                byte[] sig = Convert.FromBase64String(payload.Substring(dot + 1));
                if (!CryptographicOperations.FixedTimeEquals(sig, mac(body)))
                    throw new IAPSecurityException("Receipt signature is invalid");
                Record rec = JsonSerializer.Deserialize<Record>(body);
                if (rec == null || string.IsNullOrEmpty(rec.productId) || string.IsNullOrEmpty(rec.transactionId)
                    || !string.Equals(rec.transactionId, outerTransactionId, StringComparison.Ordinal))
                    throw new IAPSecurityException("Receipt contents do not match");
                return new Verified
                {
                    appId = rec.appId,
                    receipt = new StandInPurchaseReceipt
                    {
                        productID = rec.productId,
                        transactionID = rec.transactionId,
                        purchaseDate = new DateTime(rec.purchaseDateTicks, DateTimeKind.Utc)
                    }
                };
            }
            catch (IAPSecurityException) { throw; }
            catch (Exception e)
            {
                throw new IAPSecurityException("Malformed receipt: " + e.Message);
            }
        }
    }
}
