/*
 * The friend detail window shows the selected friend's name, avatar and visit history. Next and
 * previous buttons step through Friends.SP.PlayerFriends entries whose SlotRelease is 0, and other
 * buttons visit, fight, message or delete that friend. friendId, set only by UpdateData, is the
 * friend every action uses. Init starts the pop-up animation and hides the content, and OnFinish
 * shows it again. After each rebuild, the SetupScrollbar coroutine shows the list background two
 * frames later. visitItems is created in Awake, so UpdateData must not run before Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Diagnostics.CodeAnalysis;

public class FriendInfoWindow : MonoBehaviour
{
	#region Members

	/// <summary>
	/// The sp.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static FriendInfoWindow SP;
	
	/// <summary>
	/// The avatar.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite Avatar;
	
	/// <summary>
	/// The friend detail content.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject FriendDetailContent;
	
	/// <summary>
	/// The name of the friend.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel FriendName;

	/// <summary>
	/// The visit background.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject VisitBG;

	/// <summary>
	/// The visit list background.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject VisitListBG;

	/// <summary>
	/// The visits grid.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject VisitsGrid;
	
	/// <summary>
	/// The window background.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject WindowBG;
	
	/// <summary>
	/// Empty until the first UpdateData. Actions that index PlayerFriends with it throw before
	/// then.
	/// </summary>
	private string friendId = string.Empty;
	
	/// <summary>
	/// Created in Awake; UpdateData destroys and refills the rows it holds.
	/// </summary>
	private List<GameObject> visitItems;
	#endregion
	
	#region Public methods
	
	/// <summary>
	/// Deletes the friend.
	/// </summary>
	public void DeleteFriend()
	{
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
		
		// When the shown sector is not the player's own and a friend is being visited, pending
		// pins are collected and the home sector is requested before the delete.
		if(!Sector.SP.CurrentSector.IsOwner)
		{
			if(Player.SP.CurrentPlayerData.PlayerInteraction.IsVisitFriend)
			{
				if(NetworkFunctionsFriends.SP.FriendPins.Count > 0)
				{
					NetworkFunctionsFriends.SP.CollectPinsRequest();
				}
				
				NetworkFunctionsMap.SP.SectorOverviewRequest(Player.SP.CurrentPlayerData.HomeSector);
			}
		}
		
		// The delete request is sent on every path, after any return home.
		NetworkFunctionsFriends.SP.DeleteFriendRequest(friendId);
	}
	
	/// <summary>
	/// Init the specified id.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	public void Init(string id)
	{
		WindowBG.GetComponent<PopUpAnimation>().StartAnimation();
		FriendDetailContent.SetActive(false);
		UpdateData(id);
	}
	
	/// <summary>
	/// Ons the button close.
	/// </summary>
	public void OnClickCloseWindow()
	{
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
	}

    /// <summary>
    /// Ons the click delete friend.
    /// </summary>
    public void OnClickDeleteFriend()
    {
        // The OK button calls DeleteFriend through its string name.
        PopupManager.NewPopup(Translation.SP.GetTranslation("DELETE_FRIEND_INFO"), Translation.SP.GetTranslation("DELETE_FRIEND_HEADLINE"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "DeleteFriend"));
	}
	
	/// <summary>
	/// Ons the next friend.
	/// </summary>
	public void OnClickNextFriend()
	{
		string friend = string.Empty;
		bool found = false;
		string firstFriend = string.Empty;
		
		// Navigation follows the dictionary's enumeration order.
		foreach(KeyValuePair<string, Friends.FriendData> entry in Friends.SP.PlayerFriends)
		{
			// Entries with a nonzero SlotRelease are skipped by both navigation methods.
			if(entry.Value.SlotRelease == 0)
			{
				// The first eligible key is kept for wrapping around from the end.
				if(firstFriend.Length == 0)
				{
					firstFriend = entry.Key;
				}
				
				if(entry.Key.Equals(friendId))
				{
					found = true;
				}
				else
				{
					// The first eligible key after the current friend becomes the next one.
					if(found)
					{
						friend = entry.Key;
						break;
					}
				}
			}
		}
		
		// Wraps when the current friend is last or not found, e.g. keys A, B, C with C current
		// gives A.
		if(friend.Length == 0 && firstFriend.Length > 0)
		{
			friend = firstFriend;
		}
		
		if(friend.Length > 0)
		{
			UpdateData(friend);
		}
	}
	
	/// <summary>
	/// Ons the open new messages.
	/// </summary>
	public void OnClickOpenNewMessages()
	{
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
		MessageWindow.SP.SetCategory(3);
		MessageWindow.SP.Init();
		// Throws if friendId is not a key, for example before any friend was loaded.
		MessageWindow.SP.SetReceiverName(Friends.SP.PlayerFriends[friendId].Name);
	}
	
	/// <summary>
	/// Ons the previous friend.
	/// </summary>
	public void OnClickPreviousFriend()
	{
		string friend = string.Empty;
		string lastFriend = string.Empty;
		
		foreach(KeyValuePair<string, Friends.FriendData> entry in Friends.SP.PlayerFriends)
		{
			if(entry.Value.SlotRelease == 0)
			{
				// friend holds the last eligible key seen before the current one. If the current
				// friend is the first eligible entry, the fallback is the last key of the whole
				// dictionary, taken without the SlotRelease filter.
				if(entry.Key == friendId)
				{
					List<string> keyList = new List<string>(Friends.SP.PlayerFriends.Keys);
					lastFriend = keyList[keyList.Count - 1];
					break;
				}
				else
				{
					friend = entry.Key;
				}
			}
		}
		
		// Example: A, B, C with B current gives A, and with A current gives C. If the current
		// friend is absent, the loop ends with the last eligible key.
		if(friend.Length == 0 && lastFriend.Length > 0)
		{
			friend = lastFriend;
		}
		
		if(friend.Length > 0)
		{
			UpdateData(friend);
		}
	}
	
	/// <summary>
	/// Ons the start friend fight.
	/// </summary>
	public void OnClickStartFriendFight()
	{
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
		// Passes true, unlike the visit button, which passes false.
		NetworkFunctionsFriends.SP.VisitFriendRequest(friendId, true);
	}
	
	/// <summary>
	/// Ons the visit friend.
	/// </summary>
	public void OnClickVisitFriend()
	{
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
		
		if(NetworkFunctionsFriends.SP.FriendPins.Count > 0)
		{
			NetworkFunctionsFriends.SP.CollectPinsRequest();
		}
		
		// Pins are collected in every case, but the visit request goes out only for a friend other
		// than the one already visited.
		if(Friends.SP.CurrentVisitedFriend.Id != friendId)
		{
			NetworkFunctionsFriends.SP.VisitFriendRequest(friendId, false);
		}
	}
	
	/// <summary>
	/// Ons the finish.
	/// </summary>
	public void OnFinish()
	{
		FriendDetailContent.SetActive(true);
	}
	
	/// <summary>
	/// Updates the data.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	public void UpdateData(string id)
	{
		for(int i = 0; i < visitItems.Count; i++)
		{
			Destroy(visitItems[i]);
		}
		
		visitItems.Clear();
		
		// Hidden here and shown again by SetupScrollbar once the new rows are laid out.
		VisitListBG.gameObject.SetActive(false);
		
		friendId = id;
		
		// Throws KeyNotFoundException if the id is not in PlayerFriends.
		FriendName.text = Friends.SP.PlayerFriends[friendId].Name;
        Avatar.spriteName = "Avatar_" + Friends.SP.PlayerFriends[friendId].AvatarId;
		
		for(int i = 0; i < Friends.SP.PlayerFriends[friendId].Activities.Count; i++)
		{
			GameObject slot 		= Instantiate(VisitBG) as GameObject;
			slot.transform.parent 	= VisitsGrid.transform;
			slot.transform.localScale = new Vector3(1, 1, 1);
			slot.name				= "slot_" + i;
			
			string tab = "tab";
			
			// Rows alternate styles: row 0 gets an empty tab value and row 1 gets "tab".
			if((i % 2) == 0)
			{
				tab = string.Empty;
			}
			
			slot.GetComponent<VisitInfoItemManager>().SetVisitData(tab, Friends.SP.PlayerFriends[friendId].Activities[i].PlayerActivity, Friends.SP.PlayerFriends[friendId].Activities[i].FriendActivity, Friends.SP.PlayerFriends[friendId].Activities[i].Date);
			visitItems.Add(slot);
		}
		
		VisitsGrid.GetComponent<UIGrid>().repositionNow = true;
		// Each call starts another coroutine, so fast repeated calls can leave several running.
		StartCoroutine(SetupScrollbar());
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
		
		visitItems = new List<GameObject>();
	}
	
	/// <summary>
	/// Setups the scrollbar.
	/// </summary>
	/// <returns>
	/// The scrollbar.
	/// </returns>
	private IEnumerator SetupScrollbar()
	{
		// Waits two frames after repositionNow is set before showing the list background.
		for(int i = 0; i < 2; i++)
		{
			yield return new WaitForEndOfFrame();
		}
		
		VisitListBG.gameObject.SetActive(true);
	}

    #endregion
}
