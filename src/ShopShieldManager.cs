using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Manages the shields in the grid.
/// </summary>
public class ShopShieldManager : MonoBehaviour
{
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
    /// Stores the background of the shield.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite ItemBG;

    /// <summary>
    /// Stores the name of the shield.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ItemName;

    /// <summary>
    /// Stores the picture of the shield.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Picture;

    /// <summary>
    /// Stores the price of the shield.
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
    /// Stores the shine, when the shield is active.-
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Shine;

    /// <summary>
    /// Stores the end position in the grid.
    /// </summary>
    private Vector3 gridPos;

    /// <summary>
    /// Stores the shield item data.
    /// </summary>
    private ShieldItemData item;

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
    public void OnClickSelectShield()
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
    /// Sets the data of the building.
    /// </summary>
    /// <param name="shopItem">The shop item with the data.</param>
    /// <param name="gridPos">The position in the grid.</param>
    public void SetItemData(ShieldItemData shopItem, Vector3 gridPos)
    {
        this.item = shopItem;
        this.ItemName.text = this.item.Name;
        this.Picture.spriteName = this.item.ItemPicture;
        this.Price.text = this.item.ItemPrice;

        this.gridPos = gridPos;         

        // The discount badge only shows for a discount above zero; the value is shown as plain
        // text with a plus and percent sign.
        if (this.item.Discount > 0)
        {
            this.Discount.SetActive(true);
            this.Discount.GetComponentInChildren<UILabel>().text = "+" + this.item.Discount + "%";
        }
        else
        {
            this.Discount.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the details.
    /// </summary>
    private void SetDetails()
    {
        ShopWindow.SP.SetShieldDetail(this.item.ItemId);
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

        // Within 0.4 the card scales up and its depths rise as 100 / dis, keeping the discount
        // label highest with offset +4.
        if (dis < 0.4)
        {
            this.Item.transform.localScale = new Vector3(1.55f - dis, 1.45f - dis, 1f);

            this.ItemBG.depth = Mathf.CeilToInt((100 / dis) + 1);
            this.Shine.GetComponent<UISprite>().depth = Mathf.CeilToInt((100 / dis) + 1);
            this.ItemName.depth = Mathf.CeilToInt((100 / dis) + 2);
            this.Picture.depth = Mathf.CeilToInt((100 / dis) + 2);
            this.PriceBG.depth = Mathf.CeilToInt((100 / dis) + 2);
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
            // Outside the range the flat depths 1 to 4 keep the same order as the raised ones.
            this.Item.transform.localScale = new Vector3(1f, 1f, 1f);

            this.ItemBG.depth = 1;
            this.Shine.GetComponent<UISprite>().depth = 1;
            this.ItemName.depth = 2;
            this.Picture.depth = 2;
            this.PriceBG.depth = 2;
            this.PriceIcon.depth = 3;
            this.Price.depth = 3;
            this.Discount.GetComponent<UISprite>().depth = 3;
            this.Discount.GetComponentInChildren<UILabel>().depth = 4;
        }
    }

    /// <summary>
    /// Struct for the data.
    /// </summary>
    public struct ShieldItemData
    {
        /// <summary>
        /// Stores the Discount of the shield.
        /// </summary>
        public int Discount;

        /// <summary>
        /// Stores the item id.
        /// </summary>
        public int ItemId;

        /// <summary>
        /// Stores the picture of the shield.
        /// </summary>
        public string ItemPicture;

        /// <summary>
        /// Stores the price as string.
        /// </summary>
        public string ItemPrice;

        /// <summary>
        /// Stores the name of the shield.
        /// </summary>
        public string Name;
    }
}
