using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Set all content for unlocking units. Connect item with grid and Gameobject
/// </summary>
public class UnlockItemManager : MonoBehaviour
{
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UILabel ItemName;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UISprite Picture;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UISprite Resource;

    /// <summary>
    /// Set item
    /// </summary>
    /// <param name="itemName">Which item should be shown?</param>
    /// <param name="picture">Which picture should be shown?</param>
    /// <param name="resourceIcon">Which resorce should be shown?</param>
    public void SetItem(string itemName, string picture, string resourceIcon)
    {
        // Each call overwrites all three values. The strings are shown as given, and the two
        // sprite names must match sprite names the widgets can resolve.
        ItemName.text = itemName;
        Picture.spriteName = picture;
        Resource.spriteName = resourceIcon;
    }
}
