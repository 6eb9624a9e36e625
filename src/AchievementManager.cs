/// <summary>
/// <para>Class for the achievement prefab item.</para>
/// <para>Handles set the achievement infos.</para>
/// </summary>
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// <para>Class for the achievement prefab item.</para>
/// <para>Handles set the achievement infos.</para>
/// </summary>
public class AchievementManager : MonoBehaviour
{
    /// <summary>
    /// <para>A reference of the description label in the achievement overview item.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel AchievementDescription;

    /// <summary>
    /// <para>A reference of the name label in the achievement overview item.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel AchievementName;

    /// <summary>
    /// <para>A reference of the amount grid in the achievement overview item.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIGrid AmountGrid;

    /// <summary>
    /// <para>A reference of the progress unit prefab.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ProgressUnit;

    /// <summary>
    /// <para>A reference of the step sprite in the achievement overview item.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Step;

    /// <summary>
    /// <para>A reference of the reward icon sprite in the achievement overview item.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite RewardIcon;

    /// <summary>
    /// <para>A reference of the reward label in the achievement overview item.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel RewardAmount;

    /// <summary>
    /// <para>The reward holder gameobject reference to deactivate if it is a final state.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Reward;

    /// <summary>
    /// <para>The rate of achievement progress in percent.</para>
    /// </summary>
    private float percentAmount;

    /// <summary>
    /// <para>A list with instantiated progress units for the achievement item.</para>
    /// </summary>
    private List<GameObject> amountUnits = new List<GameObject>();

    /// <summary>
    /// <para>Sets the achievement overview datas.</para>
    /// </summary>
    /// <param name="current">The current progress value.</param>
    /// <param name="max">The maximum step value.</param>
    /// <param name="step">The achievement step number.</param>
    /// <param name="icon">The icon number.</param>
    /// <param name="rewardType">The achievement reward type.</param>
    /// <param name="rewardAmount">The amount of the achievement reward.</param>
    public void SetAchievementData(int current, int max, int step, int icon, int rewardType, int rewardAmount)
    {
        // The name is built from the category, the rank word and the step, each a separate
        // translation key.
        this.AchievementName.text = Translation.SP.GetTranslation("ACHIEVEMENT_" + icon) + " " + Translation.SP.GetTranslation("ACHIEVEMENT_RANK") + " " + Translation.SP.GetTranslation("ACHIEVEMENT_STEP_" + step);
        // From step 10 on, the maximum is left out and only the current value is shown.
        if (step < 10)
        {
            this.AchievementDescription.text = current.ToString("n0", Player.SP.Culture_Info) + " / " + max.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("ACHIEVEMENT_TODO_" + icon);
        }
        else
        {
            this.AchievementDescription.text = current.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("ACHIEVEMENT_TODO_" + icon);
        }

        // The sprite name combines the category and the step, for example category 3 at step 2
        // gives Achievement_Category_3_Step_2.
        this.Step.spriteName = "Achievement_Category_" + icon + "_Step_" + step;

        // The fraction decides how many of the 25 progress units are lit.
        this.percentAmount = (float)current / (float)max;
        // A reward type of -1 hides the reward. Type 2 shows the star icon and type 3 the coin
        // icon.
        if (rewardType == -1)
        {
            this.Reward.SetActive(false);
        }
        else
        {
            this.Reward.SetActive(true);
            this.RewardAmount.text = rewardAmount.ToString("n0", Player.SP.Culture_Info);
            if (rewardType == 2)
            {
                this.RewardIcon.spriteName = "icon_star";
            }
            else if (rewardType == 3)
            {
                this.RewardIcon.spriteName = "Icon_coin";
            }
        }

        // Each call adds 25 units to the grid and to the list. Earlier units are not removed here.
        for (int i = 0; i < 25; i++)
        {
            var go = Instantiate(this.ProgressUnit, Vector3.zero, default(Quaternion)) as GameObject;
            go.transform.parent = this.AmountGrid.transform;
            go.transform.localScale = new Vector3(1, 1, 1);
            go.transform.localPosition = Vector3.zero;
            go.name = "amount_" + this.amountUnits.Count;

            // Each unit stands for 4 percent. For example, 30 of 120 gives 0.25, and 0.25 / 0.04 =
            // 6.25, so units 0 to 6 are lit.
            if (i < (this.percentAmount / 0.04f))
            {
                go.GetComponent<UISprite>().spriteName = "zeit_a";
            }
            else
            {
                go.GetComponent<UISprite>().spriteName = "zeit_i";
            }

            this.amountUnits.Add(go);
        }

        // The grid is repositioned once after all 25 units are added.
        this.AmountGrid.GetComponent<UIGrid>().repositionNow = true;
    }
}
