/*
 * The friend-activity window shows star progress, a fixed row of reward previews in random order,
 * and one card per entry in Friends.SP.FriendActivity.Reward. A chosen reward gets a revealed
 * card; an unchosen one gets a clickable hidden card. Init switches the menu state and calls
 * UpdateData, so calling it again while the window is open just rebuilds the cards. The
 * rewardIsSet flag keeps the preview order across these refreshes. Awake and OnClickCollectReward
 * clear it, so the next UpdateData shuffles again. Collecting needs at least one chosen card and
 * at least as many chosen cards as floor(Stars / 8).
 */
using UnityEngine;
using System.Collections.Generic;

using System.Diagnostics.CodeAnalysis;

public class FriendActivityWindow : MonoBehaviour
{

	#region Properties

	/// <summary>
	/// Reset to 0 and recounted in UpdateData; it equals the number of revealed cards.
	/// </summary>
	public int ChosenCards { get; set; }

	#endregion

	#region Members

	/// <summary>
	/// The sp.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static FriendActivityWindow SP;
	
	/// <summary>
	/// The activity.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite[] Activity;
	
	/// <summary>
	/// The activity reward info.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel ActivityRewardInfo;
	
	/// <summary>
	/// The card background.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject CardBG;
	
	/// <summary>
	/// The cards.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject Cards;
	
	/// <summary>
	/// The cards grid.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public Transform CardsGrid;
	
	/// <summary>
	/// The header animation.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject HeaderAnimation;
	
	/// <summary>
	/// The rewards.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject[] Rewards;
	
	/// <summary>
	/// Card objects created by UpdateData; each call destroys the previous ones.
	/// </summary>
	private List<GameObject> cards = new List<GameObject>();
	
	/// <summary>
	/// Once true, UpdateData only turns chosen previews gold and keeps their order.
	/// </summary>
	private bool rewardIsSet = false;
	
	/// <summary>
	/// Working copy of the reward list; picked entries are removed so no reward is drawn twice.
	/// </summary>
	private List<Friends.ActivityRewardData> remainingRewards = new List<Friends.ActivityRewardData>();
	#endregion
	
	#region Public methods
	
	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init()
	{
		// A repeat call while the window is already open skips the state switch and the header
		// animation.
		if(MenuController.SP.GetState() != MenuController.MenuStates.friendActivity)
		{
			MenuController.SP.SwitchMenuState(MenuController.MenuStates.friendActivity);
			HeaderAnimation.GetComponent<WindowHeader>().Start();
		}
		
		UpdateData();
	}
	
	/// <summary>
	/// Ons the button close.
	/// </summary>
	public void OnClickCloseWindow()
	{
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
	}

	/// <summary>
	/// Ons the click collect reward.
	/// </summary>
	public void OnClickCollectReward()
	{
		int chosenCount = 0;
		for(int i = 0; i < Friends.SP.FriendActivity.Reward.Count; i++)
		{
			if(Friends.SP.FriendActivity.Reward[i].Choosen)
			{
				chosenCount++;	
			}
		}
		if(chosenCount>0)
		{
			// Example: Stars 17 gives floor(17 / 8) = 2, so with one chosen card the still-open
			// warning appears, and with two the collect request is sent.
			if(Mathf.FloorToInt((float)Friends.SP.FriendActivity.Stars / 8f) > chosenCount)
			{
				PopupManager.NewPopup(Translation.SP.GetTranslation("FRIEND_REWARD_OPEN"), Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
			}
			else
			{
				// Cleared before the request, so the next UpdateData shuffles the previews again.
				rewardIsSet = false;
				NetworkFunctionsFriends.SP.CollectFriendActivityRewardRequest();
			} 
		}
		else
		{
			PopupManager.NewPopup(Translation.SP.GetTranslation("NO_FRIEND_REWARD"), Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
		}
	}

	#endregion
	
	#region Private methods
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		if(SP == null)
		{
			SP = this;
		}
		
		rewardIsSet = false;
	}
	
	/// <summary>
	/// Updates the data.
	/// </summary>
	private void UpdateData()
	{
		ChosenCards = 0;
		
		for(int i = 0; i < cards.Count; i++)
		{
			Destroy(cards[i]);		
		}
		
		if(!rewardIsSet)
		{
			remainingRewards.Clear();
			remainingRewards.AddRange(Friends.SP.FriendActivity.Reward);
			
			for(int i = 0; i < Rewards.Length; i++)
			{
				// Random.Range with ints excludes the upper bound. There must be at least as many
				// rewards as Rewards slots, or indexing the emptied list throws.
				int randomIndex = Random.Range(0, remainingRewards.Count);
				
				Rewards[i].SetActive(true);
				
				// The text is the amount followed by "x", e.g. "5x".
				string amount = remainingRewards[randomIndex].Amount + "x";
				string iconName = string.Empty;
				
				if(remainingRewards[randomIndex].Type == Friends.RewardTypes.resource)
				{
					iconName = "ressourceIcon_" + ((int)remainingRewards[randomIndex].Resource);
				}
				else if(remainingRewards[randomIndex].Type == Friends.RewardTypes.coins)
				{
					iconName = "Icon_coin";	
				}
				else if(remainingRewards[randomIndex].Type == Friends.RewardTypes.xp)
				{
					iconName = "icon_star";	
				}
				else if(remainingRewards[randomIndex].Type == Friends.RewardTypes.fight)
				{
					iconName = "icn_fight";	
				}
				else if(remainingRewards[randomIndex].Type == Friends.RewardTypes.shield)
				{
					iconName = "Icon_shield_activ";
					// For shields, the "Nx" text is replaced by a duration built from the amount
					// in seconds.
					amount = TimeAddon.ConvertSecondsToTimeString(remainingRewards[randomIndex].Amount, TimeAddon.TimeFormatOptions.HoursMinutes);
				}
				
				Rewards[i].GetComponent<ActivityReward>().SetResourceData(remainingRewards[randomIndex].Id, amount, iconName, remainingRewards[randomIndex].Choosen);
				remainingRewards.RemoveAt(randomIndex);
			}
			
			rewardIsSet = true;
		}
		else
		{
			// The refresh path can only turn previews gold; it never resets one to the unchosen
			// background.
			for(int i = 0; i < Rewards.Length; i++)
			{
				for(int j = 0; j < Friends.SP.FriendActivity.Reward.Count; j++)
				{
					if(Rewards[i].GetComponent<ActivityReward>().Id == Friends.SP.FriendActivity.Reward[j].Id)
					{
						if(Friends.SP.FriendActivity.Reward[j].Choosen)
						{
							Rewards[i].GetComponent<ActivityReward>().SetActive();
							break;
						}
					}
				}
			}
		}
		
		// Stars above 7 means at least 8, the same threshold that allows one card in
		// OnClickCollectReward.
		if(Friends.SP.FriendActivity.Stars > 7)
		{
			ActivityRewardInfo.text = Translation.SP.GetTranslation("FRIEND_ACTIVITY_INFO");
		}
		else
		{
			ActivityRewardInfo.text = Translation.SP.GetTranslation("NOT_ENOUGH_FRIEND_ACTIVITY");	
		}
		
		// Cards follow the order of the Reward list and are named "Card_" plus the index.
		for(int i = 0; i < Friends.SP.FriendActivity.Reward.Count; i++)
		{
			if(Friends.SP.FriendActivity.Reward[i].Choosen)
			{
				GameObject slot 		= Instantiate(CardBG) as GameObject;
				slot.transform.parent 	= CardsGrid;
				slot.transform.localScale = new Vector3(1, 1, 1);
				slot.transform.localPosition = Vector3.zero;
				// The revealed card gets the list index and reads its data from the shared Reward
				// list.
				slot.GetComponent<ActivityRewardCard>().SetReward(i);
				slot.name				= "Card_" + i;
				cards.Add(slot);

				ChosenCards++;
			}
			else
			{
				GameObject slot 		= Instantiate(Cards) as GameObject;
				slot.transform.parent 	= CardsGrid;
				slot.transform.localScale = new Vector3(1, 1, 1);
				slot.transform.localPosition = Vector3.zero;
				// Collider and button are enabled explicitly so the hidden card responds to
				// clicks.
				slot.GetComponent<BoxCollider>().enabled=true;
				slot.GetComponent<UIButton>().enabled=true;
				slot.name				= "Card_" + i;
				// The hidden card stores the reward Id that SelectCard sends in the choose
				// request.
				slot.GetComponent<ActivityRewardCard>().SetCardId(Friends.SP.FriendActivity.Reward[i].Id);
				cards.Add(slot);
			}
		}

		CardsGrid.GetComponent<UIGrid>().repositionNow = true;

		for(int i = 0; i < Activity.Length; i ++)
		{
			// Stars / 2 is integer division, so CeilToInt gets a whole number and leaves it
			// unchanged. Each pair of stars fills one slot.
			if(i < Mathf.CeilToInt((Friends.SP.FriendActivity.Stars / 2)))
			{
				Activity[i].spriteName = "Friend_Reward_Help_4";
			}
			else if(Friends.SP.FriendActivity.Stars - Mathf.CeilToInt((Friends.SP.FriendActivity.Stars / 2)) * 2 > 0 && i < Mathf.CeilToInt((Friends.SP.FriendActivity.Stars / 2)) + 1)
			{
				Activity[i].spriteName = "Friend_Reward_Help_3";
			}
			else
			{
				Activity[i].spriteName = "Friend_Reward_Help_1";
			}
		}
	}

	#endregion

}
