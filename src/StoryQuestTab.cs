/*
 * Tab button that switches the story quest window to its Category.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class StoryQuestTab : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public int Category;

    public void OnClickSetCategory()
    {
        // Clicking the tab that is already active does nothing, so the window is not set up again.
        if (this.Category != StoryQuestWindow.SP.GetQuestCategory())
        {
            StoryQuestWindow.SP.SetCategory(this.Category);
        }
    }
}
