#pragma warning disable SA1309
#pragma warning disable SA1401
using UnityEngine;

/// <summary>
/// This class is for the invites list.
/// </summary>
public class InviteItemManager : MonoBehaviour
{
    /// <summary>
    /// The invite accept button picture.
    /// </summary>
    public GameObject AcceptBTN;

    /// <summary>
    /// The item BG.
    /// </summary>
    public UISprite Background;

    /// <summary>
    /// The player level.
    /// </summary>
    public UILabel PlayerLevel;

    /// <summary>
    /// The name of the player.
    /// </summary>
    public UILabel PlayerName;

    /// <summary>
    /// The invite reject button picture.
    /// </summary>
    public GameObject RejectBTN;

    /// <summary>
    /// The player identifier.
    /// </summary>
    private string playerId;

    /// <summary>
    /// The player name.
    /// </summary>
    private string playerName;

    /// <summary>
    /// Raises the click accept friendship event.
    /// </summary>
    public void OnClickAcceptFriendship()
    {
        // Both flags are cleared before the network call, so the reply does not reopen the invites
        // or friend list.
        NetworkFunctionsFriends.SP.ShowInvites = false;
        NetworkFunctionsFriends.SP.OpenFriendList = false;
        NetworkFunctionsFriends.SP.AcceptFriendshipRequest(this.playerId);
        // The row is changed in place to a message and its buttons hidden, so it cannot be
        // answered twice.
        this.UpdateData("ACCEPT_FRIEND_INVITE");
    }

    /// <summary>
    /// Raises the click reject friendship event.
    /// </summary>
    public void OnClickRejectFriendship()
    {
        NetworkFunctionsFriends.SP.ShowInvites = false;

        NetworkFunctionsFriends.SP.OpenFriendList = false;
        NetworkFunctionsFriends.SP.RejectFriendshipRequest(this.playerId);
        this.UpdateData("REJECT_FRIEND_INVITE");
    }

    /// <summary>
    /// Sets the data.
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="sender">Sender.</param>
    /// <param name="level">Level.</param>
    /// <param name="background">Background sprite name.</param>
    public void SetData(string id, string sender, int level, string background)
    {
        this.Background.spriteName = background;
        this.playerId = id;
        this.playerName = sender;
        this.PlayerName.text = this.playerName;
        this.PlayerLevel.text = level.ToString();
        this.AcceptBTN.SetActive(true);
        this.RejectBTN.SetActive(true);
    }

    /// <summary>
    /// Updates the data.
    /// </summary>
    /// <param name="translation">Translation key.</param>
    private void UpdateData(string translation)
    {
        string text = Translation.SP.GetTranslation(translation);
        // "##PlayerName##" in the translated text is replaced with the sender's name, e.g.
        // "##PlayerName## added" becomes "Bob added".
        text = text.Replace("##PlayerName##", this.playerName);
        this.PlayerName.text = text;
        this.AcceptBTN.SetActive(false);
        this.RejectBTN.SetActive(false);
    }
}
