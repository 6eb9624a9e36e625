/*
 * Drives one card in the friend strip. One of three setup methods makes it a friend card, an
 * add-friend card or an unlock-slot card, and the click handlers branch on the state those set.
 * Every frame Update measures the card's distance from the grid position recorded at setup. Nearer
 * cards are drawn larger and on top, and a card within 0.2 is selected through FriendHUD.SP. A
 * setup method must run before any click, since the handlers read friendId.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class FriendItemManager : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject AddButton;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite FriendActivity;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite FriendBG;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite FriendLeague;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel FriendLevel;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject FriendLevelBG;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel FriendName;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite FriendPicture;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel SlotLockedInfo;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite SlotLockedBG;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite InfoBTNBG;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite InfoBTNIcon;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Item;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Shine;

    /// <summary>
    /// An empty friendId marks an add or unlock card. A slotPrice above 0 marks an unlock card, and
    /// a slotRelease above 0 marks a friend whose slot is still locked.
    /// </summary>
    private string friendId;
    /// <summary>
    /// World position of the grid at setup, which is Update's reference point.
    /// </summary>
    private Vector3 gridPos;
    private int listId;
    private int slotPrice;
    private int slotRelease;

    /// <summary>
    /// True for unlock cards and locked friend cards. FriendHUD keeps the inactive background for
    /// these when highlighting.
    /// </summary>
    public bool IsInactive { get; set; }

    public string GetFriendId()
    {
        return this.friendId;
    }

    public void OnClickOpenFriendInfo()
    {
        FriendInfoWindow.SP.Init(this.friendId);
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.friendInfo);
    }

    /// <summary>
    /// Acts only on cards with an empty id. A price set by SetUnlockSlotData opens the buy-slot
    /// window, while an add-friend card (price reset to 0) opens player search.
    /// </summary>
    public void OnClickAddFriend()
    {
        if (this.friendId.Length == 0)
        {
            if (this.slotPrice > 0)
            {
                BuySlotWindow.SP.Init();
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.unlockSlot);
            }
            else
            {
                SearchWindow.SP.SetSearchParameters(1);
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.searchPlayer);
            }
        }
    }

    public void OnClickVisitFriend()
    {
        // Only unlocked friend cards start a visit. The card is centered first, then FriendHUD
        // decides whether a request is needed.
        if (this.friendId.Length > 0 && this.slotRelease == 0)
        {
            FriendHUD.SP.CenterItem(this.gameObject.transform);
            FriendHUD.SP.VisitFriendButton(this.listId, this.friendId);
        }
    }

    public void SelectFriend()
    {
        // Update calls this every frame while the card is within 0.2. The guard stops it from
        // resetting all cards each frame.
        if (FriendHUD.SP.CurrentFriendId != this.listId)
        {
            FriendHUD.SP.SetCurrentFriendButton(this.listId);
        }
    }

    public void SetAddFriendData(int listId, Vector3 gridPos)
    {
        // Clears the id and price so a reused card does not keep an earlier friend or price.
        // slotRelease is ignored while friendId is empty.
        this.friendId = string.Empty;
        this.IsInactive = false;
        this.slotPrice = 0;
        this.listId = listId;

        this.FriendLevelBG.gameObject.SetActive(false);
        this.FriendPicture.gameObject.SetActive(false);
        this.FriendActivity.gameObject.SetActive(false);
        this.FriendLeague.gameObject.SetActive(false);
        this.InfoBTNBG.gameObject.SetActive(false);
        this.SlotLockedBG.gameObject.SetActive(false);
        this.FriendBG.spriteName = "Karte_n";
        this.FriendName.text = Translation.SP.GetTranslation("ADD_FRIEND");
        this.AddButton.gameObject.SetActive(true);
        this.gridPos = gridPos;
    }

    public void SetFriendData(int listId, string id, string name, int level, int league, int avatarId, int slotRelease, string activityIcon, float activityAlpha, Vector3 gridPos)
    {
        this.friendId = id;
        this.listId = listId;
        this.slotPrice = 0;

        this.AddButton.gameObject.SetActive(false);
        this.FriendBG.spriteName = "Karte_n";
        this.FriendLevel.text = level.ToString();
        this.FriendLeague.spriteName = "League_Icon_" + league;
        this.FriendPicture.spriteName = "Avatar_" + avatarId;
        this.slotRelease = slotRelease;

        // A positive slotRelease is read as seconds after the Unix epoch and shown as
        // day.month.year hours:minutes in place of the name. The friend details are hidden behind
        // the locked background, and the card becomes inactive, so OnClickVisitFriend ignores it.
        if (this.slotRelease > 0)
        {
            this.IsInactive = true;

            System.DateTime timestamp = new System.DateTime(1970, 1, 1, 0, 0, 0);
            timestamp = timestamp.AddSeconds(this.slotRelease);

            this.FriendName.text = timestamp.ToString("dd.MM.yy HH:mm");

            this.FriendBG.spriteName = "Karte_i";
            this.FriendLevelBG.gameObject.SetActive(false);
            this.FriendPicture.gameObject.SetActive(false);
            this.FriendLeague.gameObject.SetActive(false);
            this.FriendActivity.gameObject.SetActive(false);
            this.SlotLockedBG.gameObject.SetActive(true);
            this.InfoBTNBG.gameObject.SetActive(false);
        }
        else
        {
            // An unlocked friend shows name, level, league, avatar and an activity icon at the
            // given alpha.
            this.IsInactive = false;

            this.FriendName.text = name;
            this.FriendBG.spriteName = "Karte_n";
            this.FriendActivity.spriteName = activityIcon;
            this.FriendActivity.alpha = activityAlpha;

            this.FriendLevel.gameObject.SetActive(true);
            this.FriendLeague.gameObject.SetActive(true);
            this.FriendPicture.gameObject.SetActive(true);
            this.FriendActivity.gameObject.SetActive(true);
            this.InfoBTNBG.gameObject.SetActive(true);
            this.SlotLockedBG.gameObject.SetActive(false);
        }

        this.gridPos = gridPos;
    }

    public void SetUnlockSlotData(int listId, int price, Vector3 gridPos)
    {
        this.friendId = string.Empty;
        this.IsInactive = true;
        // The price routes OnClickAddFriend to the buy-slot window.
        this.slotPrice = price;
        this.listId = listId;

        this.FriendLevelBG.gameObject.SetActive(false);
        this.FriendPicture.gameObject.SetActive(false);
        this.FriendActivity.gameObject.SetActive(false);
        this.FriendLeague.gameObject.SetActive(false);
        this.InfoBTNBG.gameObject.SetActive(false);
        this.SlotLockedBG.gameObject.SetActive(false);
        this.FriendBG.spriteName = "Karte_i";
        this.FriendName.text = Translation.SP.GetTranslation("BUY_SLOT");
        this.AddButton.gameObject.SetActive(true);
        this.gridPos = gridPos;
    }

    private void Update()
    {
        // Rounded to 4 decimals. An exact 0 becomes 0.01 so 100/distance stays finite.
        float distance = (float)System.Math.Round(Vector3.Distance(this.gridPos, this.gameObject.transform.position), 4);
        
        if (distance == 0) distance = 0.01f;
        if (distance < 0.25f)
        {
            // The second test implies the first, so scaling happens only below 0.15, e.g. 0.1
            // gives 1.15. Between 0.15 and 0.25 the scale keeps its last value.
            if (1.25f - distance > 1
                && 1.15f - distance > 1)
            {
                this.Item.transform.localScale = new Vector3(1.25f - distance, 1.25f - distance, 1f);
            }

            // Depth grows as the card nears the reference point, so it draws above its neighbours.
            // At distance 0.1 the base is 1000: background and shine 1001, text and icons 1002,
            // level and lock backgrounds 1003, their labels 1004, buttons 1201/1202. The base is
            // 400 at 0.25 and 10000 at 0.01.
            this.FriendBG.depth = Mathf.CeilToInt(100f / distance) + 1;
            this.Shine.GetComponent<UISprite>().depth = Mathf.CeilToInt(100f / distance) + 1;
            this.FriendName.depth = Mathf.CeilToInt(100f / distance) + 2;
            this.FriendPicture.depth = Mathf.CeilToInt(100f / distance) + 2;
            this.FriendActivity.depth = Mathf.CeilToInt(100f / distance) + 2;
            this.FriendLeague.depth = Mathf.CeilToInt(100f / distance) + 2;
            this.FriendLevelBG.GetComponent<UISprite>().depth = Mathf.CeilToInt(100f / distance) + 3;
            this.FriendLevel.depth = Mathf.CeilToInt(100f / distance) + 4;
            this.SlotLockedBG.depth = Mathf.CeilToInt(100f / distance) + 3;
            this.SlotLockedInfo.depth = Mathf.CeilToInt(100f / distance) + 4;

            this.AddButton.GetComponent<UISprite>().depth = Mathf.CeilToInt(100f / distance) + 201;
            this.InfoBTNBG.depth = Mathf.CeilToInt(100f / distance) + 201;
            this.InfoBTNIcon.depth = Mathf.CeilToInt(100f / distance) + 202;

            if (distance < 0.2f)
            {
                this.SelectFriend();
            }
        }
        else
        {
            // Beyond 0.25 the card returns to unit scale and the fixed idle depths 1-4 and
            // 201-202, the same layering without the base.
            this.Item.transform.localScale = new Vector3(1f, 1f, 1f);

            this.FriendBG.depth = 1;
            this.Shine.GetComponent<UISprite>().depth = 1;
            this.FriendName.depth = 2;
            this.FriendPicture.depth = 2;
            this.FriendActivity.depth = 2;
            this.FriendLeague.depth = 2;
            this.FriendLevelBG.GetComponent<UISprite>().depth = 3;
            this.FriendLevel.depth = 4;
            this.SlotLockedBG.depth = 3;
            this.SlotLockedInfo.depth = 4;

            this.AddButton.GetComponent<UISprite>().depth = 201;
            this.InfoBTNBG.depth = 201;
            this.InfoBTNIcon.depth = 202;
        }
    }
}
