/*
 * Fills one reward entry of the quest finished popup with a formatted amount and a single visible
 * sprite.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class QuestRewards : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Icon;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ResourceAmount;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Rendering;

    /// <summary>
    /// Formats the amount in the player's culture and hides both sprites, then shows only the one
    /// chosen by isUnit: true uses Rendering, false uses Icon.
    /// </summary>
    public void SetResourceData(bool isUnit, int amount, string iconName)
    {
        this.ResourceAmount.text = amount.ToString("n0", Player.SP.Culture_Info);
        this.Rendering.gameObject.SetActive(false);
        this.Icon.gameObject.SetActive(false);
        if (isUnit)
        {
            this.Rendering.spriteName = iconName;
            this.Rendering.gameObject.SetActive(true);
        }
        else
        {
            this.Icon.spriteName = iconName;
            this.Icon.gameObject.SetActive(true);
        }
    }
}
