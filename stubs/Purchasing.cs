// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing service. The host gives the store's
// products and prices. It answers unpaid: every purchase fails, unless a test's own call sets
// m_bPaysForTests.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Purchasing
{
    public class ProductMetadata
    {
        public string localizedPriceString;
    }

    public class Product
    {
        internal string m_id;
        public ProductMetadata metadata;
    }

    public class CodelessIAPStoreListener
    {
        public static CodelessIAPStoreListener Instance { get; internal set; } = new CodelessIAPStoreListener();

        public bool m_bPaysForTests;
        private List<Product> m_products = new List<Product>();

        public void AddProduct(string id, string localizedPrice)
        {
            m_products.Add(new Product { m_id = id, metadata = new ProductMetadata { localizedPriceString = localizedPrice } });
        }

        public Product GetProduct(string id)
        {
            return m_products.Find(p => p.m_id == id);
        }

        internal void InitiatePurchase(IAPButton button)
        {
            var product = GetProduct(button.productId);
            if(product == null || !m_bPaysForTests)
            {
                Debug.Log("Purchase failed: " + button.productId + " was not paid");
                return;
            }
            button.onPurchaseComplete.Invoke(product);
        }
    }

    /// <summary>
    /// Shows a product's price from Start on; a press asks the store to buy it.
    /// </summary>
    public class IAPButton : MonoBehaviour, IPointerClickHandler
    {
        public string productId;
        public UnityEvent<Product> onPurchaseComplete = new UnityEvent<Product>();

        private void Start()
        {
            UpdateText();
        }

        public virtual void UpdateText()
        {
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            CodelessIAPStoreListener.Instance.InitiatePurchase(this);
        }
    }
}
