/*
 * Feeds quest progress from game actions into the mini quest, the time quest and every unsolved
 * story quest, all reached through their static SP instances. Friend visits and fights only stage
 * their results: mini and time quest amounts are parked in MiniQuestTaskAmount and
 * TimeQuestTaskAmount, and story tasks are raised in place with CheckFightQuestState set.
 * CheckFightQuestStates later applies the staged values and clears them. CheckQuestStates instead
 * pushes progress at once through UpdateTimeQuest, UpdateMiniQuest and UpdateStoryQuests.
 */
namespace Assets
{
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using UnityEngine;

  /// <summary>
  /// Quest controller for different quest actions.
  /// </summary>
  public class QuestController : MonoBehaviour
  {
    /// <summary>
    /// The quest controller instance.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static QuestController SP;

    /// <summary>
    /// Saves the friend quest data.
    /// </summary>
    /// <param name="amount">Amount to save in quest data.</param>
    public void SaveFriendQuestData(int amount)
    {
      // The mini quest only records collect tasks here. The amount is staged as passed and
      // replaces any value staged before, for CheckFightQuestStates to apply.
      if (!MiniQuests.SP.MiniQuest.Solved)
      {
        switch (MiniQuests.SP.MiniQuest.Task.Type)
        {
          case StoryQuests.QuestTaskType.collectResource:
          case StoryQuests.QuestTaskType.collectProduct:
            MiniQuests.SP.MiniQuestTaskAmount = amount;
            break;
        }
      }

      // The time quest's solved flag is tested inside the case, and only a positive amount is
      // staged.
      switch (TimeQuests.SP.TimeQuest.Task.Type)
      {
        case StoryQuests.QuestTaskType.collectResource:
        case StoryQuests.QuestTaskType.collectProduct:
          if (!TimeQuests.SP.TimeQuest.Solved && amount > 0)
          {
            TimeQuests.SP.TimeQuestTaskAmount = amount;
          }

          break;
      }

      // Keys are copied to a list so entries can be reached by index. Each unsolved entry's
      // collect tasks gain the amount whatever their Id, and the flag tells CheckFightQuestStates
      // to refresh the story quests.
      List<string> keys = new List<string>(StoryQuests.SP.StoryQuestEntries.Keys);
      for (int i = 0; i < keys.Count; i++)
      {
        if (!StoryQuests.SP.StoryQuestEntries[keys[i]].Solved)
        {
          for (int taskCounter = 0; taskCounter < StoryQuests.SP.StoryQuestEntries[keys[i]].Tasks.Count; taskCounter++)
          {
            // Each task is read into a local, changed, and stored back at the same index below, so
            // the change lands in the task list.
            StoryQuests.TaskData taskData = StoryQuests.SP.StoryQuestEntries[keys[i]].Tasks[taskCounter];
            switch (taskData.Type)
            {
              case StoryQuests.QuestTaskType.collectResource:
              case StoryQuests.QuestTaskType.collectProduct:
                 if (amount > 0)
                 {
                   taskData.Amount += amount;
                   StoryQuests.SP.CheckFightQuestState = true;
                 }
                
                break;
            }

            StoryQuests.SP.StoryQuestEntries[keys[i]].Tasks[taskCounter] = taskData;
          }
        }
      }
    }

    /// <summary>
    /// The save fight quest data.
    /// </summary>
    /// <param name="won">Indicating if the user won.</param>
    /// <param name="percent">The achieved percent.</param>
    /// <param name="fame">The new fame value.</param>
    public void SaveFightQuestData(bool won, int percent, int fame)
    {
      // amount counts toward the mini quest task. finishBattles adds 1 for any fight, winBattles
      // adds 1 on a win, winBattleFully adds 1 on a win with percent 0, and collectLeaguePoints
      // adds fame on a win. Example: a won fight with fame 15 on a collectLeaguePoints task stages
      // 15.
      int amount = 0;
      if (!MiniQuests.SP.MiniQuest.Solved)
      {
        switch (MiniQuests.SP.MiniQuest.Task.Type)
        {
          case StoryQuests.QuestTaskType.finishBattles:
            amount++;
            break;
          case StoryQuests.QuestTaskType.winBattles:
            if (won)
            {
              amount++;
            }

            break;
          case StoryQuests.QuestTaskType.winBattleFully:
            if (won && percent == 0)
            {
              amount++;
            }

            break;
          case StoryQuests.QuestTaskType.collectLeaguePoints:
            if (won)
            {
              amount += fame;
            }

            break;
        }

        // A zero result stages nothing, so a value staged earlier stays until
        // CheckFightQuestStates uses it.
        if (amount > 0)
        {
          MiniQuests.SP.MiniQuestTaskAmount = amount;
        }
      }

      // The time quest part runs only once the time quest has a start time above 0. The story
      // quest loop below sits inside this block too, so story tasks gain fight progress only while
      // that holds.
      if (TimeQuests.SP.TimeQuest.StartTime > 0)
      {
        // amount is reset because it may still hold the mini quest result.
        amount = 0;
        switch (TimeQuests.SP.TimeQuest.Task.Type)
        {
          case StoryQuests.QuestTaskType.finishBattles:
            amount++;
            break;
          case StoryQuests.QuestTaskType.winBattles:
            if (won)
            {
              amount++;
            }

            break;
          case StoryQuests.QuestTaskType.winBattleFully:
            if (won && percent == 0)
            {
              amount++;
            }

            break;
          case StoryQuests.QuestTaskType.collectLeaguePoints:
            if (won)
            {
              amount += fame;
            }

            break;
        }

        if (!TimeQuests.SP.TimeQuest.Solved && amount > 0)
        {
          TimeQuests.SP.TimeQuestTaskAmount = amount;
        }

        // Here story tasks count only league points and full wins; finishBattles and winBattles
        // story tasks are left as they are.
        List<string> keys = new List<string>(StoryQuests.SP.StoryQuestEntries.Keys);
        for (int mapCounter = 0; mapCounter < keys.Count; mapCounter++)
        {
          if (!StoryQuests.SP.StoryQuestEntries[keys[mapCounter]].Solved)
          {
            for (int taskCounter = 0; taskCounter < StoryQuests.SP.StoryQuestEntries[keys[mapCounter]].Tasks.Count; taskCounter++)
            {
              StoryQuests.TaskData taskData = StoryQuests.SP.StoryQuestEntries[keys[mapCounter]].Tasks[taskCounter];
              switch (taskData.Type)
              {
                case StoryQuests.QuestTaskType.collectLeaguePoints:
                  if (won)
                  {
                    taskData.Amount += fame;
                    StoryQuests.SP.CheckFightQuestState = true;
                  }

                  break;
                case StoryQuests.QuestTaskType.winBattleFully:
                  if (won && percent == 0)
                  {
                    taskData.Amount++;
                    StoryQuests.SP.CheckFightQuestState = true;
                  }

                  break;
              }

              StoryQuests.SP.StoryQuestEntries[keys[mapCounter]].Tasks[taskCounter] = taskData;
            }
          }
        }
      }
    }

    /// <summary>
    /// Checks the fight quest states.
    /// </summary>
    public void CheckFightQuestStates()
    {
      // -1 marks that nothing is staged. Each staged value is applied once and then cleared, so a
      // second call without new fight or friend data does nothing. The order is time quest, then
      // mini quest, then story quests.
      if (TimeQuests.SP.TimeQuestTaskAmount > -1)
      {
        TimeQuests.SP.UpdateTimeQuest(TimeQuests.SP.TimeQuestTaskAmount);
        TimeQuests.SP.TimeQuestTaskAmount = -1;
      }

      if (MiniQuests.SP.MiniQuestTaskAmount > -1)
      {
        MiniQuests.SP.UpdateMiniQuest(MiniQuests.SP.MiniQuestTaskAmount);
        MiniQuests.SP.MiniQuestTaskAmount = -1;
      }

      if (StoryQuests.SP.CheckFightQuestState)
      {
        StoryQuests.SP.UpdateStoryQuests();
        StoryQuests.SP.CheckFightQuestState = false;
      }
    }

    /// <summary>
    /// Checks the quest states.
    /// </summary>
    /// <param name="amount">The amount.</param>
    /// <param name="type">The type.</param>
    /// <param name="questItemIds">The quest item ids.</param>
    public void CheckQuestStates(int amount, StoryQuests.QuestTaskType type, List<int> questItemIds)
    {
      // The time quest takes progress only while it is unsolved, started (StartTime above 0) and
      // of the same task type as the event.
      if (!TimeQuests.SP.TimeQuest.Solved)
      {
        if (TimeQuests.SP.TimeQuest.StartTime > 0)
        {
          if (TimeQuests.SP.TimeQuest.Task.Type == type)
          {
            // For item-based types the amount is added once per entry in questItemIds equal to the
            // task Id, so ids [4, 4] with amount 3 on task 4 give 6. visitFriends and
            // produceSpells take the amount as is. Any other type leaves 0, which is still passed
            // to UpdateTimeQuest.
            int taskAmount = 0;
            switch (type)
            {
              case StoryQuests.QuestTaskType.collectResource:
              case StoryQuests.QuestTaskType.collectProduct:
              case StoryQuests.QuestTaskType.produceUnits:
                for (int i = 0; i < questItemIds.Count; i++)
                {
                  if (TimeQuests.SP.TimeQuest.Task.Id == questItemIds[i])
                  {
                    taskAmount += amount;
                  }
                }
                
                break;
              case StoryQuests.QuestTaskType.visitFriends:
              case StoryQuests.QuestTaskType.produceSpells:
                taskAmount = amount;
                break;
            }

            TimeQuests.SP.UpdateTimeQuest(taskAmount);
          }
        }
      }

      if (!MiniQuests.SP.MiniQuest.Solved)
      {
        if (MiniQuests.SP.MiniQuest.Task.Type == type)
        {
          // Same rules as the time quest, except that no start time is needed.
          int taskAmount = 0;
          switch (type)
          {
            case StoryQuests.QuestTaskType.collectResource:
            case StoryQuests.QuestTaskType.collectProduct:
            case StoryQuests.QuestTaskType.produceUnits:
              for (int i = 0; i < questItemIds.Count; i++)
              {
                if (MiniQuests.SP.MiniQuest.Task.Id == questItemIds[i])
                {
                  taskAmount += amount;
                }
              }

              break;
            case StoryQuests.QuestTaskType.visitFriends:
            case StoryQuests.QuestTaskType.produceSpells:
              taskAmount = amount;
              break;
          }

          MiniQuests.SP.UpdateMiniQuest(taskAmount);
        }
      }

      // needUpdate records whether any story task changed, so UpdateStoryQuests runs at most once
      // per call.
      bool needUpdate = false;
      List<string> keys = new List<string>(StoryQuests.SP.StoryQuestEntries.Keys);
      for (int mapCounter = 0; mapCounter < keys.Count; mapCounter++)
      {
        if (!StoryQuests.SP.StoryQuestEntries[keys[mapCounter]].Solved)
        {
          for (int taskCounter = 0; taskCounter < StoryQuests.SP.StoryQuestEntries[keys[mapCounter]].Tasks.Count; taskCounter++)
          {
            if (StoryQuests.SP.StoryQuestEntries[keys[mapCounter]].Tasks[taskCounter].Type == type)
            {
              StoryQuests.TaskData taskData = StoryQuests.SP.StoryQuestEntries[keys[mapCounter]].Tasks[taskCounter];
              // Item-based types add the amount per matching Id. friendInvites, collectSettlers
              // and changeName add it with no Id check. upgradeUnit and upgradeSpell overwrite the
              // amount with the current level from the unit or spell config, and are skipped when
              // the Id is not in that config.
              switch (type)
              {
                case StoryQuests.QuestTaskType.collectResource:
                case StoryQuests.QuestTaskType.produceUnits:
                case StoryQuests.QuestTaskType.produceSpells:
                case StoryQuests.QuestTaskType.buyBuilding:
                case StoryQuests.QuestTaskType.upgradeBuilding:
                case StoryQuests.QuestTaskType.spellOnDuty:
                case StoryQuests.QuestTaskType.unitOnDuty:
                  for (int i = 0; i < questItemIds.Count; i++)
                  {
                    if (StoryQuests.SP.StoryQuestEntries[keys[mapCounter]].Tasks[taskCounter].Id == questItemIds[i])
                    {
                      taskData.Amount += amount;
                      needUpdate = true;
                    }
                  }

                  break;
                case StoryQuests.QuestTaskType.friendInvites:
                case StoryQuests.QuestTaskType.collectSettlers:
                case StoryQuests.QuestTaskType.changeName:
                  taskData.Amount += amount;
                  needUpdate = true;
                  break;
                case StoryQuests.QuestTaskType.upgradeUnit:
                  if (FightingUnits.SP.UnitsConfig.ContainsKey(taskData.Id))
                  {
                    taskData.Amount = FightingUnits.SP.UnitsConfig[taskData.Id].Level;
                    needUpdate = true;
                  }

                  break;
                case StoryQuests.QuestTaskType.upgradeSpell:
                  if (FightingSpells.SP.SpellsConfig.ContainsKey(taskData.Id))
                  {
                    taskData.Amount = FightingSpells.SP.SpellsConfig[taskData.Id].Level;
                    needUpdate = true;
                  }

                  break;
              }

              StoryQuests.SP.StoryQuestEntries[keys[mapCounter]].Tasks[taskCounter] = taskData;
            }
          }
        }
      }

      if (needUpdate)
      {
        StoryQuests.SP.UpdateStoryQuests();
      }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
      // Only the first instance becomes SP; later instances leave it unchanged.
      if (SP == null)
      {
        SP = this;
      }
    }

  }
}
