/*
 * Store callbacks arrive here and reach the gem shop popup as a success or a failure. The store
 * controller is static and is set only in OnInitialized. Until then, prices are empty and every
 * purchase attempt reports a failure. A pack index from 0 to 5 picks the matching product id and
 * gem count.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Stores
{
    /// <summary>
    /// Store side of the gem shop: six consumable gem packs. Prices come from the store, and the
    /// pack's gems are credited only when the store reports the purchase.
    /// </summary>
    public class Purchaser : MonoBehaviour, IStoreListener
    {
        // Shared by every shop, so the store is initialized once per session.
        private static IStoreController m_StoreController;

        public static string[] coinsPacks = { "gems_pack_1", "gems_pack_2", "gems_pack_3", "gems_pack_4", "gems_pack_5", "gems_pack_6" };
        /// <summary>
        /// Indexed like coinsPacks, so pack 2 is gems_pack_3 and gives 110 gems.
        /// </summary>
        public static int[] coinsPackGems = { 20, 50, 110, 250, 550, 1200 };

        /// <summary>
        /// Invoked from OnInitialized so that a shop can show its prices once they exist.
        /// </summary>
        public Action initialized;

        void Start()
        {
            // If the controller is already set, this instance skips initialization, so its own
            // initialized callback is not invoked from here.
            if (m_StoreController == null)
            {
                ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
                for (int i = 0; i < coinsPacks.Length; i++)
                {
                    builder.AddProduct(coinsPacks[i], ProductType.Consumable);
                }
                UnityPurchasing.Initialize(this, builder);
            }
        }

        /// <summary>
        /// Empty until the store is initialized.
        /// </summary>
        public string GetCoinsPackPrice(int pack)
        {
            if (m_StoreController == null)
                return string.Empty;

            return m_StoreController.products.WithID(coinsPacks[pack]).metadata.localizedPriceString;
        }

        public void BuyConsumableCoinsPack(int pack)
        {
            Product product = m_StoreController == null ? null : m_StoreController.products.WithID(coinsPacks[pack]);
            if (product != null && product.availableToPurchase)
            {
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                // A missing or unavailable product is treated as a failed purchase in the shop
                // popup.
                GemsShop().PurchaseFailed();
            }
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            m_StoreController = controller;
            if (initialized != null)
                initialized();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Only logged, so the controller stays null and later purchase attempts report a
            // failure.
            Debug.Log("Store initialization failed: " + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            int pack = Array.IndexOf(coinsPacks, args.purchasedProduct.definition.id);
            InitScript.user.AddGems(coinsPackGems[pack]);
            GemsShop().PurchaseSuccess();
            // Complete tells the store that the purchase has been handled and credited.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            GemsShop().PurchaseFailed();
        }

        Popup_GemsShop GemsShop()
        {
            return Popups_Base.Instance.MenuGemsShop as Popup_GemsShop;
        }
    }
}
