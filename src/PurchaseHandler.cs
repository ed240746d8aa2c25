/*
 * Wraps Unity IAP: it registers the coin packs and the fpp pack, starts store initialization once,
 * and publishes each product's localized price to GameData under a display ID with c upper-cased
 * and fpp written as FPP. BuyProduct maps a display ID back to the store ID and allows only one
 * purchase at a time through the static isBusy flag. It keeps the caller's callbacks in static
 * fields until the store reports back through the IStoreListener methods. The store state is
 * static, so it outlives this component.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using System;


public class PurchaseHandler : MonoBehaviour, IStoreListener
{
    public static PurchaseHandler instance = null;

    private static IStoreController storeController;
    private static IExtensionProvider storeExtensionProvider;

    /// <summary>
    /// BuyProduct sets these callbacks for the one purchase in flight, and the success callback is
    /// cleared after it fires or when a purchase fails.
    /// </summary>
    private static Action<string> successCallBack;
    private static Action<string> failCallBack;

    private bool restoreTransactionsSuccessful = false;

    /// <summary>
    /// isBusy blocks a new BuyProduct or RestoreTransactions call and is cleared in ProcessPurchase
    /// and OnPurchaseFailed.
    /// </summary>
    private static bool isBusy = false;
    private bool waitingOnNetworkResult;
    private bool wrotePriceIDs;

    private float timeBetweenProductRequests = 10f;
    private float timeSinceLastProductIDRequest = 0f;

    #region StoreIds

    /// <summary>
    /// Maps each store ID to its Unity IAP product type: the coin packs are consumable and can be
    /// bought repeatedly, while fpp is non-consumable.
    /// </summary>
    public Dictionary<string, ProductType> productIDs { get; private set; }

    #endregion

    private void Awake()
    {
        instance = this;

        productIDs = new Dictionary<string, ProductType>();

        productIDs.Add("coin_800", ProductType.Consumable);
        productIDs.Add("coins_5000", ProductType.Consumable);
        productIDs.Add("coins_12000", ProductType.Consumable);
        productIDs.Add("coins_25000", ProductType.Consumable);
        productIDs.Add("coins_65000", ProductType.Consumable);

        #region Tennis_Categories_Packs

        productIDs.Add("fpp", ProductType.NonConsumable);

        #endregion

        InitProducts();
    }

    public void InitProducts()
    {
        // If a controller already exists, for example from an earlier instance, nothing happens;
        // otherwise initialization runs asynchronously and ends in OnInitialized or
        // OnInitializeFailed.
        if (storeController == null)
        {
            if (IsInitialized())
            {
                return;
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            foreach (KeyValuePair<string, ProductType> keyPair in productIDs)
            {
                builder.AddProduct(keyPair.Key, keyPair.Value);
            }

            UnityPurchasing.Initialize(this, builder);
        }

    }

    public static bool IsInitialized()
    {
        // This is always false in the editor, so purchases there fail with "Store not
        // initialized!" and prices read as 0.
        return !Application.isEditor && storeController != null && storeExtensionProvider != null;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("Store Failed to Init. Reason: " + error);
        // Every product's price is set to "Unavailable" under the same display ID that
        // OnInitialized would use; for example, coins_5000 becomes Coins_5000.
        foreach (KeyValuePair<string, ProductType> keyPair in productIDs)
        {
            string internalId = keyPair.Key;
            if (internalId.StartsWith("c"))
            {
                internalId = internalId.Replace("c", "C");
            }
            internalId = internalId.Replace("fpp", "FPP");
            GameData.SetIAPPrice(internalId, "Unavailable");
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        string productId = e.purchasedProduct.definition.id;

        // Only purchases started through BuyProduct carry a success callback; a purchase without
        // one is handled only if its ID contains FPP.
        if (successCallBack != null)
        {
            successCallBack(productId);

            var price = GetCostDecimal(productId).ToString();
            var currency = GetCurrencyCode(productId);

            TenjinHandler.ValidateRecipt(e.purchasedProduct);
            // The callback is cleared so that a later purchase made without one does not reuse it.
            successCallBack = null;
        }
        else if (productId.ToUpper().Contains("FPP"))
        {
            // This is for when we buy the tennis first person point pack as its not a lobby purchase, does not go through iap menu lobby manager
            GameData.FppPurchaseComplete();
            ModeSelect_CharacterDisplay.instance.Refresh();
            AudioController.Play("UI_Purchase");
        }

        isBusy = false;
        // Complete tells Unity IAP the purchase is finished, so it is not delivered again, even
        // when neither branch above handled it.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        if (failCallBack != null)
        {
            failCallBack(p.ToString());
        }

        isBusy = false;

        successCallBack = null;

        Debug.LogError("Purchase Failed for " + i.transactionID + ". Reason: " + p);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        storeExtensionProvider = extensions;
        var all = storeController.products.all;
        Debug.Log("Initilized!");

        for (int i = 0; i < all.Length; i++)
        {
            // localization change, the C characters are being lowercased at the IapBirdProductEntry level when we look up by internal object name
            string internalId = all[i].definition.id;
            // coin_800 becomes Coin_800 and fpp becomes FPP, while the price is still looked up
            // with the store's own ID.
            if (internalId.StartsWith("c"))
            {
                internalId = internalId.Replace("c", "C");
            }
            internalId = internalId.Replace("fpp", "FPP");
           
            GameData.SetIAPPrice(internalId, GetCostDecimal(all[i].definition.id).ToString());
        }
    }

    public static void BuyProduct(string productIdBase, Action<string> callbackSuccess, Action<string> callbackFailed)
    {
        // localization change, the C characters are being lowercased at the IapBirdProductEntry level when we look up by internal object name
        string productId = productIdBase;
        // This reverses the OnInitialized mapping, so Coins_5000 becomes coins_5000 and FPP
        // becomes fpp, which lets the store lookup find the product.
        if (productId.StartsWith("C"))
        {
            productId = productId.Replace("C", "c");
        }
        productId = productId.Replace("FPP", "fpp");
        Debug.Log("Buy Product Function");
        // A busy rejection returns without calling either callback.
        if (isBusy)
        {
            Debug.Log("IAP manager is busy - failed to purchase: " + productId);
            return;
        }


        bool initialized = IsInitialized();

        if (initialized)
        {
            Product currentProduct = storeController.products.WithID(productId);
            // Callbacks and isBusy are set only once the product is found and available, so a
            // failed lookup leaves any purchase in flight untouched and reports through
            // callbackFailed directly.
            if (currentProduct != null && currentProduct.availableToPurchase)
            {
                successCallBack = callbackSuccess;
                failCallBack = callbackFailed;
                isBusy = true;
                storeController.InitiatePurchase(currentProduct);
            }
            else
            {
                callbackFailed("Product purchase not sent. Product unavailable");
                Debug.Log("Product purchase not sent. Product unavailable: " + productId);
            }
        }
        else
        {
            callbackFailed("Store not initialized!");
            Debug.Log("Store not initialized!");
        }
    }

    public static void RestoreTransactions()
    {
        Debug.Log("RestorePurchases Started");

        if (isBusy)
        {
            Debug.Log("RestorePurchases Is Busy");
            return;
        }

        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. In App Purchasing has not been initialized");
            return;
        }

        // On platforms other than iOS and macOS, the method ends without changing any state.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
        {

            isBusy = true;

            Debug.Log("RestorePurchases started ...");

            // Clearing the callback means any purchase that reaches ProcessPurchase afterwards
            // takes the no-callback path.
            successCallBack = null;
        }
    }

    /// <summary>
    /// Returns 0.00 when the store is not initialized or the product or its metadata is missing.
    /// </summary>
    public static decimal GetCostDecimal(string productId)
    {
        if (IsInitialized())
        {
            Product currentProduct = storeController.products.WithID(productId);

            if (currentProduct != null && currentProduct.metadata != null)
            {
                return currentProduct.metadata.localizedPrice;
            }
        }

        return 0.00m;
    }

    public static string GetCurrencyCode(string productId)
    {
        if (!IsInitialized())
        {
            return string.Empty;
        }
        Product currentProduct = storeController.products.WithID(productId);
        if (currentProduct != null)
        {
            return currentProduct.metadata.isoCurrencyCode;
        }
        return string.Empty;

    }
}
