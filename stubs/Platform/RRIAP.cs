// Stands in for the platform store (in-app purchases). It has the product list and prices that
// it was made with, and answers every purchase unpaid (failed): only test code may approve
// payments, through PaymentApproved. There is nothing to restore.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace RRPlugin
{
    public enum ePurchaseSuccessReason
    {
        IAP
    }

    public class RRIAP
    {
        /// <summary>
        /// Test hook: decides, by product id, whether a purchase is paid. Unpaid by default.
        /// </summary>
        public static Func<string, bool> PaymentApproved = aProductId => false;

        public static event Action<string, int, ePurchaseSuccessReason> OnProductPurchasedEvent;
        public static event Action OnProductPurchasedFailEvent;
        public static event Action OnProductPurchasedCancelEvent;
        public static event Action<bool> OnProductRestoredEvent;
        public static event Action OnProductRestoreFailedEvent;

        private readonly Dictionary<string, decimal> m_prices;

        public bool HasProductList { get; private set; }

        public RRIAP(Dictionary<string, decimal> aPrices)
        {
            m_prices = aPrices;
        }

        public void Initialize()
        {
            HasProductList = true;
        }

        public bool HasInitialized()
        {
            return HasProductList;
        }

        public void SendProductListRequest()
        {
            Debug.Log("RRIAP: product list request (the list stays as it is)");
        }

        /// <summary>
        /// Empty until the product list is there, and for an id that the list lacks.
        /// </summary>
        public string GetFormattedPrice(string aProductId)
        {
            decimal price;
            if (!HasProductList || !m_prices.TryGetValue(aProductId, out price))
            {
                return string.Empty;
            }
            return "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
        }

        public void PurchaseProduct(string aProductId, int aQuantity)
        {
            if (HasProductList && m_prices.ContainsKey(aProductId) && PaymentApproved(aProductId))
            {
                Debug.Log("RRIAP: purchase of " + aProductId + " paid");
                if (OnProductPurchasedEvent != null)
                {
                    OnProductPurchasedEvent(aProductId, aQuantity, ePurchaseSuccessReason.IAP);
                }
            }
            else
            {
                Debug.Log("RRIAP: purchase of " + aProductId + " failed (not paid)");
                if (OnProductPurchasedFailEvent != null)
                {
                    OnProductPurchasedFailEvent();
                }
            }
        }

        public void RestoreIAP()
        {
            Debug.Log("RRIAP: restore (nothing to restore)");
            if (OnProductRestoredEvent != null)
            {
                OnProductRestoredEvent(false);
            }
        }
    }
}
