// Stand-in for the store billing service: every purchase answers unpaid (only a test's own call can change that).
using System;
using UnityEngine;

namespace IdleDefense
{
    /// <summary>
    /// Receives the result of one purchase. onBuySuccessed gets the package name and onBuyFailed the
    /// reason.
    /// </summary>
    public class GamePaymentListener
    {
        public Action<string> onBuySuccessed;
        public Action<string> onBuyFailed;
    }

    /// <summary>
    /// The store billing. No store is reachable here, so every purchase is answered as not paid.
    /// A paid purchase first grants the offer through IAPItem.onPurchased, then tells the listener.
    /// </summary>
    public class GamePayment
    {
        /// <summary>
        /// For tests only: when set, it answers each purchase by package name (true = paid). The
        /// game and the player never set it.
        /// </summary>
        public static Func<string, bool> testPaymentAnswer;

        private static GamePayment mInstance;

        public static GamePayment newInstance()
        {
            mInstance = new GamePayment();
            return mInstance;
        }

        public static GamePayment getInstance()
        {
            return mInstance;
        }

        public static void onDestroy()
        {
            mInstance = null;
        }

        public void purchase(string pPackage, GamePaymentListener pListener)
        {
            if (testPaymentAnswer == null || !testPaymentAnswer(pPackage))
            {
                fail(pListener, "Billing is not available");
                return;
            }
            IAPItem item = GameData.getInstance().shopItemsGroup.getAllIAPItems().Find(pItem => pItem.iapPackage == pPackage);
            if (item == null)
            {
                fail(pListener, "Unknown product " + pPackage);
                return;
            }
            item.onPurchased();
            Debug.Log("GamePayment: purchased " + pPackage);
            pListener.onBuySuccessed.Raise(pPackage);
        }

        private void fail(GamePaymentListener pListener, string pReason)
        {
            Debug.Log("GamePayment: purchase failed, " + pReason);
            pListener.onBuyFailed.Raise(pReason);
        }
    }
}
