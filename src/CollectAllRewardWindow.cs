/*
 * Shows the rewards collected from friend visits, XP and resources, as a grid of item prefabs. On
 * close it removes friend pins from the sector and reports the count to quests and achievements.
 * Init rebuilds the grid and stores the count that OnClickCloseWindow reads, so Init must run
 * before the window is closed for those updates to happen.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Diagnostics.CodeAnalysis;
using Assets;

public class CollectAllRewardWindow : MonoBehaviour
{
	#region Members
	
	/// <summary>
	/// The sp.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static CollectAllRewardWindow SP;
	
	/// <summary>
	/// The reward bg.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject RewardBG;
	
	/// <summary>
	/// The reward grid.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public Transform RewardGrid;
	
	/// <summary>
	/// The count passed to Init; a value of 0 or less makes the close handler skip the quest and
	/// achievement checks.
	/// </summary>
	private int amount;
	
	/// <summary>
	/// Rows built by the last Init, destroyed at the start of the next one.
	/// </summary>
	private List<GameObject> rewardItems = new List<GameObject>();
	#endregion
	
	#region Public methods
	
	/// <summary>
	/// Init the specified xp, resources and amount.
	/// </summary>
	/// <param name='xp'>
	/// Xp.
	/// </param>
	/// <param name='resources'>
	/// Resources.
	/// </param>
	/// <param name='amount'>
	/// Amount.
	/// </param>
	public void Init(int xp, List<ResourceCheck.ResourceCostsData> resources, int amount)
	{
		this.amount = amount;
		
		for(int i = 0; i < rewardItems.Count; i++)
		{
			Destroy(rewardItems[i]);	
		}
		
		rewardItems.Clear();

		// The XP row appears only for a positive value; it is named "slot_-1" to keep it apart
		// from resource rows "slot_0", "slot_1", and so on.
		if(xp > 0)
		{
			GameObject slot 		= Instantiate(RewardBG) as GameObject;
			slot.transform.parent 	= RewardGrid;
			slot.transform.localScale = new Vector3(1, 1, 1);
			slot.name				= "slot_" + -1;
			// Uses resource type none and a label such as "1,200 " plus the POINTS text.
			slot.GetComponent<VisitRewardItemManager>().SetData(GameResources.RessourceTyp.none, xp.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("POINTS"));
			rewardItems.Add(slot);
		}

		for(int i = 0; i < resources.Count; i++)
		{
			GameObject slot 		= Instantiate(RewardBG) as GameObject;
			slot.transform.parent 	= RewardGrid;
			slot.transform.localScale = new Vector3(1, 1, 1);
			slot.name				= "slot_" + i;
			// The label's translation key comes from the resource enum's integer value, as in
			// "RESOURCE_" followed by that number.
			slot.GetComponent<VisitRewardItemManager>().SetData(resources[i].Resource, resources[i].Amount.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("RESOURCE_" + ((int)(resources[i].Resource))));
			rewardItems.Add(slot);
		}
		
		// Flags the UIGrid to lay out the new rows.
		RewardGrid.GetComponent<UIGrid>().repositionNow = true;
	}
	
	/// <summary>
	/// Ons the button close.
	/// </summary>
	public void OnClickCloseWindow()
	{
		// Pins are destroyed and the list cleared on every close, whatever the amount.
		for(int i = 0; i < BuildingController.SP.SectorFriendPins.Count; i++)
		{
			Destroy(BuildingController.SP.SectorFriendPins[i]);	
		}
		
		BuildingController.SP.SectorFriendPins.Clear();
		
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
		
		if(amount > 0)
		{
			// An empty list is passed as the last argument to the quest check.
			QuestController.SP.CheckQuestStates(amount, StoryQuests.QuestTaskType.visitFriends, new List<int>());
			AchievmentController.SP.CheckAchievementStates(amount, Achievements.AchievementType.collectFriendSymbols);
		}
	}

	#endregion
	
	#region Mono
	
	private void Awake()
	{
		if(SP == null)
		{
			SP = this;
		}
	}

	#endregion
}
