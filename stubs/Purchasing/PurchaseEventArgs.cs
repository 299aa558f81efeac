// Stand-in for Unity IAP's purchase data (UnityEngine.Purchasing.PurchaseEventArgs, Product): plain data; the stand-in sells nothing, so only a test builds one.
namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public string storeSpecificId { get; }

        public ProductDefinition(string storeSpecificId)
        {
            this.storeSpecificId = storeSpecificId;
        }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; }

        public string isoCurrencyCode { get; }

        public ProductMetadata(decimal localizedPrice, string isoCurrencyCode)
        {
            this.localizedPrice = localizedPrice;
            this.isoCurrencyCode = isoCurrencyCode;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }

        public ProductMetadata metadata { get; }

        public Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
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
