#pragma warning disable SA1309
#pragma warning disable SA1401
using UnityEngine;

/// <summary>
/// This class is for the requests list.
/// </summary>
public class RequestItemManager : MonoBehaviour
{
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
    /// The reject button.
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
    /// Raises the click reject friendship event.
    /// </summary>
    public void OnClickRejectFriendship()
    {
        // Clearing both flags keeps the network reply from opening other windows.
        NetworkFunctionsFriends.SP.ShowInvites = false;
        NetworkFunctionsFriends.SP.OpenFriendList = false;
        // A sent request is withdrawn through the same reject call used for received invites.
        NetworkFunctionsFriends.SP.RejectFriendshipRequest(this.playerId);
        this.UpdateData();
    }

    /// <summary>
    /// Sets the data.
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="name">Name.</param>
    /// <param name="level">Level.</param>
    /// <param name="background">Background sprite name.</param>
    public void SetData(string id, string name, int level, string background)
    {
        this.Background.spriteName = background;
        this.playerId = id;
        this.playerName = name;
        this.PlayerName.text = this.playerName;
        this.PlayerLevel.text = level.ToString();
        this.RejectBTN.SetActive(true);
    }

    /// <summary>
    /// Updates the data.
    /// </summary>
    private void UpdateData()
    {
        // The row shows a cancel message with "##PlayerName##" replaced by the name, and the
        // button is hidden so it cannot be sent twice.
        string text = Translation.SP.GetTranslation("CANCEL_FRIEND_INVITE");
        text = text.Replace("##PlayerName##", this.playerName);
        this.PlayerName.text = text;
        this.RejectBTN.SetActive(false);
    }
}
