/*
 * Wraps Unity IAP for the premium packs: Start registers each pack ID from GameManager as a
 * non-consumable product and begins the asynchronous store initialization, and OnInitialized
 * stores the controller and reports packs that already have receipts back to GameManager. Buy and
 * restore requests keep one pending callback in buyCallback. ProcessPurchase answers it with
 * success, while OnPurchaseFailed or the end of a restore answers it with failure, and each clears
 * it afterwards. Buying or restoring before initialization has finished fails at once with "Not
 * initialized".
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour, IStoreListener
{
    public delegate void PurchaseResult(bool success, string message);

    public static Purchaser Singleton;

    /// <summary>
    /// Static, so the store setup outlives this component and a later instance's Start skips
    /// reinitializing.
    /// </summary>
    private static IStoreController storeController;
    private static IExtensionProvider storeExtensionProvider;

    private string[] packIDs;
    /// <summary>
    /// Only one request can be pending; a new buy or restore replaces the earlier callback.
    /// </summary>
    private static PurchaseResult buyCallback;
    private PurchaseResult restoreCallback;

    private void Awake()
    {
        Singleton = this;
    }

    private void Start()
    {
        packIDs = GameManager.Singleton.PremiumPacks;
        if (storeController == null)
        {
            InitializePurchasing();
        }
    }

    private void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (var productID in packIDs)
        {
            Debug.Log("productID " + productID);
            // The same pack ID is used on the Apple store and its lowercase form on Google Play,
            // e.g. "Pack01" becomes "pack01".
            builder.AddProduct(productID, ProductType.NonConsumable, new IDs
            {
                {productID, AppleAppStore.Name },
                {productID.ToLower(), GooglePlay.Name }
            });
        }

        // Finishes later through OnInitialized or OnInitializeFailed on this listener.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return storeController != null && storeExtensionProvider != null;
    }

    public void BuyPack(int packIndex)
    {
        // Buys without reporting the result, using an empty callback.
        BuyPack(packIndex, delegate (bool success, string message) {});
    }

    public void BuyPack(int packIndex, PurchaseResult callback)
    {
        // The index must lie in 0..packIDs.Length-1; outside that range the callback gets a
        // localized error and no store call is made.
        if (packIndex < 0 || packIndex >= packIDs.Length)
        {
            callback(false, Localizer.Singleton.GetString("InvalidPackID"));
            return;
        }

        BuyPack(packIDs[packIndex], callback);
    }

    public void BuyPack(string packID, PurchaseResult callback)
    {
        if (!IsInitialized())
        {
            callback(false, "Not initialized");
            return;
        }

        var product = storeController.products.WithID(packID);

        // Unknown or unavailable products fail right away without touching buyCallback.
        if (product != null && product.availableToPurchase)
        {
            buyCallback = callback;
            Debug.LogFormat("Purchasing asynchronously: {0}", product.definition.id);
            storeController.InitiatePurchase(product);
        }
        else
        {
            callback(false, "No products");
        }
    }

    public void RestorePurchases(PurchaseResult callback)
    {
        if (!IsInitialized())
        {
            callback(false, "Not initialized");
            return;
        }

        buyCallback = callback;

        var apple = storeExtensionProvider.GetExtension<IAppleExtensions>();
        // If ProcessPurchase has not already answered and cleared buyCallback by the time the
        // restore finishes, the request is reported as failed with NothingRestored.
        apple.RestoreTransactions((result) => {
            if (buyCallback != null)
            {
                buyCallback(false, "NothingRestored");
                buyCallback = null;
            }
        });
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        storeExtensionProvider = extensions;

        foreach (var product in storeController.products.all)
        {
            Debug.Log("Initalized product " + product.metadata.localizedPriceString);
            // A receipt means the pack is already owned, so ownership is re-registered with
            // GameManager on every startup.
            if (product.hasReceipt)
            {
                GameManager.Singleton.AddBoughtPack(product.definition.id);
            }
        }
    }

    public string GetProductPriceString(string packID)
    {
        if (!IsInitialized())
        {
            // Returns an empty string both before initialization and for unknown IDs.
            return string.Empty;
        }

        var product = storeController.products.WithID(packID);
        if (product != null)
        {
            return product.metadata.localizedPriceString;
        }
        return string.Empty;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Only logs; the controller stays null, so later requests keep failing with "Not
        // initialized".
        Debug.Log("Initialize Failed " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.LogFormat("Bought pack {0}", args.purchasedProduct.definition.id);

        if (buyCallback != null)
        {
            buyCallback(true, string.Empty);
            buyCallback = null;
        }

        GameManager.Singleton.AddBoughtPack(args.purchasedProduct.definition.id);

        // Complete tells the store the purchase is fully handled, since the pack has been recorded
        // above.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        string errorString = string.Empty;

        // Duplicate and declined get localized text; the other listed reasons get fixed English
        // text plus the reason name, and any other value gets the localized retry message.
        switch (failureReason)
        {
            case PurchaseFailureReason.DuplicateTransaction:
                errorString = Localizer.Singleton.GetString("PurchaseDuplicate");
                break;
            case PurchaseFailureReason.PaymentDeclined:
                errorString = Localizer.Singleton.GetString("PurchaseDeclined");
                break;
            case PurchaseFailureReason.PurchasingUnavailable:
                errorString = "Purchasing Unavailable " + failureReason;
                break;
            case PurchaseFailureReason.ExistingPurchasePending:
                errorString = "Existing Purchasing Pending " + failureReason;
                break;
            case PurchaseFailureReason.ProductUnavailable:
                errorString = "Product Unavailable " + failureReason;
                break;
            case PurchaseFailureReason.SignatureInvalid:
                errorString = "Signature Invalid " + failureReason;
                break;
            case PurchaseFailureReason.UserCancelled:
                errorString = "User Cancelled " + failureReason;
                break;
            case PurchaseFailureReason.Unknown:
                errorString = "Unknown Reason " + failureReason;
                break;
            default:
                errorString = Localizer.Singleton.GetString("PurchaseTryAgain");
                break;
        }
        
        if (buyCallback != null)
        {
            buyCallback(false, errorString);
            buyCallback = null;
        }
    }
}
