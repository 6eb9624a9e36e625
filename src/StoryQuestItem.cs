/*
 * One clickable entry in the story quest list; it keeps its quest id and hands it to the story
 * quest window when clicked.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class StoryQuestItem : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Background;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject IsFinished;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Title;
    private string ident = string.Empty;

    public string GetQuestId()
    {
        return this.ident;
    }

    public void OnClickSetDetails()
    {
        StoryQuestWindow.SP.ShowDetails(this.ident);
    }

    public void SetBackground(string backgroundName)
    {
        this.Background.spriteName = backgroundName;
    }

    /// <summary>
    /// Resets the background to the default sprite, so any highlight from SetBackground must be
    /// applied after this call.
    /// </summary>
    public void SetItem(string title, bool isFinished, string ident)
    {
        this.ident = ident;
        this.Title.text = title;
        this.Background.spriteName = "b_large_blue_n";
        this.IsFinished.SetActive(isFinished);
    }
}
