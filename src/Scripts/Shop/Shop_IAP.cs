/*
 * Connects the shop to Unity IAP. Start initialises purchasing once, registering the products from
 * Settings.storeProducts, and the store reports back through the IStoreListener callbacks. A
 * purchase request from Shop_Master is checked, its success callback is stored under the product
 * id, and then the store purchase and the analytics events are started. The store later calls
 * ProcessPurchase, which runs and drops that callback and raises purchase success, or
 * OnPurchaseFailed, which only drops it. The store references and the callback map are static, so
 * all instances share them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BayatGames.SaveGameFree;
using UnityEngine;
using UnityEngine.Purchasing;
using MelteVan.Analytics;
using UnityEngine.Analytics;

namespace MelteVan {
    public class Shop_IAP : MonoBehaviour, IStoreListener
    {
        void OnEnable ()
        {
            MasterSingleton<Shop_Master>.Instance.EventBuyProductByID += BuyProductByID;
            MasterSingleton<Shop_Master>.Instance.EventRestorePurchases += RestorePurchases;
        }

        void OnDisable ()
        {
            if (MasterSingleton<Shop_Master>.Instance == null)
                return;
            
            MasterSingleton<Shop_Master>.Instance.EventBuyProductByID -= BuyProductByID;
            MasterSingleton<Shop_Master>.Instance.EventRestorePurchases -= RestorePurchases;
        }

        /// <summary>
        /// The product id argument is ignored; only a receipt for "remove_ads" is checked, and
        /// successCallback runs only when that receipt exists.
        /// </summary>
        private void RestorePurchases(string dummy, Action successCallback)
        {
            if (IsProductPurchased("remove_ads"))
            {
                MasterSingleton<GameManager_Master>.Instance.CallEventRemoveAds();
                successCallback.Invoke();
            }
        }

        /// <summary>
        /// Returns true only when the product is in the store's catalogue and has a receipt.
        /// </summary>
        private bool IsProductPurchased(string productId)
        {
            Product p = m_StoreController.products.WithID(productId);

            if (p != null)
            {
                if (p.hasReceipt)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Static, so the references survive between instances; Start skips initialisation when the
        /// controller is already set.
        /// </summary>
        public static IStoreController m_StoreController;
        private static IExtensionProvider m_StoreExtensionProvider;
        /// <summary>
        /// Pending success callbacks, keyed by product id, which allows at most one purchase in
        /// progress per product.
        /// </summary>
        private static Dictionary<string, Action> callbacks;

        void Start ()
        {
            // A new map is created on every Start, discarding callbacks stored before it.
            callbacks = new Dictionary<string, Action>();

            if (m_StoreController == null)
                InitializePurchasing();
        }

        public void InitializePurchasing() 
        {
            if (IsInitialized())
                return;

            Debug.Log("Start InitializePurchasing");
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            foreach (StoreProducts.Products product in Settings.storeProducts.productList)
            {
                builder.AddProduct(product.productID, product.productType);
            }

            // Initialisation is asynchronous; the outcome arrives through OnInitialized or
            // OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
            Debug.Log("End InitializePurchasing");
        }

        private bool IsInitialized () {
            // Only say we are initialized if both the Purchasing references are set.
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }

        /// <summary>
        /// The checks run in this order: a purchase already pending for the id, an id missing from
        /// the product list, free purchases (callback runs at once with no store call),
        /// initialisation, and availability. Only the last path stores the callback and contacts
        /// the store.
        /// </summary>
        public void BuyProductByID (string productId, Action successCallback) {
            if (callbacks.Keys.Contains(productId))
            {
                Log.Warning("product with id {0} already in purchase process", productId);
                return;
            }

            if (Settings.storeProducts.productList.Count(p => p.productID == productId) == 0)
            {
                Log.Error("product with id {0} doesn't exist in productList", productId);
                return;
            }

            if (Settings.gameSettings.freePurchases)
            {
                successCallback.Invoke();
                return;
            }

            if (IsInitialized()) {
                // The callback is stored before InitiatePurchase so ProcessPurchase can find it,
                // and removed again if the product cannot be bought.
                callbacks.Add(productId, successCallback);
                Product product = m_StoreController.products.WithID(productId);
                Log.DebugLog(product.metadata.isoCurrencyCode);
                if (product.availableToPurchase) {
                    Log.Message("Purchasing product asychronously: '{0}'", product.definition.id);
                    m_StoreController.InitiatePurchase(product);
                    // The analytics events are sent when the purchase starts, before the store
                    // reports the outcome.
                    LogEvents(product, productId);
                }
                else {
                    callbacks.Remove(productId);
                    Log.Message("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            } else {
                Log.Message("BuyProductID FAIL. Not initialized.");
            }
        }

        /// <summary>
        /// Sends the IAPurchase tracking token and a purchase log carrying the product's localized
        /// price, ISO currency code and the product id under "mygame_packagename".
        /// </summary>
        private void LogEvents(Product product, string productId)
        {
            Singleton<IntegrationManager_Master>.Instance.CallEventSendAdjustEvent(AdjustTokens.IAPurchase);
            var purchaseEventProps = new Dictionary<string, object> {
                { "mygame_packagename", productId }
            };
            
            Singleton<IntegrationManager_Master>.Instance.CallEventFacebookLogPurchase(product.metadata.localizedPrice, product.metadata.isoCurrencyCode, purchaseEventProps);
        }

        public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.
            // Overall Purchasing system, configured with products for this application.
            m_StoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            m_StoreExtensionProvider = extensions;
        }


        public void OnInitializeFailed (InitializationFailureReason error)
        {
            // Purchasing set-up has not succeeded.
            Debug.Log("Shop_IAP OnInitializeFailed InitializationFailureReason:" + error);
        }

        /// <summary>
        /// The stored callback runs only for purchases started through BuyProductByID, while
        /// purchase success is raised for every processed purchase. Returning Complete tells Unity
        /// IAP that the purchase is finished, so it is not delivered again.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
			string productID = args.purchasedProduct.definition.id;

			 if (callbacks.ContainsKey(productID))
             {
				if (callbacks[productID] != null)
                    callbacks[productID]();

                callbacks.Remove(productID);
             }
			
			MasterSingleton<Shop_Master>.Instance.CallEventPurchaseSuccess();

            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Clearing the pending entry allows the same product to be requested again.
        /// </summary>
        public void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason)
        {
            string productID = product.definition.id;

            if (callbacks.ContainsKey(productID))
                callbacks.Remove(productID);

            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        }
    }
}
