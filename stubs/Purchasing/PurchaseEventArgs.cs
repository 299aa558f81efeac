// Stand-in for Unity IAP's product data (UnityEngine.Purchasing.Product, ProductDefinition, ProductMetadata, PurchaseEventArgs): plain data; the stand-in store knows no prices.
namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Only Consumable is defined here; Unity IAP also has NonConsumable and Subscription.
    /// </summary>
    public enum ProductType
    {
        Consumable,
    }

    public class ProductDefinition
    {
        public string storeSpecificId { get; }

        public ProductDefinition(string storeSpecificId)
        {
            this.storeSpecificId = storeSpecificId;
        }
    }

    /// <summary>
    /// Carries only price and currency; Unity IAP's metadata also has a localized title and
    /// description.
    /// </summary>
    public class ProductMetadata
    {
        public string localizedPriceString { get; }

        public decimal localizedPrice { get; }

        public string isoCurrencyCode { get; }

        public ProductMetadata(string localizedPriceString, decimal localizedPrice, string isoCurrencyCode)
        {
            this.localizedPriceString = localizedPriceString;
            this.localizedPrice = localizedPrice;
            this.isoCurrencyCode = isoCurrencyCode;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }

        public ProductMetadata metadata { get; }

        public bool availableToPurchase { get; }

        public Product(ProductDefinition definition, ProductMetadata metadata, bool availableToPurchase = true)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.availableToPurchase = availableToPurchase;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }
}
