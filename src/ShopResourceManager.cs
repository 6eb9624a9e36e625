using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Manages the Resource and its value.
/// </summary>
public class ShopResourceManager : MonoBehaviour
{
    /// <summary>
    /// Stores the amount of boni.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel BonusAmount;

    /// <summary>
    /// Stores the Discount sprite.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Discount;

    /// <summary>
    /// Stores whether the item is the current one or not.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Item;

    /// <summary>
    /// Stores the background of the resource item.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite ItemBG;

    /// <summary>
    /// Stores the name of the resource.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ItemName;

    /// <summary>
    /// Stores the picture of the resource.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Picture;

    /// <summary>
    /// Stores the price of the resource.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Price;

    /// <summary>
    /// Stores the background of the price.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite PriceBG;

    /// <summary>
    /// Stores the icon of the price.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite PriceIcon;

    /// <summary>
    /// Stores the shine, when the resource is active.-
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Shine;

    /// <summary>
    /// Stores the end position in the grid.
    /// </summary>
    private Vector3 gridPos;

    /// <summary>
    /// Stores the resource data.
    /// </summary>
    private ResourceItemData item;

    /// <summary>
    /// Gets the itemid.
    /// </summary>
    /// <returns>
    /// The item id.
    /// </returns>
    public int GetId()
    {
        return this.item.ItemId;
    }

    /// <summary>
    /// Changes the item appearance when it is clicked.
    /// </summary>
    public void OnClickSelectResource()
    {
        ShopWindow.SP.CenterItem(this.transform);
    }

    /// <summary>
    /// Sets the visual appearance of the building in the preview.
    /// </summary>
    /// <param name="clicked">If set to <c>true</c> the shop item will be clicked.</param> 
    public void SetItemBG(bool clicked)
    {
        if (clicked)
        {
            this.ItemBG.spriteName = "Karte_s";
            this.Shine.SetActive(true);
        }
        else
        {
            this.ItemBG.spriteName = "Karte_n";
            this.Shine.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the data of the Resource.
    /// </summary>
    /// <param name="shopItem">The shop item with the data.</param>
    /// <param name="gridPos">The position in the grid.</param>
    /// <param name="baseAmount">The base amount of ressource without boni.</param>
    public void SetItemData(ResourceItemData shopItem, Vector3 gridPos, int baseAmount)
    {
        this.item = shopItem;
        this.ItemName.text = this.item.Name;
        this.Picture.spriteName = this.item.ItemPicture;
        // The price is an int formatted with group separators in the player's culture, e.g. 12500
        // shows as 12,500 in English.
        this.Price.text = this.item.ItemPrice.ToString("n0", Player.SP.Culture_Info);

        this.gridPos = gridPos;         

        // The discount badge and bonus label only show for a discount above zero; with zero or
        // less both are hidden.
        if (this.item.Discount > 0)
        {
            this.Discount.SetActive(true);
            this.BonusAmount.gameObject.SetActive(true);
            // The bonus is Amount minus baseAmount times ItemPrice, e.g. Amount 1200, baseAmount
            // 100 and price 10 show +200.
            this.BonusAmount.text = "+" + (shopItem.Amount - (baseAmount * this.item.ItemPrice)).ToString("n0", Player.SP.Culture_Info);
            this.Discount.GetComponentInChildren<UILabel>().text = "+" + this.item.Discount.ToString("n0", Player.SP.Culture_Info) + "%";
        }
        else
        {
            this.Discount.SetActive(false);
            this.BonusAmount.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the details.
    /// </summary>
    private void SetDetails()
    {
        ShopWindow.SP.SetResourceDetail(this.item.ItemId);
    }

    /// <summary>
    /// Unity update function for checking the distance to the grid.
    /// </summary>
    private void Update()
    {
        // The distance is rounded to four decimals so float jitter at the centre reads as exactly
        // zero.
        double distance = System.Math.Round(Vector3.Distance(this.gridPos, this.gameObject.transform.position), 4);
        float dis = (float)distance;

        // Zero is lifted to 0.01 so 100 / dis below cannot divide by zero.
        if (dis == 0)
        {
            dis = 0.01f;
        }

        // Within 0.4 the card scales up and draws above its neighbours; the +1 to +4 offsets keep
        // the discount label on top of its badge and price.
        if (dis < 0.4)
        {
            this.Item.transform.localScale = new Vector3(1.55f - dis, 1.45f - dis, 1f);

            this.ItemBG.depth = Mathf.CeilToInt((100 / dis) + 1);
            this.Shine.GetComponent<UISprite>().depth = Mathf.CeilToInt((100 / dis) + 1);
            this.ItemName.depth = Mathf.CeilToInt((100 / dis) + 2);
            this.Picture.depth = Mathf.CeilToInt((100 / dis) + 2);
            this.PriceBG.depth = Mathf.CeilToInt((100 / dis) + 2);
            this.BonusAmount.GetComponentInChildren<UISprite>().depth = Mathf.CeilToInt((100 / dis) + 2);
            this.BonusAmount.depth = Mathf.CeilToInt((100 / dis) + 3);
            this.PriceIcon.depth = Mathf.CeilToInt((100 / dis) + 3);
            this.Price.depth = Mathf.CeilToInt((100 / dis) + 3);
            this.Discount.GetComponent<UISprite>().depth = Mathf.CeilToInt((100 / dis) + 3);
            this.Discount.GetComponentInChildren<UILabel>().depth = Mathf.CeilToInt((100 / dis) + 4);

            // Under 0.2 the card counts as centred and sends its details every frame.
            if (dis < 0.2f)
            {
                this.SetDetails();
            }
        }
        else
        {
            // Outside the range the flat depths 1 to 4 keep the same layer order as near the
            // centre.
            this.Item.transform.localScale = new Vector3(1f, 1f, 1f);

            this.ItemBG.depth = 1;
            this.Shine.GetComponent<UISprite>().depth = 1;
            this.ItemName.depth = 2;
            this.Picture.depth = 2;
            this.PriceBG.depth = 2;
            this.BonusAmount.GetComponentInChildren<UISprite>().depth = 2;
            this.BonusAmount.depth = 3;
            this.PriceIcon.depth = 3;
            this.Price.depth = 3;
            this.Discount.GetComponent<UISprite>().depth = 3;
            this.Discount.GetComponentInChildren<UILabel>().depth = 4;
        }
    }

    /// <summary>
    /// Struct for the data.
    /// </summary>
    public struct ResourceItemData
    {
        /// <summary>
        /// Stores the reinbursement in the resource depending on the passed Amount.
        /// </summary>
        public int Amount;

        /// <summary>
        /// Stores the Discount of the Resource (Amount increase).
        /// </summary>
        public int Discount;

        /// <summary>
        /// Stores the item id.
        /// </summary>
        public int ItemId;

        /// <summary>
        /// Stores the picture of the resource.
        /// </summary>
        public string ItemPicture;

        /// <summary>
        /// Stores the price as string.
        /// </summary>
        public int ItemPrice;

        /// <summary>
        /// Stores the name of the resource.
        /// </summary>
        public string Name;
    }
}
