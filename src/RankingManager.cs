using System.Collections.Generic;

using System.Diagnostics.CodeAnalysis;

using UnityEngine;

/// <summary>
/// Class to manage ranking entries.
/// </summary>
public class RankingManager : MonoBehaviour
{
	/// <summary>
	/// Gets or sets the background sprite reference.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite Background;

	/// <summary>
	/// Gets or sets the add friend background sprite reference.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite FriendAddButtonBG;

	/// <summary>
	/// Gets or sets the ranking player league sprite reference.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite League;

	/// <summary>
	/// Gets or sets the message button background sprite reference.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite MessageButtonBG;

	/// <summary>
	/// Gets or sets the ranking player name label reference.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel PlayerName;

	/// <summary>
	/// Gets or sets the ranking player points label reference.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel Points;

	/// <summary>
	/// Gets or sets the duel button background sprite reference.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite PVPButtonBG;

	/// <summary>
	/// Gets or sets the ranking level label reference.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel Rank;

	/// <summary>
	/// A container for every ranking entry.
	/// </summary>
	private Ranking.RankingEntryData rankingEntry;

	/// <summary>
	/// The ranking id.
	/// </summary>
	private int rankingId;

	/// <summary>
	/// A flag to check for existing friendship.
	/// </summary>
	private bool isFriend;

	/// <summary>
	/// Called when add friend button is clicked.
	/// </summary>
	public void OnClickAddFriend()
	{
		// Requests are only sent for other players who are not already friends.
		if (!this.rankingEntry.Id.Equals(Player.SP.CurrentPlayerData.Id) && !this.isFriend)
		{
			// The entry's AddFriend flag decides whether a request is allowed; otherwise an error
			// popup is shown.
			if (this.rankingEntry.AddFriend)
			{
				NetworkFunctionsFriends.SP.InviteFriendshipRequest(this.rankingEntry.Id, this.PlayerName.text);
			}
			else
			{
				PopupManager.NewPopup(
					Translation.SP.GetTranslation("ERROR_CODE_63"),
					Translation.SP.GetTranslation("WARNING"),
					Translation.SP.GetTranslation("BUTTON_OK"));
			}
		}
	}

	/// <summary>
	/// Called when message button is clicked.
	/// </summary>
	public void OnClickSendMessage()
	{
		if (this.rankingEntry.Id != Player.SP.CurrentPlayerData.Id)
		{
			// The entry's SendMessage flag decides whether messaging is allowed.
			if (this.rankingEntry.SendMessage)
			{
				MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
				MessageWindow.SP.SetCategory(3);
				MessageWindow.SP.Init();
				// The receiver name is set after Init so Init cannot clear it.
				MessageWindow.SP.SetReceiverName(this.PlayerName.text);
			}
			else
			{
				PopupManager.NewPopup(
					Translation.SP.GetTranslation("ERROR_CODE_72"),
					Translation.SP.GetTranslation("WARNING"),
					Translation.SP.GetTranslation("BUTTON_OK"));
			}
		}
	}

	/// <summary>
	/// Called when pvp button is clicked.
	/// </summary>
	public void OnClickStartFight()
	{
		if (!this.rankingEntry.Id.Equals(Player.SP.CurrentPlayerData.Id))
		{
			// The category id is passed so the popup can find this player again in the matching
			// ranking list.
			RankingFightPopup.SP.Init(this.rankingEntry, this.rankingId);
			MenuController.SP.SwitchMenuState(MenuController.MenuStates.rankingFight);
		}
	}

	/// <summary>
	/// Init current ranking data.
	/// </summary>
	/// <param name="entry">
	/// Ranking data object.
	/// </param>
	/// <param name="background">
	/// List background sprite collor.
	/// </param>
	/// <param name="rankingId">
	/// Ranking category type
	/// </param>
	public void SetRankingData(Ranking.RankingEntryData entry, string background, int rankingId)
	{
		this.rankingEntry = entry;
		this.Background.spriteName = background;
		this.PlayerName.text = this.rankingEntry.PlayerName;
		this.rankingId = rankingId;
		this.Rank.text = this.rankingEntry.Rank.ToString("n0", Player.SP.Culture_Info);

		// Category 1 shows fame and league; category 2 shows score and clears the league sprite.
		switch (this.rankingId)
		{
			case 1:
				this.Points.text = this.rankingEntry.Fame.ToString("n0", Player.SP.Culture_Info) + " (" + Translation.SP.GetTranslation("LEVEL") + ": " + this.rankingEntry.Level + " )";
				this.League.spriteName = "League_Icon_" + this.rankingEntry.League;
				break;
			case 2:
				this.Points.text = this.rankingEntry.Score.ToString("n0", Player.SP.Culture_Info) + " (" + Translation.SP.GetTranslation("LEVEL") + ": " + this.rankingEntry.Level + " )";
				this.League.spriteName = string.Empty;
				break;
		}

		// Check for friendship
		this.isFriend = false;
		foreach (KeyValuePair<string, Friends.FriendData> item in Friends.SP.PlayerFriends)
		{
			if (item.Value.Id == this.rankingEntry.Id)
			{
				this.isFriend = true;
				break;
			}
		}

		// Button color scheme
		// If its not the active user name
		if (this.rankingEntry.Id != Player.SP.CurrentPlayerData.Id)
		{
			this.MessageButtonBG.spriteName = "b_small_n";

			// If there is no friendship then show active button else show the orange one.
			if (this.isFriend)
			{
				// The "i" sprite marks a button as not usable, the "n" sprite as usable.
				this.FriendAddButtonBG.spriteName = "b_small_i";
			}
			else
			{
				this.FriendAddButtonBG.spriteName = "b_small_n";
			}
			
			// If the player has an active shield show the orange button else the active one.
			if (this.rankingEntry.Shield > 0)
			{
				this.PVPButtonBG.spriteName = "b_small_i";
			}
			else
			{
				this.PVPButtonBG.spriteName = "b_small_n";
			}

			// Only rows of other players get this depth; the own row keeps its prefab depth.
			this.Background.depth = 5;
		}
		else
		{
			// The player's own row has all action buttons shown as not usable.
			this.MessageButtonBG.spriteName = "b_small_i";
			this.FriendAddButtonBG.spriteName = "b_small_i";
			this.PVPButtonBG.spriteName = "b_small_i";
		}
	}
}
