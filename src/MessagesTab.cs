using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// messagestab class.
/// </summary>
public class MessagesTab : MonoBehaviour
{
    /// <summary>
    /// Tab/Ctegory section
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public int Category;

    /// <summary>
    /// Called by OnClick event in Unity Editor.
    /// Sets category to active tab.
    /// </summary>
    public void OnClickSetCategory()
    {
        // Clicking the tab already shown is ignored, so its list is not rebuilt.
        if (this.Category != MessageWindow.SP.GetTabId())
        {
            MessageWindow.SP.SetCategory(this.Category);
        }
    }
}
