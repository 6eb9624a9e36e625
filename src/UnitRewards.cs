using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Set all item in unit rewards popup
/// </summary>
public class UnitRewards : MonoBehaviour
{
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UISprite Picture;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UISprite Icon;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UILabel UnitAmount;

    /// <summary>
    /// Set unit data
    /// </summary>
    /// <param name="amount">How many units?</param>
    /// <param name="iconName">Which picture should be shown?</param>
    public void SetUnitData(int amount, string iconName)
    {
        // Formatted with no decimals in the player's culture, plus an "x" suffix, e.g. 1500 gives
        // "1,500x" under en-US.
        UnitAmount.text = amount.ToString("n0", Player.SP.Culture_Info) + "x";
        Picture.spriteName = iconName;
    }

    /// <summary>
    /// Set time data
    /// </summary>
    /// <param name="time">How much time</param>
    /// <param name="iconName">Which picture should be shown?</param>
    public void SetTimeData(string time, string iconName)
    {
        // The time text is shown exactly as given, with no suffix. It shares the label with the
        // unit amount, so the last call wins.
        UnitAmount.text = time;
        Picture.spriteName = iconName;
    }
}
