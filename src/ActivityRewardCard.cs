/*
 * A reward card in the friend-activity grid that either shows an already chosen reward or, while
 * hidden, lets the player choose one. SetReward fills the icon and label from the entry at an
 * index in Friends.SP.FriendActivity.Reward. SetCardId stores a reward Id for the hidden case.
 * GetReward decides whether choosing costs coins: when it does, it shows either a not-enough-coins
 * popup that leads to the payment window, or a confirmation popup whose OK button calls SelectCard
 * by name. SelectCard sends the choose request only while no other network request is running.
 */
using UnityEngine;

using System.Diagnostics.CodeAnalysis;

public class ActivityRewardCard : MonoBehaviour
{
	
	#region Members

	/// <summary>
	/// Reward Id sent by SelectCard; it stays 0 unless SetCardId has been called on this card.
	/// </summary>
	private int id;
	
	/// <summary>
	/// The reward icon.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite RewardIcon;
	
	/// <summary>
	/// The name of the reward.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel RewardName;
	
	#endregion

	public void GetReward()
	{
	    // A free choice skips both popups and sends the request straight away.
	    if(!Friends.SP.FriendActivity.PayCoins)
	    {
	        this.SelectCard();
	    }
	    else
	    {
	        // The comparison is strict, so a player whose coins exactly equal the price gets the
	        // confirmation popup, not the warning.
	        if(Friends.SP.FriendActivity.CoinsPrice > Player.SP.CurrentPlayerData.Coins)
	        {
				string text = Translation.SP.GetTranslation("ERROR_CODE_87");
	            // The ##Currency## placeholder becomes the price in "n0" format plus the COINS
	            // text, e.g. 1500 with an en-US culture gives "1,500 Coins".
	            text = text.Replace("##Currency##", Friends.SP.FriendActivity.CoinsPrice.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS"));
	            // The button finds its handler by the string "OpenPayment", so renaming that
	            // method silently breaks the button.
	            PopupManager.NewPopup(text, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
	        }
	        else
	        {
	            // The price goes to the popup as a fourth argument, and OK calls SelectCard
	            // through its string name.
	            PopupManager.NewPopup(Translation.SP.GetTranslation("BUY_VISIT_FRIEND_REWARD"), Translation.SP.GetTranslation("BUY_VISIT_FRIEND_REWARD_HEADLINE"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "SelectCard"), Friends.SP.FriendActivity.CoinsPrice);
	        }
	    }
	}

	public void OpenPayment()
	{
		PaymentWindow.SP.Init();	
	}
	
	#region Public methods
	
	/// <summary>
	/// Gets the reward.
	/// </summary>
	public void SelectCard()
	{
		// A click made while a request is in progress is dropped without feedback.
		if(!NetworkController.SP.RequestInProgress)
		{
			NetworkFunctionsFriends.SP.FriendChooseRewardRequest(id);
		}
	}
	
	/// <summary>
	/// Sets the card id.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	public void SetCardId(int id)
	{
		this.id = id;
	}
	
	/// <summary>
	/// Sets the reward.
	/// </summary>
	/// <param name='index'>
	/// Index.
	/// </param>
	public void SetReward(int index)
	{
		// The index must be valid for the Reward list, otherwise the indexer throws; a type
		// matching no branch leaves the icon and label unchanged.
		if(Friends.SP.FriendActivity.Reward[index].Type == Friends.RewardTypes.resource)
		{
			// The sprite and translation keys use the enum's integer value, e.g. resource value 3
			// gives "ressourceIcon_3" and "RESOURCE_3".
			RewardIcon.spriteName = "ressourceIcon_" + ((int)Friends.SP.FriendActivity.Reward[index].Resource);
			RewardName.text = Friends.SP.FriendActivity.Reward[index].Amount + " " + Translation.SP.GetTranslation("RESOURCE_" + ((int)Friends.SP.FriendActivity.Reward[index].Resource));
		}
		else if(Friends.SP.FriendActivity.Reward[index].Type == Friends.RewardTypes.coins)
		{
			RewardIcon.spriteName 	= "Icon_coin";
			RewardName.text 		= Friends.SP.FriendActivity.Reward[index].Amount + " " + Translation.SP.GetTranslation("COINS");
		}
		else if(Friends.SP.FriendActivity.Reward[index].Type == Friends.RewardTypes.xp)
		{
			RewardIcon.spriteName 	= "icon_star";
			RewardName.text 		= Friends.SP.FriendActivity.Reward[index].Amount + " " + Translation.SP.GetTranslation("EXPERIENCE");
		}
		else if(Friends.SP.FriendActivity.Reward[index].Type == Friends.RewardTypes.fight)
		{
			RewardIcon.spriteName 	= "icn_fight";
			RewardName.text 		= Friends.SP.FriendActivity.Reward[index].Amount + " " + Translation.SP.GetTranslation("FIGHT");
		}
		else if(Friends.SP.FriendActivity.Reward[index].Type == Friends.RewardTypes.shield)
		{
			RewardIcon.spriteName 	= "Icon_shield_activ";
			// For shields, Amount is read as seconds and shown as hours and minutes instead of a
			// plain count.
			RewardName.text 		= TimeAddon.ConvertSecondsToTimeString(Friends.SP.FriendActivity.Reward[index].Amount, TimeAddon.TimeFormatOptions.HoursMinutes) + " " + Translation.SP.GetTranslation("SHIELD");
		}
	} 
	#endregion
}
