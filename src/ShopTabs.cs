using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Class for showing the shop according category and subcategory.
/// </summary>
public class ShopTabs : MonoBehaviour
{
    /// <summary>
    /// Stores the category of the shop.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public int Category;

    /// <summary>
    /// Stores the subcategory of the shop.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public int SubCategory;

    /// <summary>
    /// Selects to show the correct category and subcategory.
    /// </summary>
    public void OnClickSetCategory()
    {
        // The window is only told to switch when the category or subcategory differs, so clicking
        // the active tab does nothing.
        if (this.Category != ShopWindow.SP.GetShopCategory() || this.SubCategory != ShopWindow.SP.GetShopSubCategory())
        {
            ShopWindow.SP.SetShopCategory(this.Category, this.SubCategory);    
        }
    }
}
