#pragma warning disable 1591

using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// This class represents a slot child of the production slots grid
/// </summary>
[SuppressMessage("StyleCop.CSharp.MaintainabilityRules",
    "SA1401:FieldsMustBePrivate",
    Justification = "Reviewed.")]
public class SlotChildren : MonoBehaviour
{
    //Properties
    #region Components
    public UIFilledSprite Close;
    public GameObject Picture;
    public UILabel SlotIndex;
    public UISprite SlotBG;
    public UIProgressBar ProductionBar;
    public UILabel ProductionTime;
    #endregion // Components

    #region Slot Data
    /// <summary>
    /// The queue index handed to the abort call when this slot is removed.
    /// </summary>
    public int ProdIndex { get; set; }
    #endregion // Slot Data

    /// <summary>
    /// Raises the click remove production event.
    /// </summary>
    public void OnClickRemoveProduction()
    {
        // Aborting only works while the unit production view is shown; otherwise the click does
        // nothing.
        if (BuildingOverviewWindow.SP.UnitProductionContent.activeSelf)
        {
            UnitProduction.SP.OnClickAbortProduction(ProdIndex);
        }
    }
}
