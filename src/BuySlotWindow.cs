/*
 * A window for buying one more friend slot. Init writes the cost of the next slot into the label.
 * OnClickBuySlot returns the menu to the in-game state, then shows a not-enough-coins popup or
 * sends the buy request. SP holds the first instance that ran Awake.
 */
using UnityEngine;

using System.Diagnostics.CodeAnalysis;
using Assets;

public class BuySlotWindow : MonoBehaviour
{
	#region Members
	
	/// <summary>
	/// The costs.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel Coins;
	
	/// <summary>
	/// The sp.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static BuySlotWindow SP;
	#endregion
	
	#region Public methods
	public void Init()
	{
		// Formatted with "n0" and the player's culture, so thousands separators follow the locale.
		Coins.text = Player.SP.CurrentPlayerData.PlayerInteraction.CostsForNextFriendSlot.ToString("n0", Player.SP.Culture_Info);
	}
	
	/// <summary>
	/// Ons the button buy slot.
	/// </summary>
	public void OnClickBuySlot()
	{
		// While a request is running the click does nothing, and the window stays open.
		if(!NetworkController.SP.RequestInProgress)
		{
			// The window closes before the coin check, so the warning popup appears over the game
			// view.
			MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
			
			// Strict comparison: coins equal to the cost go on to the buy request.
			if(Player.SP.CurrentPlayerData.Coins < Player.SP.CurrentPlayerData.PlayerInteraction.CostsForNextFriendSlot)
			{
				string text = Translation.SP.GetTranslation("ERROR_CODE_87");
	            text = text.Replace("##Currency##", Player.SP.CurrentPlayerData.PlayerInteraction.CostsForNextFriendSlot.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS"));
	            // "OpenPayment" is looked up by name when OK is pressed.
	            PopupManager.NewPopup(text, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
				SoundController.SP.PlaySound(SoundController.Clips.UIButton);
			}
			else
			{
				NetworkFunctionsFriends.SP.BuySlotRequest();
			}
		}
	}
	
	/// <summary>
	/// Ons the click close window.
	/// </summary>
	public void OnClickCloseWindow()
	{
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
	}
	
	public void OpenPayment()
	{
		PaymentWindow.SP.Init();	
	}
	
	#endregion

	#region Mono

	private void Awake()
	{
		// A later instance never replaces the first one held in SP.
		if(SP == null)
		{
			SP = this;
		}
	}

	#endregion

}
