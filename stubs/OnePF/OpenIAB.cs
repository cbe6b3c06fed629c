// Stand-in for the OpenIAB (OnePF) billing plugin: OpenIAB, Options, Inventory, Purchase and the
// OpenIABEventManager events. The store answers at once: billing is supported, it lists each product
// the game queries, named by its id and with no price, and no purchase is paid, so every purchase fails.
// Stand-in only, for tests: OpenIAB.StandInPayNext(sku) has the store take payment for the next
// purchase of that product.
// There is one store per Application.persistentDataPath (a new data folder starts a store with nothing paid).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
    /// <summary>
    /// Options for connecting to the store.
    /// </summary>
    public class Options
    {
    }

    /// <summary>
    /// A bought product.
    /// </summary>
    public class Purchase
    {
        public string Sku { get; private set; }

        internal Purchase(string sku)
        {
            Sku = sku;
        }
    }

    /// <summary>
    /// The store's answer to an inventory query.
    /// </summary>
    public class Inventory
    {
        readonly List<SkuDetails> skuDetails;

        internal Inventory(List<SkuDetails> skuDetails)
        {
            this.skuDetails = skuDetails;
        }

        /// <summary>
        /// The details of the queried products the store sells.
        /// </summary>
        public List<SkuDetails> GetAllAvailableSkus()
        {
            return new List<SkuDetails>(skuDetails);
        }
    }

    /// <summary>
    /// The billing calls; the store answers through OpenIABEventManager's events.
    /// </summary>
    public static class OpenIAB
    {
        static string folder;
        static List<string> paidSkus;
        static List<Purchase> unconsumed;

        /// <summary>
        /// Starts a store with nothing paid for a new data folder.
        /// </summary>
        static void Open()
        {
            if (paidSkus == null || folder != Application.persistentDataPath)
            {
                folder = Application.persistentDataPath;
                paidSkus = new List<string>();
                unconsumed = new List<Purchase>();
            }
        }

        /// <summary>
        /// Connects to the store: billing is supported.
        /// </summary>
        public static void init(Options options)
        {
            OpenIABEventManager.RaiseBillingSupported();
        }

        /// <summary>
        /// Asks the store for the details of the given products; it lists each one, titled and
        /// described by its id, with no price.
        /// </summary>
        public static void queryInventory(string[] skus)
        {
            List<SkuDetails> found = new List<SkuDetails>(Array.ConvertAll(skus, sku =>
                new SkuDetails("{\"sku\":\"" + sku + "\",\"title\":\"" + sku + "\",\"description\":\"" + sku + "\"}")));
            OpenIABEventManager.RaiseQueryInventorySucceeded(new Inventory(found));
        }

        /// <summary>
        /// Buys a product. The store takes no payment, so the purchase fails, unless a test paid for
        /// it with StandInPayNext.
        /// </summary>
        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            Open();
            if (!paidSkus.Remove(sku))
            {
                OpenIABEventManager.RaisePurchaseFailed(1, "Purchase not paid: " + sku);
                return;
            }
            Purchase purchase = new Purchase(sku);
            unconsumed.Add(purchase);
            OpenIABEventManager.RaisePurchaseSucceeded(purchase);
        }

        /// <summary>
        /// Uses up a bought product so it can be bought again.
        /// </summary>
        public static void consumeProduct(Purchase purchase)
        {
            Open();
            if (!unconsumed.Remove(purchase))
            {
                OpenIABEventManager.RaiseConsumePurchaseFailed("Product not owned: " + purchase.Sku);
                return;
            }
            OpenIABEventManager.RaiseConsumePurchaseSucceeded(purchase);
        }

        /// <summary>
        /// Stand-in only: the store takes payment for the next purchase of the product.
        /// </summary>
        public static void StandInPayNext(string sku)
        {
            Open();
            paidSkus.Add(sku);
        }
    }
}

/// <summary>
/// The store's answers to the OpenIAB calls.
/// </summary>
public class OpenIABEventManager : MonoBehaviour
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<OnePF.Inventory> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<OnePF.Purchase> purchaseSucceededEvent;
    public static event Action<int, string> purchaseFailedEvent;
    public static event Action<OnePF.Purchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void RaiseBillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
    internal static void RaiseQueryInventorySucceeded(OnePF.Inventory inventory) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(inventory); }
    internal static void RaisePurchaseSucceeded(OnePF.Purchase purchase) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); }
    internal static void RaisePurchaseFailed(int errorCode, string error) { if (purchaseFailedEvent != null) purchaseFailedEvent(errorCode, error); }
    internal static void RaiseConsumePurchaseSucceeded(OnePF.Purchase purchase) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); }
    internal static void RaiseConsumePurchaseFailed(string error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }
}
