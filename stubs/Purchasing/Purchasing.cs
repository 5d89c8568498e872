// Stand-in for Unity Purchasing's store controller, products and their store metadata.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Unity's interface also has purchase methods; this keeps only products.
    /// </summary>
    public interface IStoreController
    {
        ProductCollection products { get; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        public string isoCurrencyCode { get; }
        public ProductMetadata(string localizedPriceString, string isoCurrencyCode)
        {
            this.localizedPriceString = localizedPriceString;
            this.isoCurrencyCode = isoCurrencyCode;
        }
    }

    public class Product
    {
        internal readonly string id;
        public ProductMetadata metadata { get; }
        internal Product(string id, ProductMetadata metadata) { this.id = id; this.metadata = metadata; }
    }

    public class ProductCollection
    {
        readonly List<Product> all;
        internal ProductCollection(List<Product> all) { this.all = all; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.id == id);
    }
}
