// Stand-in for Unity IAP's store (UnityEngine.Purchasing.UnityPurchasing and the interfaces its listener gets): initializes with the configured products, and every purchase ends unpaid (declined) unless a test has called ApproveNextPurchase.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined,
    }

    public enum PurchaseProcessingResult
    {
        Complete,
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);
    }

    public class ProductCollection
    {
        private readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();

        internal ProductCollection(IEnumerable<Product> products)
        {
            foreach (var product in products)
                byId[product.definition.storeSpecificId] = product;
        }

        public Product WithID(string id)
        {
            Product product;
            return id != null && byId.TryGetValue(id, out product) ? product : null;
        }
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// Ignores the type and leaves the price empty and zero; Unity IAP takes prices from the
        /// store.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new Product(new ProductDefinition(id), new ProductMetadata(string.Empty, 0m, string.Empty)));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        private static bool approveNext;

        /// <summary>
        /// Calls OnInitialized at once with the builder's products; Unity IAP reports
        /// initialization later and can fail.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            listener.OnInitialized(new StoreController(listener, builder.products), new ExtensionProvider());
        }

        /// <summary>Stand-in only, for a test: the next purchase is paid instead of declined.</summary>
        public static void ApproveNextPurchase()
        {
            approveNext = true;
        }

        private sealed class ExtensionProvider : IExtensionProvider
        {
        }

        private sealed class StoreController : IStoreController
        {
            private readonly IStoreListener listener;

            public ProductCollection products { get; }

            public StoreController(IStoreListener listener, IEnumerable<Product> products)
            {
                this.listener = listener;
                this.products = new ProductCollection(products);
            }

            public void InitiatePurchase(Product product)
            {
                // Answers the listener before returning and ignores what ProcessPurchase returns;
                // Unity IAP answers later and redelivers a Pending purchase.
                if (approveNext)
                {
                    approveNext = false;
                    Debug.Log("[Store] " + product.definition.storeSpecificId + " paid (approved by a test)");
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                    return;
                }
                Debug.Log("[Store] " + product.definition.storeSpecificId + " not paid: payment declined");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}
