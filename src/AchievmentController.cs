/*
 * Adds progress to the player's achievement of a given type and, when an achievement still below
 * step 10 reaches its next threshold, asks the ranking network layer to request achievements
 * again. The first instance to wake registers itself as the static SP.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class AchievmentController : MonoBehaviour {
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static AchievmentController SP;
    
	public void CheckAchievementStates(int amount, Achievements.AchievementType type)
	{
		// Types with no entry in PlayerAchievements are ignored.
		if (Achievements.SP.PlayerAchievements.ContainsKey((int)type))
		{
			Achievements.AchievementData achievement = Achievements.SP.PlayerAchievements[(int)type];
			achievement.CurrentAmount += amount;
			Achievements.SP.PlayerAchievements [(int)type] = achievement;
			
			// At step 10 or above no request is sent, though progress still accumulates.
			if(Achievements.SP.PlayerAchievements[(int)type].Step < 10)
			{
				if(Achievements.SP.PlayerAchievements[(int)type].CurrentAmount >= Achievements.SP.PlayerAchievements[(int)type].NextAmount)
				{
					NetworkFunctionsRanking.SP.GetAchievmentsRequest();
				}
			}
			
		}
	}

    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }
}
