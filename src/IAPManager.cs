/*
 * Wraps Unity IAP. The constructor registers five products and starts asynchronous initialization
 * with this object as listener. OnInitialized stores the controller that Purchase and the price
 * lookups depend on. Purchase sets a busy flag, keeps a callback and disables the UI. On Android
 * and iPhone, ProcessPurchase then posts the receipt to a server-side NCMB script. When the
 * returned product id matches, it grants shop items through save data, saves, runs the callback
 * and calls Finish, which clears the flag and restores the UI. OnPurchaseFailed also calls Finish.
 */
using System;
using System.Collections.Generic;
using NCMB;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public class IAPManager : IStoreListener
{
    /// <summary>
    /// These are store-side product ids. GetProductId maps internal ids to them, and the server's
    /// verification answer is compared against them.
    /// </summary>
    public const string IAP_ITEM_1   = "jp.co.lannotro.horuhoru.item_1";
    public const string IAP_ITEM_2   = "jp.co.lannotro.horuhoru.item_2";
    public const string IAP_ITEM_3   = "jp.co.lannotro.horuhoru.item_3";
    public const string IAP_ITEM_PACK= "jp.co.lannotro.horuhoru.item_pack";
    public const string IAP_LEVELUP  = "jp.co.lannotro.horuhoru.lvup";

    /// <summary>
    /// Shape of the Unity IAP receipt JSON. Payload carries the platform receipt, which on Google
    /// Play is itself JSON and is parsed as GooglePayload.
    /// </summary>
    [Serializable]
    public class ReceiptData
    {
        public string Store;
        public string TransactionID;
        public string Payload;
    }

    [Serializable]
    public class GooglePayload
    {
        public string json;
        public string signature;
    }

    /// <summary>
    /// The server answer may carry the id under either spelling. Both fields start as not_set, and
    /// ValidatedIAPEquals accepts a match in either one.
    /// </summary>
    [Serializable]
    public class ValidatedReceiptIAP
    {
        public string product_id = "not_set";
        public string productId = "not_set";
    }

    IStoreController     controller;
    IExtensionProvider   extensions;
    Game                 game;
    /// <summary>
    /// processing is true from Purchase until Finish, and blocks a second Purchase call meanwhile.
    /// onPurchased lives for the same span.
    /// </summary>
    bool                 processing;
    Action               onPurchased;

    public IAPManager(Game game)
    {
        this.game = game;
        this.processing = false;
        this.onPurchased = null;
        this.controller = null;
        // Each product is registered under an internal id, with the same store id on both stores.
        // The three items and the set are non-consumable; the level-up is consumable.
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(
            StandardPurchasingModule.Instance());
        // GooglePlay用の場合
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");

        builder.AddProduct("store_item_1", ProductType.NonConsumable,
            new IDs
            {
                { IAP_ITEM_1, "GooglePlay" },
                { IAP_ITEM_1, "AppleAppStore" }
            });
        builder.AddProduct("store_item_2", ProductType.NonConsumable,
            new IDs
            {
                { IAP_ITEM_2, "GooglePlay" },
                { IAP_ITEM_2, "AppleAppStore" }
            });
        builder.AddProduct("store_item_3", ProductType.NonConsumable,
            new IDs
            {
                { IAP_ITEM_3, "GooglePlay" },
                { IAP_ITEM_3, "AppleAppStore" }
            });
        builder.AddProduct("store_item_set", ProductType.NonConsumable,
            new IDs
            {
                { IAP_ITEM_PACK, "GooglePlay" },
                { IAP_ITEM_PACK, "AppleAppStore" }
            });
        builder.AddProduct("store_levelup", ProductType.Consumable,
            new IDs
            {
                { IAP_LEVELUP, "GooglePlay" },
                { IAP_LEVELUP, "AppleAppStore" },
            });

        // Initialization finishes later, in OnInitialized or OnInitializeFailed. Until then
        // controller is null: Purchase does nothing and the price lookups return their fallbacks.
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
    }

    /// <summary>
    /// Asks the App Store extension to restore earlier transactions, and only logs whether that
    /// succeeded. Any items restored this way reach the game through ProcessPurchase.
    /// </summary>
    public void RestoreIAP()
    {
        extensions.GetExtension<IAppleExtensions>()
            .RestoreTransactions(result =>
            {
                if (result)
                {
                    Debug.Log("RestoreIAP processed ok");
                }
                else
                {
                    Debug.Log("Purchasing Error: Could not restore IAP");
                }
            });
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Purchasing Error: " + error);
    }

    /// <summary>
    /// Returns Complete at once, before server verification finishes. The grant, Save, the callback
    /// and Finish all happen later, inside the script callback.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
        
        // Only Android and iPhone builds verify and grant. On any other platform the method
        // returns Complete and does nothing else.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            var receipt = JsonUtility.FromJson<ReceiptData>(e.purchasedProduct.receipt);
            string productId = GetProductId(e.purchasedProduct.definition.id);

                string scriptPathSuffix;
                string receiptString;
                string signature;

                // On iPhone the raw payload is sent as-is, with signature none. On every other
                // platform that reaches this point (Android), the payload is parsed as Google JSON
                // and split into json and signature.
                switch (Application.platform)
                {
                    case RuntimePlatform.IPhonePlayer:
                        scriptPathSuffix = "appleVerifier.js";
                        receiptString = receipt.Payload;
                        signature = "none";
                        break;
                    default:
                        GooglePayload payload = JsonUtility.FromJson<GooglePayload>(receipt.Payload);
                        scriptPathSuffix = "googleVerifier.js";
                        receiptString = payload.json;
                        signature = payload.signature;
                        break;
                }

                // The POST body carries the user id, store product id, price, currency and receipt
                // for the script. Price and currency come from store metadata, so they fall back
                // to 0 and ? or ??? when unavailable.
                var script    = new NCMBScript(scriptPathSuffix, NCMBScript.MethodType.POST);
                var option    = null as Dictionary<string,object>;
                var body      = new Dictionary<string,object>()
                {
                    { "userId"      , game.DecryptedUserId() },
                    { "productId"   , productId },
                    { "price"       , GetPrice(e.purchasedProduct.definition.id) },
                    { "currencyType", GetCurrencyType(e.purchasedProduct.definition.id) },
                    { "receipt"     , receiptString },
                    { "sig"         , signature },
                };
                // Each branch of this callback ends at Finish: a script error, a null parse result
                // and a successful answer alike.
                script.ExecuteAsync(option, body, null, (result, error) => {
                    if (error != null)
                    {
                        Debug.Log("ERROR: " + error.Message);
                    }
                    else
                    {
                        // The response bytes are decoded as UTF-8 and parsed as JSON into the
                        // answer class.
                        var jsonString = System.Text.Encoding.UTF8.GetString(result);
                        var checkResult = JsonUtility.FromJson<ValidatedReceiptIAP>(jsonString);

                        if (checkResult != null)
                        {
                            // The grant is chosen by the internal id, but it is checked against
                            // the store id that the server returned.
                            switch (e.purchasedProduct.definition.id)
                            {
                                case "store_item_1":
                                    if (ValidatedIAPEquals(checkResult, IAP_ITEM_1))
                                    {
                                        // Purchase tracking fires only when PurchaseToy returns
                                        // true for the matching shop item. The same pattern
                                        // repeats for items 2 and 3 with Shop.items[1] and [2].
                                        if (game.saveDataManager.PurchaseToy(Shop.items[0]))
                                        {
                                            game.tapjoyAgent.TrackPurchase
                                                (
                                                    e.purchasedProduct.definition.id,
                                                    GetCurrencyType(e.purchasedProduct.definition.id),
                                                    GetPrice(e.purchasedProduct.definition.id)
                                                );
                                        }
                                    }
                                    else
                                    {
                                        Debug.Log("Could not validate " + e.purchasedProduct.definition.id);
                                    }

                                    break;
                                case "store_item_2":
                                    if (ValidatedIAPEquals(checkResult, IAP_ITEM_2))
                                    {
                                        if (game.saveDataManager.PurchaseToy(Shop.items[1]))
                                        {
                                            game.tapjoyAgent.TrackPurchase
                                                (
                                                    e.purchasedProduct.definition.id,
                                                    GetCurrencyType(e.purchasedProduct.definition.id),
                                                    GetPrice(e.purchasedProduct.definition.id)
                                                );
                                        }
                                    }
                                    else
                                    {
                                        Debug.Log("Could not validate " + e.purchasedProduct.definition.id);
                                    }

                                    break;
                                case "store_item_3":
                                    if (ValidatedIAPEquals(checkResult, IAP_ITEM_3))
                                    {
                                        if (game.saveDataManager.PurchaseToy(Shop.items[2]))
                                        {
                                            game.tapjoyAgent.TrackPurchase
                                                (
                                                    e.purchasedProduct.definition.id,
                                                    GetCurrencyType(e.purchasedProduct.definition.id),
                                                    GetPrice(e.purchasedProduct.definition.id)
                                                );
                                        }
                                    }
                                    else
                                    {
                                        Debug.Log("Could not validate " + e.purchasedProduct.definition.id);
                                    }

                                    break;
                                case "store_item_set":
                                    if (ValidatedIAPEquals(checkResult, IAP_ITEM_PACK))
                                    {
                                        // The pack offers each of the first three shop items in
                                        // turn. Tracking fires once if at least one PurchaseToy
                                        // call returned true.
                                        bool completed = false;
                                        for (int i = 0; i < 3; i++)
                                        {
                                            if (game.saveDataManager.PurchaseToy(Shop.items[i]))
                                            {
                                                completed = true;
                                            }
                                        }
                                        if (completed)
                                        {
                                            game.tapjoyAgent.TrackPurchase
                                                (
                                                    e.purchasedProduct.definition.id,
                                                    GetCurrencyType(e.purchasedProduct.definition.id),
                                                    GetPrice(e.purchasedProduct.definition.id)
                                                );
                                        }
                                    }
                                    else
                                    {
                                        Debug.Log("Could not validate " + e.purchasedProduct.definition.id);
                                    }

                                    break;
                                case "store_levelup":
                                    // This branch only tracks the purchase; it grants nothing
                                    // through save data.
                                    if (ValidatedIAPEquals(checkResult, IAP_LEVELUP))
                                    {
                                        game.tapjoyAgent.TrackPurchase
                                            (
                                                e.purchasedProduct.definition.id,
                                                GetCurrencyType(e.purchasedProduct.definition.id),
                                                GetPrice(e.purchasedProduct.definition.id)
                                            );
                                    }
                                    else
                                    {
                                        Debug.Log("Could not validate " + e.purchasedProduct.definition.id);
                                    }

                                    break;
                                default:
                                    Debug.Log("Unknown product id: " + e.purchasedProduct.definition.id);
                                    break;
                            }

                            // Save and the callback run for every non-null server answer,
                            // including a validation mismatch or an unknown id.
                            game.saveDataManager.Save();

                            if (onPurchased != null)
                            {
                                Debug.Log("Execute onPurchased ()");
                                onPurchased();
                            }
                            else
                            {
                                Debug.Log("onPurchased () == null");
                            }
                        }
                        else
                        {
                            Debug.Log("ERROR. Received ValidatedIAP == null");
                        }
                    }

                    Finish();
                });
        }

        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// A match in either field counts, so one of the two may stay not_set.
    /// </summary>
    private bool ValidatedIAPEquals(ValidatedReceiptIAP iap, string productId)
    {
        return iap.product_id.Equals(productId) || iap.productId.Equals(productId);
    }

    /// <summary>
    /// A failed purchase is only logged, and Finish restores the UI and frees the busy flag.
    /// </summary>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.Log("Purchasing Error: " + p);
        Finish();
    }

    /// <summary>
    /// The call is silently ignored while another purchase is running, while the user id is empty,
    /// or before initialization. productId is the internal id, such as store_item_1, which
    /// InitiatePurchase looks up.
    /// </summary>
    public void Purchase(string productId, Action onPurchased)
    {
        if (processing || game.UserId.Equals(string.Empty) || controller == null) { return; }

        processing = true;
        this.onPurchased = onPurchased;
        // The UI stays disabled until Finish turns it back on.
        game.ui.SetActive(false);
        Debug.Log("Purchase: " + productId);
        controller.InitiatePurchase(productId);
    }

    public bool StillProcessing()
    {
        return processing;
    }

    /// <summary>
    /// Clears the callback before the next purchase can store a new one, and turns the UI back on.
    /// </summary>
    public void Finish()
    {
        this.onPurchased = null;
        this.processing  = false;
        game.ui.SetActive(true);
        Debug.Log("iapManager -> Finish ()");
    }

    /// <summary>
    /// Returns ? before initialization and ??? for an unknown id. Otherwise it returns the currency
    /// code followed by the localized price, for example JPY 120.
    /// </summary>
    public string GetPriceString(string id)
    {
        if (controller == null)
        {
            return "?";
        }

        Product product = controller.products.WithID(id);

        if (product == null)
        {
            return "???";
        }
        else
        {
            return product.metadata.isoCurrencyCode + " " + product.metadata.localizedPrice;
        }
    }

    /// <summary>
    /// Returns 0 in both missing cases. The decimal localized price is narrowed to float.
    /// </summary>
    public float GetPrice(string id)
    {
        if (controller == null)
        {
            return 0f;  // クラッシュを回避する
        }

        Product product = controller.products.WithID(id);

        if (product == null)
        {
            return 0f;
        }
        else
        {
            return (float)product.metadata.localizedPrice;
        }
    }

    public string GetCurrencyType(string id)
    {
        if (controller == null)
        {
            return "?";
        }

        Product product = controller.products.WithID(id);

        if (product == null)
        {
            return "???";
        }
        else
        {
            return product.metadata.isoCurrencyCode;
        }
    }

    /// <summary>
    /// Maps an internal id back to its store id. Any other id gives unknown, which is what gets
    /// sent to the verification script in that case.
    /// </summary>
    public string GetProductId(string id)
    {
        switch (id)
        {
            case "store_item_1"  : return IAP_ITEM_1;
            case "store_item_2"  : return IAP_ITEM_2;
            case "store_item_3"  : return IAP_ITEM_3;
            case "store_item_set": return IAP_ITEM_PACK;
            case "store_levelup" : return IAP_LEVELUP;
            default              : return "unknown";
        }
    }

}
