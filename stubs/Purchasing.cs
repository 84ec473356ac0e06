// Stand-in for the Unity store package (UnityEngine.Purchasing): a store that answers unpaid. It
// reports the configured products without receipts, declines every purchase and restores nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing;

public enum ProductType { Consumable, NonConsumable, Subscription }
public enum PurchaseProcessingResult { Complete, Pending }
public enum PurchaseFailureReason
{
    PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
    UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
}
public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

public interface IStoreListener
{
    void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    void OnInitializeFailed(InitializationFailureReason error);
    PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
}

public interface IStoreController
{
    ProductCollection products { get; }
    void InitiatePurchase(Product product);
}

public interface IStoreExtension { }
public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
public interface IPurchasingModule { }

public static class AppleAppStore { public const string Name = "AppleAppStore"; }
public static class GooglePlay { public const string Name = "GooglePlay"; }

/// <summary>Store-specific product IDs: { { id, store }, ... }.</summary>
public class IDs : IEnumerable<KeyValuePair<string, string>>
{
    private readonly Dictionary<string, string> ids = new Dictionary<string, string>();
    public void Add(string id, string store) => ids[store] = id;
    public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => ids.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public class StandardPurchasingModule : IPurchasingModule
{
    public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
}

public class ConfigurationBuilder
{
    internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

    /// <summary>
    /// The module argument is ignored; every call gives a new empty builder.
    /// </summary>
    public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

    /// <summary>
    /// The store-specific IDs are dropped, so a product keeps only its general id. Unity IAP
    /// records them per store.
    /// </summary>
    public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
    {
        definitions.Add(new ProductDefinition(id, type));
        return this;
    }
}

public class ProductDefinition
{
    public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    public string id { get; private set; }
    public ProductType type { get; private set; }
}

public class ProductMetadata
{
    /// <summary>No price is invented: empty unless a test sets UnityPurchasing.PriceString.</summary>
    public string localizedPriceString => UnityPurchasing.PriceString ?? string.Empty;
}

public class Product
{
    internal Product(ProductDefinition definition) => this.definition = definition;
    public ProductDefinition definition { get; private set; }
    public ProductMetadata metadata { get; } = new ProductMetadata();
    /// <summary>
    /// Always true here, whatever a real store would report.
    /// </summary>
    public bool availableToPurchase => true;
    public bool hasReceipt { get; internal set; }
}

public class ProductCollection
{
    internal ProductCollection(Product[] all) => this.all = all;
    public Product[] all { get; private set; }
    public Product WithID(string id) => Array.Find(all, p => p.definition.id == id);
}

public class PurchaseEventArgs
{
    internal PurchaseEventArgs(Product purchasedProduct) => this.purchasedProduct = purchasedProduct;
    public Product purchasedProduct { get; private set; }
}

public static class UnityPurchasing
{
    /// <summary>TEST-ONLY switch: when true, InitiatePurchase gives the product a receipt and calls
    /// ProcessPurchase instead of failing with PaymentDeclined. Never set by the game or host.</summary>
    public static bool ApprovePurchases;

    /// <summary>TEST-ONLY switch: the localizedPriceString every product reports ("" by default).</summary>
    public static string PriceString = string.Empty;

    /// <summary>Calls back OnInitialized right away with the configured products, none with a receipt.</summary>
    public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
    {
        Store store = new Store(listener, builder.definitions.ConvertAll(d => new Product(d)).ToArray());
        listener.OnInitialized(store, store);
    }

    private sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener listener;

        public Store(IStoreListener listener, Product[] products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        public ProductCollection products { get; private set; }

        /// <summary>Answers on the next frame, as a store answers later.</summary>
        public void InitiatePurchase(Product product)
        {
            bool approved = ApprovePurchases;
            Engine.nextFrame.Add(() =>
            {
                if (!approved)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.hasReceipt = true;
                // The returned result is ignored, so Pending leaves nothing pending. In Unity IAP
                // such a purchase stays pending and is delivered again.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        public T GetExtension<T>() where T : IStoreExtension => this is T extension ? extension : default(T);

        /// <summary>
        /// Reports success at once and calls ProcessPurchase for no earlier purchase.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback) => callback(true);
    }
}
