/*
 * One row of the storage overview. SetResourceData stores a resource's type and amount and shows
 * the amount, the icon and a trade button background. The click handlers open either the trade
 * window or the shop category for that resource.
 */
#pragma warning disable 1591

using System.Diagnostics.CodeAnalysis;
using UnityEngine;

[SuppressMessage("StyleCop.CSharp.MaintainabilityRules",
    "SA1401:FieldsMustBePrivate",
    Justification = "Reviewed.")]

public class StorageResourceChildren : MonoBehaviour
{
    public UISprite Picture;
    public UILabel ResourceAmount;
    public UISprite TradeBG;

    private GameResources.RessourceTyp id;
    private int amount;

    /// <summary>
    /// Raises the click open resource trade event.
    /// </summary>
    public void OnClickOpenResourceTrade()
    {
        // Clicks on empty resources do nothing, so trading opens only for amounts above zero.
        if (amount > 0)
        {
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.resourceTrade);
            ResourceTrade.SP.Init(id);
        }
    }

    public void OnClickOpenResourceShop()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.shop);
        ShopWindow.SP.SetShopCategory(1, (int)id);
    }

    /// <summary>
    /// Sets the resource data.
    /// </summary>
    /// <param name="resource">The identifier.</param>
    /// <param name="amount">The amount.</param>
    public void SetResourceData(GameResources.RessourceTyp resource, int amount, string iconName)
    {
        id = resource;
        this.amount = amount;
        ResourceAmount.text = this.amount.ToString("n0", Player.SP.Culture_Info) + "x";
        Picture.spriteName = iconName;
        // The button background shows whether trading is possible and follows the same amount
        // check as OnClickOpenResourceTrade.
        if (this.amount > 0)
        {
            TradeBG.spriteName = "b_small_n";
        }
        else
        {
            TradeBG.spriteName = "b_small_i";
        }
    }
}
