using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Manages the fightmaximums in the grid.
/// </summary>
public class ShopFightMaximumManager : MonoBehaviour
{
    /// <summary>
    /// Stores whether the item is the current one or not.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Item;

    /// <summary>
    /// Stores the Background of the fight maximum.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite ItemBG;

    /// <summary>
    /// Stores the name of the fight maximum.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ItemName;

    /// <summary>
    /// Stores the picture of the fight maximum.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Picture;

    /// <summary>
    /// Stores the price of the fight maximum.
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
    /// Stores the shine, when the fight maximum is active.-
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Shine;

    /// <summary>
    /// Stores the end position in the grid.
    /// </summary>
    private Vector3 gridPos;

    /// <summary>
    /// Stores the fight item data.
    /// </summary>
    private FightMaximumItemData item;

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
    public void OnClickSelectFightMaximum()
    {
        // Clicking only asks the window to scroll this card to the centre; the details open from
        // Update once the card arrives.
        ShopWindow.SP.CenterItem(this.transform);
    }

    /// <summary>
    /// Selects the current building.
    /// </summary>
    public void SetDetails()
    {
        ShopWindow.SP.SetFightMaximumDetail(this.item.ItemId);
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
    public void SetItemData(FightMaximumItemData shopItem, Vector3 gridPos)
    {
        this.item = shopItem;
        this.ItemName.text = this.item.Name;
        this.Picture.spriteName = this.item.ItemPicture;
        this.Price.text = this.item.ItemPrice;

        this.gridPos = gridPos;
    }

    /// <summary>
    /// Unity update function for checking the distance to the grid.
    /// </summary>
    private void Update()
    {
        // The distance is rounded to four decimals so that tiny float jitter around the centre
        // reads as exactly zero.
        double distance = System.Math.Round(Vector3.Distance(this.gridPos, this.gameObject.transform.position), 4);
        float dis = (float)distance;

        // A zero distance is lifted to 0.01 so the 100 / dis depth formula below never divides by
        // zero; at 0.01 the base depth is 10000.
        if (dis == 0)
        {
            dis = 0.01f;
        }

        // Only cards closer than 0.4 to their grid position are enlarged and raised; everything
        // else falls back to the flat layout in the else branch.
        if (dis < 0.4)
        {
            // The card shrinks linearly as it leaves the centre: at dis 0.01 the scale is 1.54 x
            // 1.44, at dis 0.39 it is 1.16 x 1.06, just above the 1 x 1 used outside the range.
            this.Item.transform.localScale = new Vector3(1.55f - dis, 1.45f - dis, 1f);

            // Depth grows as 100 / dis so the card nearest the centre draws above its neighbours,
            // e.g. dis 0.25 gives 401 and dis 0.1 gives 1001. The +1/+2/+3 offsets keep
            // background, text and price in the same order as the flat depths below.
            this.ItemBG.depth = Mathf.CeilToInt((100 / dis) + 1);
            this.Shine.GetComponent<UISprite>().depth = Mathf.CeilToInt((100 / dis) + 1);
            this.ItemName.depth = Mathf.CeilToInt((100 / dis) + 2);
            this.Picture.depth = Mathf.CeilToInt((100 / dis) + 2);
            this.PriceBG.depth = Mathf.CeilToInt((100 / dis) + 2);
            this.PriceIcon.depth = Mathf.CeilToInt((100 / dis) + 3);
            this.Price.depth = Mathf.CeilToInt((100 / dis) + 3);

            // Under 0.2 the card counts as centred and pushes its details every frame while it
            // stays there.
            if (dis < 0.2f)
            {
                this.SetDetails();
            }
        }
        else
        {
            // The flat depths 1 to 3 keep the same layer order as the offsets used near the
            // centre.
            this.Item.transform.localScale = new Vector3(1f, 1f, 1f);

            this.ItemBG.depth = 1;
            this.Shine.GetComponent<UISprite>().depth = 1;
            this.ItemName.depth = 2;
            this.Picture.depth = 2;
            this.PriceBG.depth = 2;
            this.PriceIcon.depth = 3;
            this.Price.depth = 3;
        }
    }

    /// <summary>
    /// Struct for the data.
    /// </summary>
    public struct FightMaximumItemData
    {
        /// <summary>
        /// Stores the item id.
        /// </summary>
        public int ItemId;

        /// <summary>
        /// Stores the picture of the fight maximum.
        /// </summary>
        public string ItemPicture;

        /// <summary>
        /// Stores the price as string.
        /// </summary>
        public string ItemPrice;

        /// <summary>
        /// Stores the name of the fight maximum.
        /// </summary>
        public string Name;
    }
}
