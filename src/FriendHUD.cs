/*
 * Builds and runs a sideways-scrolling strip of friend cards. SetFriendButtons clones a grid under
 * the scroll view and fills it with one card per friend, then add-friend or unlock-slot cards, and
 * scrolls to a starting card. Cards sit in FriendItems, keyed by creation order 0..n-1. The
 * FriendItemManager on each card calls back through the static SP to highlight, center or visit.
 * DestroyFriendObjects must run before a rebuild, because SetFriendButtons adds keys from 0 again
 * and Dictionary.Add throws on a duplicate key.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class FriendHUD : MonoBehaviour
{
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] 
	public static FriendHUD SP;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject FriendsBG;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public Transform FriendsScrollview;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject ItemGrid;

	/// <summary>
	/// ItemGrid is the prefab and itemGrid is its live clone. SetFriendButtons creates the clone
	/// and DestroyFriendObjects destroys it, so CenterItem needs a build first.
	/// </summary>
	private GameObject itemGrid;

	/// <summary>
	/// List key of the highlighted card. A rebuild sets it to -1 until a card's Update selects one.
	/// </summary>
	public int CurrentFriendId { get; set; }

	public Dictionary<int, GameObject> FriendItems { get; set; }

	public void CenterItem(Transform item)
	{
        this.itemGrid.GetComponent<UICenterOnChild>().CenterOn(item);
	}

    /// <summary>
    /// Walks keys 0..Count-1, which are the keys SetFriendButtons assigns. It centers the first
    /// card whose friend id equals id and does nothing if none matches.
    /// </summary>
    public void CenterItemOnId(string id)
    {
        for (int i = 0; i < this.FriendItems.Count; i++)
        {
            if (this.FriendItems[i].GetComponent<FriendItemManager>().GetFriendId() == id)
            {
                this.itemGrid.GetComponent<UICenterOnChild>().CenterOn(this.FriendItems[i].transform);
                break;
            }
        }
    }

    public void DestroyFriendObjects()
    {
        // Destroys every card, then their grid. The scroll view position and the clip offset are
        // both zeroed, so the next build starts from the origin.
        foreach (KeyValuePair<int, GameObject> item in this.FriendItems)
        {
            Destroy(item.Value);
        }

        this.FriendItems.Clear();
        Destroy(this.itemGrid);

        this.FriendsScrollview.localPosition = new Vector3();
        this.FriendsScrollview.GetComponent<UIPanel>().clipOffset = new Vector2();
    }

    /// <summary>
    /// Resets every card to its idle background and hides every shine, then highlights only listId.
    /// An unknown listId leaves all cards idle and CurrentFriendId unchanged.
    /// </summary>
    public void SetCurrentFriendButton(int listId)
    {
        foreach (KeyValuePair<int, GameObject> item in this.FriendItems)
        {
            if (item.Value.GetComponent<FriendItemManager>().IsInactive)
            {
                item.Value.GetComponent<FriendItemManager>().FriendBG.spriteName = "Karte_i";
            }
            else
            {
                item.Value.GetComponent<FriendItemManager>().FriendBG.spriteName = "Karte_n";
            }

            item.Value.GetComponent<FriendItemManager>().Shine.SetActive(false);
        }

        if (this.FriendItems.ContainsKey(listId))
        {
            if (this.FriendItems[listId].GetComponent<FriendItemManager>().IsInactive)
            {
                this.FriendItems[listId].GetComponent<FriendItemManager>().FriendBG.spriteName = "Karte_i";
            }
            else
            {
                this.FriendItems[listId].GetComponent<FriendItemManager>().FriendBG.spriteName = "Karte_s";
            }

            this.CurrentFriendId = listId;
            this.FriendItems[listId].GetComponent<FriendItemManager>().Shine.SetActive(true);
        }
    }

    public void SetFriendButtons()
    {
        GameObject buttonObj;

        this.itemGrid = Instantiate(ItemGrid, new Vector3(), new Quaternion()) as GameObject;
        this.itemGrid.transform.parent = this.FriendsScrollview;
        this.itemGrid.transform.localScale = new Vector3(1f, 1f, 1f);
        this.itemGrid.transform.localPosition = new Vector3();
        itemGrid.name = "ItemGrid";

        var counter = 0;
        var targetSlot = -1;

        List<string> playerFriendKeys = new List<string>(Friends.SP.PlayerFriends.Keys);
        // Builds MaximumFriends + 1 slots: friends first, then add-friend cards below
        // MaximumFriends, then one last slot. Example with MaximumFriends 3 and two friends: slots
        // 0-1 are friends and slot 2 is add-friend. Slot 3 is an unlock card if
        // CostsForNextFriendSlot > 0, otherwise the bare clone.
        for (int i = 0; i < Player.SP.CurrentPlayerData.PlayerInteraction.MaximumFriends + 1; i++)
        {
            buttonObj = Instantiate(this.FriendsBG, new Vector3(), new Quaternion()) as GameObject;
            buttonObj.transform.parent = this.itemGrid.transform;
            buttonObj.transform.localScale = new Vector3(1f, 1f, 1f);
            buttonObj.name = "slot_" + counter;

            if (i < playerFriendKeys.Count)
            {
                var activityIcon = string.Empty;
                var activityAlpha = 1.0f;

                // The icon is chosen from both activity flags. When both are false, the both-true
                // icon is shown at alpha 0.3.
                if (Friends.SP.PlayerFriends[playerFriendKeys[i]].FriendActivity && Friends.SP.PlayerFriends[playerFriendKeys[i]].PlayerActivity)
                {
                    activityIcon = "icn_menu_kontakte";
                }
                else if (Friends.SP.PlayerFriends[playerFriendKeys[i]].FriendActivity && !Friends.SP.PlayerFriends[playerFriendKeys[i]].PlayerActivity)
                {
                    activityIcon = "icn_help_2";
                }
                else if (!Friends.SP.PlayerFriends[playerFriendKeys[i]].FriendActivity && Friends.SP.PlayerFriends[playerFriendKeys[i]].PlayerActivity)
                {
                    activityIcon = "icn_help_1";
                }
                else if (!Friends.SP.PlayerFriends[playerFriendKeys[i]].FriendActivity && !Friends.SP.PlayerFriends[playerFriendKeys[i]].PlayerActivity)
                {
                    activityIcon = "icn_menu_kontakte";
                    activityAlpha = 0.3f;
                }

                // The gridPos passed here is the grid's world position before the scroll view is
                // shifted below. Each card's Update measures its distance from it.
                buttonObj.GetComponent<FriendItemManager>().SetFriendData(counter, Friends.SP.PlayerFriends[playerFriendKeys[i]].Id, Friends.SP.PlayerFriends[playerFriendKeys[i]].Name, Friends.SP.PlayerFriends[playerFriendKeys[i]].Level, Friends.SP.PlayerFriends[playerFriendKeys[i]].League, Friends.SP.PlayerFriends[playerFriendKeys[i]].AvatarId, Friends.SP.PlayerFriends[playerFriendKeys[i]].SlotRelease, activityIcon, activityAlpha, this.itemGrid.transform.position);
                // When not visiting, targetSlot is the first friend card (0). When visiting, it is
                // the card whose Id matches the visited friend, e.g. 2 for the third friend. It
                // stays -1 with no match or no friends, and then no scroll happens.
                if (targetSlot < 0)
                {
                    var currentPlayerData = Player.SP.CurrentPlayerData;

                    if (currentPlayerData.PlayerInteraction.IsVisitFriend)
                    {
                        if (Friends.SP.CurrentVisitedFriend.Id == Friends.SP.PlayerFriends[playerFriendKeys[i]].Id)
                        {
                            targetSlot = counter;
                        }
                    }
                    else
                    {
                        targetSlot = counter;
                    }
                }
            }
            else
            {

                if (i < Player.SP.CurrentPlayerData.PlayerInteraction.MaximumFriends)
                {
                    buttonObj.GetComponent<FriendItemManager>().SetAddFriendData(counter, this.itemGrid.transform.position);
                }
                else if (Player.SP.CurrentPlayerData.PlayerInteraction.CostsForNextFriendSlot > 0)
                {
                    buttonObj.GetComponent<FriendItemManager>().SetUnlockSlotData(counter, Player.SP.CurrentPlayerData.PlayerInteraction.CostsForNextFriendSlot, this.itemGrid.transform.position);
                }
            }

            this.FriendItems.Add(counter, buttonObj);
            counter++;
        }

        this.CurrentFriendId = -1;
		// Sorting runs before the target position is read, so the x used below is the card's
		// sorted position.
		this.itemGrid.GetComponent<UIWrapContent>().SortAlphabetically();

        // The scroll view moves by -x while the clip offset moves by +x, so the window follows the
        // content and the target card moves toward gridPos. A failure is only logged.
        if (this.FriendItems.ContainsKey(targetSlot))
        {
            try
            {
                this.FriendsScrollview.localPosition = new Vector3(this.FriendItems[targetSlot].transform.localPosition.x * -1f, this.FriendsScrollview.localPosition.y, this.FriendsScrollview.localPosition.z);
                this.FriendsScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(this.FriendItems[targetSlot].transform.localPosition.x, this.FriendsScrollview.GetComponent<UIPanel>().clipOffset.y);
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning(ex);
            }
        }
    }

    public void VisitFriendButton(int listId, string id)
    {
        // Keys that were never built are ignored. Pending pins are collected first. A visit
        // request goes out only when no friend is visited yet (Id null) or a different one is.
        if (this.FriendItems.ContainsKey(listId))
        {
            /**
             * Check, if there are collectable pins
             */
            if (NetworkFunctionsFriends.SP.FriendPins.Count > 0)
            {
                NetworkFunctionsFriends.SP.CollectPinsRequest();
            }

            if (Friends.SP.CurrentVisitedFriend.Id == null || !Friends.SP.CurrentVisitedFriend.Id.Equals(id))
            {
                NetworkFunctionsFriends.SP.VisitFriendRequest(id, false);
            }
        }
    }

    private void Awake()
	{
		if (SP == null)
		{
			SP = this;
		}

        // FriendItems exists only after Awake, so the other methods assume Awake has run.
        this.FriendItems = new Dictionary<int, GameObject>();
    }
}
