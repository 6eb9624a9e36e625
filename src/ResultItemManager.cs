#pragma warning disable SA1309
#pragma warning disable SA1401
using UnityEngine;

/// <summary>
/// This class is for the result item.
/// </summary>
public class ResultItemManager : MonoBehaviour
{
    /// <summary>
    /// The name of the player.
    /// </summary>
    public UILabel PlayerName;

    /// <summary>
    /// The invite button picture.
    /// </summary>
    public UISprite ButtonPicture;

    /// <summary>
    /// The item BG.
    /// </summary>
    public UISprite ItemBG;

    /// <summary>
    /// The player identifier.
    /// </summary>
    private string playerId;

    /// <summary>
    /// The status if the friend list of the player is full.
    /// </summary>
    private bool friendListFull;

    /// <summary>
    /// The allow invites.
    /// </summary>
    private bool allowInvites;

    /// <summary>
    /// Sets the data.
    /// </summary>
    /// <param name="id">Id.</param>
    /// <param name="name">Name.</param>
    /// <param name="level">Level.</param>
    /// <param name="friendListFull">If set to <c>true</c> friend list full.</param>
    /// <param name="allowInvites">If set to <c>true</c> allow invites.</param>
    /// <param name="spriteName">Background sprite name.</param>
    public void SetData(string id, string name, int level, bool friendListFull, bool allowInvites, string spriteName)
    {
        this.playerId = id;
        // The label becomes "name (LEVEL: n)" with a translated word, e.g. "Bob (Level: 12)";
        // OnClickInvitePlayer later sends this full text, not the bare name.
        this.PlayerName.text = name + " (" + Translation.SP.GetTranslation("LEVEL") + ": " + level + ")";
        this.friendListFull = friendListFull;
        this.allowInvites = allowInvites;
        this.ItemBG.spriteName = spriteName;

        // The normal button only when an invite can be sent; otherwise red, with the reason given
        // on click.
        if (!this.friendListFull && this.allowInvites)
        {
            this.ButtonPicture.spriteName = "b_small_n";
        }
        else
        {
            this.ButtonPicture.spriteName = "b_small_red_n";
        }
    }

    /// <summary>
    /// Raises the click invite player event.
    /// </summary>
    public void OnClickInvitePlayer()
    {
        // The same rule as the button colour in SetData, so a red button always shows a popup
        // instead of sending.
        if (!this.friendListFull && this.allowInvites)
        {
            // The menu closes before the invite request is sent.
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
            NetworkFunctionsFriends.SP.InviteFriendshipRequest(this.playerId, this.PlayerName.text);
        }
        else
        {
            // A full friend list is reported first; the invites-disallowed message only shows when
            // the list is not full.
            if (this.friendListFull)
            {
                PopupManager.NewPopup(Translation.SP.GetTranslation("ERROR_CODE_63"), Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
            }
            else
            {
                if (!this.allowInvites)
                {
                    PopupManager.NewPopup(Translation.SP.GetTranslation("ERROR_CODE_68"), Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
                }
            }
        }
    }
}
