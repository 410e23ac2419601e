// Stand-in for Unity IAP (UnityEngine.Purchasing) and the store behind it: every purchase is
// answered unpaid. Only a test's own call sets answerPaid.
using System;

namespace UnityEngine.Purchasing
{
    public class Product
    {
        public string id;
    }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public static class Billing
    {
        public static bool answerPaid;

        public static void Purchase(string productId, Action<Product> onComplete, Action<Product, PurchaseFailureReason> onFailed)
        {
            var product = new Product { id = productId };
            Debug.Log($"Purchase {productId}: {(answerPaid ? "paid" : "unpaid")}");
            if (answerPaid)
                onComplete(product);
            else
                onFailed(product, PurchaseFailureReason.PaymentDeclined);
        }
    }
}
