using System.Collections.Generic;
using OnePF;
using UnityEngine;

/// <summary>
/// The in-app purchase layer over OpenIAB, on the "ProductManager" object of the splash scene. It
/// sells consumable bundles of mythions and story fragments; a bundle is granted only once the store
/// reports it paid and consumed.
/// </summary>
public class ProductManager : MonoBehaviour
{
    /// <summary>
    /// A store product and what it grants.
    /// </summary>
    private class Bundle
    {
        public readonly string sku;
        public readonly RewardSystem.RewardType rewardType;
        public readonly int amount;

        public Bundle(string sku, RewardSystem.RewardType rewardType, int amount)
        {
            this.sku = sku;
            this.rewardType = rewardType;
            this.amount = amount;
        }
    }

    /// <summary>
    /// The surviving ProductManager, set in Awake.
    /// </summary>
    public static ProductManager Instance;

    /// <summary>
    /// Details of the products the store sells, or null until the store has answered a query.
    /// </summary>
    public static List<SkuDetails> skuDetails;

    /// <summary>
    /// The store's last answer to a product query, or null.
    /// </summary>
    public static Inventory skuResult;

    /// <summary>
    /// True while a product query waits for the store's answer.
    /// </summary>
    public static bool gettingProducts;

    /// <summary>
    /// Whether the store supports billing; set when the store answers Init.
    /// </summary>
    public bool billingSupported;

    /// <summary>
    /// Shop icon of each product, filled when the products arrive.
    /// </summary>
    public Dictionary<string, Sprite> skuSprites = new Dictionary<string, Sprite>();

    private readonly List<Bundle> bundles = new List<Bundle>
    {
        new Bundle("mythions_500", RewardSystem.RewardType.Mythion, 500),
        new Bundle("mythions_2500", RewardSystem.RewardType.Mythion, 2500),
        new Bundle("mythions_10000", RewardSystem.RewardType.Mythion, 10000),
        new Bundle("storyfragments_10", RewardSystem.RewardType.StoryFragment, 10),
        new Bundle("storyfragments_50", RewardSystem.RewardType.StoryFragment, 50),
        new Bundle("storyfragments_200", RewardSystem.RewardType.StoryFragment, 200),
    };

    private bool initialized;

    /// <summary>
    /// The store ids of the products on sale, in shop order; none until the store has answered.
    /// </summary>
    public IEnumerable<string> skus
    {
        get
        {
            List<Bundle> onSale = bundles.FindAll(bundle => skuDetails != null && skuDetails.Exists(details => details.Sku == bundle.sku));
            return onSale.ConvertAll(bundle => bundle.sku);
        }
    }

    void Awake()
    {
        // The first instance survives scene loads; a copy brought back by a reloaded splash screen
        // is destroyed.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        if (!initialized)
        {
            return;
        }
        OpenIABEventManager.billingSupportedEvent -= OnBillingSupported;
        OpenIABEventManager.billingNotSupportedEvent -= OnBillingNotSupported;
        OpenIABEventManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
        OpenIABEventManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
        OpenIABEventManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
        OpenIABEventManager.purchaseFailedEvent -= OnPurchaseFailed;
        OpenIABEventManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceeded;
        OpenIABEventManager.consumePurchaseFailedEvent -= OnConsumePurchaseFailed;
    }

    /// <summary>
    /// Connects to the store. SplashScreen.OpenIABInitialized is set once the store has answered,
    /// whether or not it supports billing.
    /// </summary>
    public void Init()
    {
        if (Instance != this || initialized)
        {
            return;
        }
        initialized = true;
        // Products and answers of an earlier connection are not this store's.
        skuDetails = null;
        skuResult = null;
        gettingProducts = false;

        OpenIABEventManager.billingSupportedEvent += OnBillingSupported;
        OpenIABEventManager.billingNotSupportedEvent += OnBillingNotSupported;
        OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
        OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
        OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceeded;
        OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailed;
        OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceeded;
        OpenIABEventManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;

        OpenIAB.init(new Options());
    }

    /// <summary>
    /// Asks the store for the details of the products (run by Cloud.GetProductsForShop).
    /// </summary>
    public void QueryInventory()
    {
        gettingProducts = true;
        OpenIAB.queryInventory(bundles.ConvertAll(bundle => bundle.sku).ToArray());
    }

    /// <summary>
    /// Starts buying the product; it is granted when the store reports it paid.
    /// </summary>
    public void Purchase(string sku)
    {
        OpenIAB.purchaseProduct(sku);
    }

    /// <summary>
    /// The smallest bundle on sale of the given currency that covers amount, or null when none
    /// does (also when the store has sent no products).
    /// </summary>
    public SkuDetails GetSmallestBundle(int amount, RewardSystem.RewardType rewardType)
    {
        if (skuDetails == null)
        {
            return null;
        }

        SkuDetails smallest = null;
        int smallestAmount = int.MaxValue;
        foreach (SkuDetails details in skuDetails)
        {
            Bundle bundle = GetBundle(details.Sku);
            if (bundle != null && bundle.rewardType == rewardType && bundle.amount >= amount && bundle.amount < smallestAmount)
            {
                smallest = details;
                smallestAmount = bundle.amount;
            }
        }
        return smallest;
    }

    private Bundle GetBundle(string sku)
    {
        return bundles.Find(bundle => bundle.sku == sku);
    }

    private void OnBillingSupported()
    {
        billingSupported = true;
        SplashScreen.OpenIABInitialized = true;
    }

    private void OnBillingNotSupported(string error)
    {
        Debug.Log("Billing not supported: " + error);
        billingSupported = false;
        SplashScreen.OpenIABInitialized = true;
    }

    private void OnQueryInventorySucceeded(Inventory inventory)
    {
        gettingProducts = false;
        skuResult = inventory;
        skuDetails = inventory.GetAllAvailableSkus();
        foreach (SkuDetails details in skuDetails)
        {
            skuSprites[details.Sku] = ResourceManager.Instance.GetResource<Sprite>("Textures/SkuSprites/" + details.Sku);
        }
        // The shop's currency tab is filled once the details have arrived.
        ((ItemsMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items)).UpdateCurrencies();
    }

    private void OnQueryInventoryFailed(string error)
    {
        // Left without products, so the main menu asks again.
        Debug.Log("Product query failed: " + error);
        gettingProducts = false;
    }

    private void OnPurchaseSucceeded(Purchase purchase)
    {
        // The bundles are consumable: granted once the store has consumed them.
        OpenIAB.consumeProduct(purchase);
    }

    private void OnPurchaseFailed(int errorCode, string error)
    {
        Debug.Log("Purchase failed (" + errorCode + "): " + error);
    }

    private void OnConsumePurchaseSucceeded(Purchase purchase)
    {
        Bundle bundle = GetBundle(purchase.Sku);
        if (bundle == null)
        {
            return;
        }

        RewardSystem.GetInstance().GiveSingleReward(bundle.rewardType, bundle.amount);
        AnalyticsManager.Instance.SendAnalytic("ProductPurchased", "Product", purchase.Sku);
    }

    private void OnConsumePurchaseFailed(string error)
    {
        Debug.Log("Consuming the purchase failed: " + error);
    }
}
