/*
 * Shows the store's localized price for this button's product as the argument of a localized text.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class IGIAPButton : IAPButton
{
    public TextLocalizationWithArguments m_priceDescr;

    public override void UpdateText()
    {
        var product = CodelessIAPStoreListener.Instance.GetProduct(productId);
        if(product != null)
        {
            Debug.Log("IGIAPButton UpdateText " + product.metadata.localizedPriceString);
            m_priceDescr.m_value = product.metadata.localizedPriceString;
            m_priceDescr.UpdateLocalizedText();
        }
        else
        {
            // Without a product, the price argument shows 0.
            m_priceDescr.m_value = "0";
            m_priceDescr.UpdateLocalizedText();
        }
    }
}
