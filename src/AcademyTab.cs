using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Code for the tab buttons in the academy window.
/// </summary>
public class AcademyTab : MonoBehaviour
{
    /// <summary>
    /// Determines which category to view on the academy window.
    /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public int Category;

    /// <summary>
    /// Changes the category to view in the academy window.
    /// </summary>
    public void OnClickSetCategory()
    {
        // Clicking the tab that is already open does nothing, so the current category is not set
        // again.
        if (Category != AcademyWindow.SP.GetTabId())
        {
            AcademyWindow.SP.SetTab(Category);
        }
    }
}
