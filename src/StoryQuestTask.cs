/*
 * One task row in the story quest details. SetTaskData fills in the text, progress and icon, and a
 * click opens the quest link only while the task is not yet done.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class StoryQuestTask : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Description;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Icon;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite QuestProgress;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Rendering;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite QuestLinkBTN;
    /// <summary>
    /// Set by SetTaskData; when true, clicking the link button does nothing.
    /// </summary>
    private bool isResolved;
    private int taskId;
    private StoryQuests.QuestTaskType type;

    public void OnClickOpenQuestLink()
    {
        if (!this.isResolved)
        {
            StoryQuestWindow.SP.OpenQuestLink(this.type, this.taskId);
        }
    }

    /// <summary>
    /// A task counts as done once currentAmount reaches maxAmount, so a maxAmount of 0 or less
    /// always counts as done.
    /// </summary>
    public void SetTaskData(
        string iconName,
        string task,
        int currentAmount,
        int maxAmount,
        bool useRendering,
        bool useProgressIcon,
        StoryQuests.QuestTaskType taskType,
        int taskId)
    {
        this.type = taskType;
        this.taskId = taskId;
        this.Description.text = task;
        this.QuestProgress.gameObject.SetActive(useProgressIcon);
        if (currentAmount >= maxAmount)
        {
            // A done task always shows the green check, even when useProgressIcon is false.
            this.QuestProgress.gameObject.SetActive(true);
            this.QuestProgress.spriteName = "icn_yes";
            this.QuestProgress.color = Color.green;
            this.QuestLinkBTN.spriteName = "b_small_i";
            this.isResolved = true;
        }
        else
        {
            if (useProgressIcon)
            {
                this.QuestProgress.spriteName = "icn_close";
                this.QuestProgress.color = Color.red;
            }
            else
            {
                // Without a progress icon, the count is appended in red colour markup; for
                // example, 3 of 10 adds " ([FF0000]3 / 10[-])" to the text.
                this.Description.text += " ([FF0000]" + currentAmount + " / " + maxAmount + "[-])";
            }

            this.isResolved = false;
            this.QuestLinkBTN.spriteName = "b_small_n";
        }

        // useRendering chooses which of the two sprites shows iconName; the other one is hidden.
        if (useRendering)
        {
            this.Icon.gameObject.SetActive(false);
            this.Rendering.gameObject.SetActive(true);
            this.Rendering.spriteName = iconName;
        }
        else
        {
            this.Icon.gameObject.SetActive(true);
            this.Rendering.gameObject.SetActive(false);
            this.Icon.spriteName = iconName;
        }
    }
}
