using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class for mini quests of the player.
/// </summary>

public class MiniQuests : MonoBehaviour
{
    #region Structs

    /// <summary>
    /// MiniQuest data structure.
    /// </summary>
    public struct MiniQuestData
    {
        /// <summary>
        /// Cooldown until the next quest is generated.
        /// </summary>
        public float Cooldown;
        /// <summary>
        /// The ID of the quest.
        /// </summary>
        public string Id;
        /// <summary>
        /// Reward of the quest.
        /// </summary>
        public List<StoryQuests.RewardData> Rewards;
        /// <summary>
        /// Cooldown time reset.
        /// </summary>
        public float SkipCooldownCosts;
        /// <summary>
        /// Costs for reset of cooldown.
        /// </summary>
        public int SkipCosts;
        /// <summary>
        /// Flag if the quest is solved.
        /// </summary>
        public bool Solved;
        /// <summary>
        /// The task of the quest that must be solved.
        /// </summary>
        public StoryQuests.TaskData Task;
    }

    #endregion

    #region Properties

    /// <summary>
    /// The daily mini quest.
    /// </summary>
    public MiniQuestData MiniQuest { get; set; }

    /// <summary>
    /// The task amount of the daily mini quest.
    /// </summary>
    public int MiniQuestTaskAmount { get; set; }

    /// <summary>
    /// Singleton quest.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static MiniQuests SP;

    #endregion

    #region Functions

    /// <summary>
    /// Updates the mini quest with the given amount.
    /// </summary>
    /// <param name="amount">the amount that triggers the quests progress.</param>
    public void UpdateMiniQuest(int amount)
    {
        // PlayerData is a struct, so this is a snapshot taken when the method starts.
        Player.PlayerData player = Player.SP.CurrentPlayerData;

        // Quest progress is ignored while the player is in the tutorial.
        if (!player.Tutorial.IsTutorial)
        {
            // Check if the current quest is not time based.
            if (MiniQuest.Cooldown <= 0)
            {
                // increment quest amount
                MiniQuestData insert = MiniQuest;
                // Task is a struct inside the copied quest struct; the whole quest is written back
                // on the next line, or the increment would be lost.
                insert.Task.CurrentAmount += amount;
                MiniQuest = insert;

                // Check if amount reached.
                if (MiniQuest.Task.CurrentAmount >= MiniQuest.Task.Amount)
                {
                    // Reaching or passing the target asks the server for the quest result; a large
                    // amount can push CurrentAmount above Amount.
                    NetworkFunctionsQuest.SP.GetQuest(MiniQuest.Id, (int)MenuController.QuestCategories.Mini);
                }

                // Update Quest progress
                PlayerDataHUD.SP.UpdateQuestProgress();
            }
        }
    }

    /// <summary>
    /// Sets the instance of the Singleton.
    /// </summary>
    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }

        // The value -1 is set before any quest data arrives.
        MiniQuestTaskAmount = -1;
        MiniQuest = new MiniQuestData();
    }

    /// <summary>
    /// Updates the class itself every frame.
    /// </summary>
    private void Update()
    {
        // Runs only while a cooldown is pending; at zero or below nothing counts down and no
        // request is sent.
        if (MiniQuest.Cooldown > 0)
        {
            MiniQuestData insert = MiniQuest;

            insert.Cooldown -= Time.deltaTime;
            // Skip price from the remaining minutes, never below 1. Example: 3600 s gives 60^0.56
            // ≈ 9.9, minus 5 is 4.9, rounded up to 5; 600 s gives about 3.6 − 5 < 1, so 1.
            insert.SkipCooldownCosts = Mathf.CeilToInt(Mathf.Max((Mathf.Pow(insert.Cooldown / 60, 0.56f) - 5), 1));
            MiniQuest = insert;
            // The request fires once, on the frame the cooldown first crosses zero, because the
            // outer check then stops this block.
            if (MiniQuest.Cooldown <= 0)
            {
                // A new mini quest is fetched from the server when the cooldown runs out.
                NetworkFunctionsQuest.SP.GetMiniQuests();
            }
        }
    }

    #endregion
}
