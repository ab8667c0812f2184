/*
 * Sells coin packs and ad removal through Unity IAP, and spends in-game coins on tanks and ammo.
 * Start builds the product catalogue once. Unity IAP then calls OnInitialized, which stores the
 * controller and extension provider in statics that gate every store purchase and restore.
 * OnShopBuy maps each SHOP_TYPE to an action: coin-priced items are settled at once against
 * GameState.coin, while real-money items show a loading screen and wait for ProcessPurchase or
 * OnPurchaseFailed to hide it. Each successful change is written to PlayerPrefs.
 */
using System;
using UnityEngine.Purchasing;
using UnityEngine;

public class IAPController : MonoBehaviour, IStoreListener {
    /// <summary>
    /// The first Awake wins; a later instance does not replace a non-null reference.
    /// </summary>
    public static IAPController Instance;
    /// <summary>
    /// Static, so the store connection outlives a single controller instance; it is null until
    /// OnInitialized runs.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    void Awake() {
        if(Instance == null) {
            Instance = this;
        }
    }

    /// <summary>
    /// Skips setup when the store was already connected by an earlier instance.
    /// </summary>
    private void Start() {
        if(m_StoreController == null) {
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Catalogue ids, also used as the Google Play ids; ProcessPurchase matches against these short
    /// ids, not the Apple ones.
    /// </summary>
    private static string _gold_100 = "gold_100";
    private static string _gold_500 = "gold_500";
    private static string _gold_1000 = "gold_1000";
    private static string _noAds = "no_ads";

    /// <summary>
    /// App Store ids mapped onto the same catalogue products, so a purchase from either store
    /// arrives under the short id.
    /// </summary>
    private static string Apple_gold_100 = "com.example.tankfortress.gold_100";
    private static string Apple_gold_500 = "com.example.tankfortress.gold_500";
    private static string Apple_gold_1000 = "com.example.tankfortress.gold_1000";
    private static string Apple_noAds = "com.example.tankfortress.remove_ads";

    /// <summary>
    /// Registers three consumable coin packs and one non-consumable ad removal, each with a
    /// per-store id, then starts asynchronous initialization whose outcome arrives in OnInitialized
    /// or OnInitializeFailed.
    /// </summary>
    public void InitializePurchasing() {
        // Once connected, returns early, so the catalogue is not registered again.
        if(IsInitialized()) {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(_gold_100, ProductType.Consumable, new IDs() { { Apple_gold_100, AppleAppStore.Name }, { _gold_100, GooglePlay.Name } });
        builder.AddProduct(_gold_500, ProductType.Consumable, new IDs() { { Apple_gold_500, AppleAppStore.Name }, { _gold_500, GooglePlay.Name } });
        builder.AddProduct(_gold_1000, ProductType.Consumable, new IDs() { { Apple_gold_1000, AppleAppStore.Name }, { _gold_1000, GooglePlay.Name } });
        builder.AddProduct(_noAds, ProductType.NonConsumable, new IDs() { { Apple_noAds, AppleAppStore.Name }, { _noAds, GooglePlay.Name } });
        
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Both references are required: purchases go through the controller, and restores go through
    /// the extension provider.
    /// </summary>
    private bool IsInitialized() {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Only starts a purchase; the result comes back later through ProcessPurchase or
    /// OnPurchaseFailed. Failures caught here are only logged.
    /// </summary>
    private void BuyProductID(string productId) {
        try {
            if(IsInitialized()) {
                Product product = m_StoreController.products.WithID(productId);

                // A product missing from the catalogue, or not open for sale, stops here without
                // contacting the store.
                if(product != null && product.availableToPurchase) {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    m_StoreController.InitiatePurchase(product);
                } else {
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            } else {
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        } catch (Exception e) {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }

    private static Action<bool> restoreCallback;

    /// <summary>
    /// Does nothing but log if the store is not connected; restore runs only on iPhone and macOS
    /// players through the Apple extension.
    /// </summary>
    public void RestorePurchases() {
        if(!IsInitialized()) {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        if(Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer) {
            Debug.Log("RestorePurchases started ...");
            HomeHandler.Instance.OnShowLoading();

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The loading screen opened above is closed inside this callback once the restore
            // request finishes.
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                HomeHandler.Instance.OnHideLoading();
                HomeHandler.Instance.OnShowMessage(LanguageModel.Instance.getText("_PURCHASE_FAIL_").Replace("\\n", "\n"));
            });
        } else {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            HomeHandler.Instance.OnShowMessage(LanguageModel.Instance.getText("_PURCHASE_SUCCESS_").Replace("\\n", "\n"));
        }
    }

    /// <summary>
    /// Called by Unity IAP once the catalogue is accepted; from here on IsInitialized is true and
    /// purchases can start.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        Debug.Log("OnInitialized: PASS");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    /// <summary>
    /// Only logs, so both statics stay null and later purchases and restores stop at their
    /// IsInitialized check.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error) {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Credits the product by its catalogue id, saves the coin total and shows the success text.
    /// Returning Complete tells Unity IAP the purchase is finished, so it is not delivered again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
        // Example: with 40 coins, buying gold_100 raises GameState.coin to 140, which is then
        // saved under "coin".
        if(string.Equals(args.purchasedProduct.definition.id, _gold_100, StringComparison.Ordinal)) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameState.coin += 100;
        } else if(string.Equals(args.purchasedProduct.definition.id, _gold_500, StringComparison.Ordinal)) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameState.coin += 500;
        } else if(string.Equals(args.purchasedProduct.definition.id, _gold_1000, StringComparison.Ordinal)) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameState.coin += 1000;
        } else if(string.Equals(args.purchasedProduct.definition.id, _noAds, StringComparison.Ordinal)) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // Ad removal hides the banner and records isAds = 1 in memory and in PlayerPrefs; the
            // GOLD_4 shop case checks that flag to refuse a second purchase.
            AdMobHandler.Instance.OnHideBanner();
            AdMobHandler.Instance.isAds = 1;
            PlayerPrefs.SetInt("isAds", 1);
            PlayerPrefs.Save();
        } else {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Runs after any branch, so the coin total is re-saved and ON_UPDATE_COIN is posted even
        // when only ad removal changed.
        HomeHandler.Instance.OnHideLoading();
        PlayerPrefs.SetInt("coin", GameState.coin);
        PlayerPrefs.Save();
        this.PostEvent(EVENT_ID.ON_UPDATE_COIN);
        HomeHandler.Instance.OnShowMessage(LanguageModel.Instance.getText("_PURCHASE_SUCCESS_").Replace("\\n", "\n"));

        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Closes the loading screen opened by OnShopBuy and shows the failure text; no game state
    /// changes.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        HomeHandler.Instance.OnHideLoading();
        HomeHandler.Instance.OnShowMessage(LanguageModel.Instance.getText("_PURCHASE_FAIL_").Replace("\\n", "\n"));
    }

    /// <summary>
    /// Indexed by tank slot; slot 0 costs nothing, and OnShopBuy only sells slots 1 to 3.
    /// </summary>
    public static int[] TANK_COST = new int[] { 0, 500, 600, 1000 };
    /// <summary>
    /// Index i is the coin price of BULLET_(i+1); each pack adds 10 shots, and the fourth adds 10
    /// to all three special ammo types.
    /// </summary>
    public static int[] BULLET_COST = new int[] { 50, 60, 70, 100 };
    public static float[] GOLD_COST = new float[] { 0.99f, 3.99f, 6.99f, 0.99f };

    /// <summary>
    /// Tanks and ammo are paid in coins and settled immediately; GOLD_1 to GOLD_4 go to the store.
    /// TANK_1 has no case, so selecting it does nothing.
    /// </summary>
    public void OnShopBuy(SHOP_TYPE type) {
        switch(type) {
            case SHOP_TYPE.TANK_2:
            BuyTank(1, TANK_COST[1]);
            break;
            case SHOP_TYPE.TANK_3:
            BuyTank(2, TANK_COST[2]);
            break;
            case SHOP_TYPE.TANK_4:
            BuyTank(3, TANK_COST[3]);
            break;
            case SHOP_TYPE.BULLET_1:
            // Example: with 120 coins, BULLET_1 costs 50, leaving 70 coins and adding 10 to
            // currAmmoRay3; with 49 coins only the failure text appears and nothing is spent.
            if(GameState.coin >= BULLET_COST[0]) {
                GameState.currAmmoRay3 += 10;
                GameState.coin -= BULLET_COST[0];
                PlayerPrefs.SetInt("coin", GameState.coin);
                PlayerPrefs.SetInt("currAmmoRay3", GameState.currAmmoRay3);
                PlayerPrefs.Save();
                HomeHandler.Instance.OnShowMessage(LanguageModel.Instance.getText("_PURCHASE_SUCCESS_").Replace("\\n", "\n"));
                this.PostEvent(EVENT_ID.ON_UPDATE_COIN);
            } else {
                HomeHandler.Instance.OnShowMessage(LanguageModel.Instance.getText("_PURCHASE_FAIL_").Replace("\\n", "\n"));
            }
            break;
            case SHOP_TYPE.BULLET_2:
            if(GameState.coin >= BULLET_COST[1]) {
                GameState.currAmmoArtillery += 10;
                GameState.coin -= BULLET_COST[1];
                PlayerPrefs.SetInt("coin", GameState.coin);
                PlayerPrefs.SetInt("currAmmoArtillery", GameState.currAmmoArtillery);
                PlayerPrefs.Save();
                HomeHandler.Instance.OnShowMessage(LanguageModel.Instance.getText("_PURCHASE_SUCCESS_").Replace("\\n", "\n"));
                this.PostEvent(EVENT_ID.ON_UPDATE_COIN);
            } else {
                HomeHandler.Instance.OnShowMessage(LanguageModel.Instance.getText("_PURCHASE_FAIL_").Replace("\\n", "\n"));
            }
            break;
            case SHOP_TYPE.BULLET_3:
            if(GameState.coin >= BULLET_COST[2]) {
                GameState.currAmmoRocket += 10;
                GameState.coin -= BULLET_COST[2];
                PlayerPrefs.SetInt("coin", GameState.coin);
                PlayerPrefs.SetInt("currAmmoRocket", GameState.currAmmoRocket);
                PlayerPrefs.Save();
                HomeHandler.Instance.OnShowMessage(LanguageModel.Instance.getText("_PURCHASE_SUCCESS_").Replace("\\n", "\n"));
                this.PostEvent(EVENT_ID.ON_UPDATE_COIN);
            } else {
                HomeHandler.Instance.OnShowMessage(LanguageModel.Instance.getText("_PURCHASE_FAIL_").Replace("\\n", "\n"));
            }
            break;
            // Bundle pack: 100 coins buys 10 shots of each of the three special ammo types, saved
            // under their three keys.
            case SHOP_TYPE.BULLET_4:
            if(GameState.coin >= BULLET_COST[3]) {
                GameState.currAmmoRay3 += 10;
                GameState.currAmmoArtillery += 10;
                GameState.currAmmoRocket += 10;
                GameState.coin -= BULLET_COST[3];
                PlayerPrefs.SetInt("coin", GameState.coin);
                PlayerPrefs.SetInt("currAmmoRay3", GameState.currAmmoRay3);
                PlayerPrefs.SetInt("currAmmoArtillery", GameState.currAmmoArtillery);
                PlayerPrefs.SetInt("currAmmoRocket", GameState.currAmmoRocket);
                PlayerPrefs.Save();
                HomeHandler.Instance.OnShowMessage(LanguageModel.Instance.getText("_PURCHASE_SUCCESS_").Replace("\\n", "\n"));
                this.PostEvent(EVENT_ID.ON_UPDATE_COIN);
            } else {
                HomeHandler.Instance.OnShowMessage(LanguageModel.Instance.getText("_PURCHASE_FAIL_").Replace("\\n", "\n"));
            }
            break;
            // Real-money items show loading first, since the store answers asynchronously.
            case SHOP_TYPE.GOLD_1:
            HomeHandler.Instance.OnShowLoading();
            BuyProductID(_gold_100);
            break;
            case SHOP_TYPE.GOLD_2:
            HomeHandler.Instance.OnShowLoading();
            BuyProductID(_gold_500);
            break;
            case SHOP_TYPE.GOLD_3:
            HomeHandler.Instance.OnShowLoading();
            BuyProductID(_gold_1000);
            break;
            case SHOP_TYPE.GOLD_4:
            // When ads are already removed, returns before showing loading or calling the store.
            if(AdMobHandler.Instance.isAds == 1)
                return;
            HomeHandler.Instance.OnShowLoading();
            BuyProductID(_noAds);
            break;
        }
    }

    /// <summary>
    /// num indexes GameState.ListActivePlayer and forms the PlayerPrefs key isActivePlayer_num; an
    /// owned tank (flag 1) returns silently, with no charge and no message.
    /// </summary>
    private void BuyTank(int num, int price) {
        if(GameState.ListActivePlayer[num] == 1) {
            return;
        }

        // Example: BuyTank(2, 600) with 700 coins leaves 100, sets ListActivePlayer[2] to 1 and
        // saves isActivePlayer_2 as 1.
        if(GameState.coin >= price) {
            GameState.coin -= price;
            GameState.ListActivePlayer[num] = 1;
            PlayerPrefs.SetInt("coin", GameState.coin);
            PlayerPrefs.SetInt("isActivePlayer_" + num, 1);
            PlayerPrefs.Save();
            HomeHandler.Instance.OnShowMessage(LanguageModel.Instance.getText("_PURCHASE_SUCCESS_").Replace("\\n", "\n"));
            this.PostEvent(EVENT_ID.ON_UPDATE_COIN);
        } else {
            HomeHandler.Instance.OnShowMessage(LanguageModel.Instance.getText("_PURCHASE_FAIL_").Replace("\\n", "\n"));
        }
    }
}
