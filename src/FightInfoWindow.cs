/*
 * Shows how many fights the player has, with an offer to raise the maximum by one when a price is
 * set and the time until the next fight. Update keeps that time current while the window is open.
 * Buying closes the window first. It then either warns about missing coins and offers the payment
 * window, or asks for confirmation before sending the purchase request.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using UnityEngine;
using Assets;

public class FightInfoWindow : MonoBehaviour
{
	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public static FightInfoWindow SP;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public UILabel BuyFightMaximum;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject BuyFightMaximumButton;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public UILabel FightInfo;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject FightInfoContent;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public UILabel PriceBuyMaximum;

	/// <summary>
	/// This field is named Time, so inside this class it hides UnityEngine.Time; Time.deltaTime
	/// would refer to this label.
	/// </summary>
	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public UILabel Time;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject WindowBG;

	public void BuyMaximum()
	{
		NetworkFunctionsPlayer.SP.BuyMaxFightRequest();
	}

	/// <summary>
	/// Content is hidden here and shown again by OnFinish.
	/// </summary>
	public void Init()
	{
		this.WindowBG.GetComponent<PopUpAnimation>().StartAnimation();
		this.FightInfoContent.SetActive(false);
		string info = Translation.SP.GetTranslation("FIGHT_INFO");
		info = info.Replace(
			"##Current##",
			Player.SP.CurrentPlayerData.FightsInfo.CurrentFights.ToString());
		info = info.Replace(
			"##Maximum##",
			Player.SP.CurrentPlayerData.FightsInfo.MaximumFights.ToString());
		this.FightInfo.text = info;

		if (Player.SP.CurrentPlayerData.FightsInfo.PriceMaximum > 0)
		{
			info = Translation.SP.GetTranslation("FIGHT_BY_MAXIMUM");
			// The offer reads from the current maximum to one more, e.g. a maximum of 5 gives 5
			// and 6.
			info = info.Replace(
				"##Current##",
				Player.SP.CurrentPlayerData.FightsInfo.MaximumFights.ToString());
			info = info.Replace(
				"##Maximum##",
				(Player.SP.CurrentPlayerData.FightsInfo.MaximumFights + 1).ToString());
			this.BuyFightMaximum.text = info;
			this.PriceBuyMaximum.text = Player.SP.CurrentPlayerData.FightsInfo.PriceMaximum.ToString(
				"n0",
				Player.SP.Culture_Info);
			this.BuyFightMaximumButton.SetActive(true);
		}
		else
		{
			this.BuyFightMaximum.text = Translation.SP.GetTranslation("NO_MAXIMUM_FIGHTS_BOOSTER_AVAILABLE");
			this.BuyFightMaximumButton.SetActive(false);
		}

		// At the maximum no timer runs, so a dash is shown instead.
		if (Player.SP.CurrentPlayerData.FightsInfo.CurrentFights
		    < Player.SP.CurrentPlayerData.FightsInfo.MaximumFights)
		{
			this.Time.text = TimeAddon.ConvertSecondsToTimeString(
				(int)Player.SP.FightTimeEvent.RemainingTime,
				TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
		}
		else
		{
			this.Time.text = "-";
		}
	}

	public void OnClickBuyMaximum()
	{
		// The window closes before either popup appears.
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
		string text;

		// A price equal to the coins still counts as affordable.
		if (Player.SP.CurrentPlayerData.FightsInfo.PriceMaximum > Player.SP.CurrentPlayerData.Coins)
		{
			text = Translation.SP.GetTranslation("ERROR_CODE_87");
			text = text.Replace(
				"##Currency##",
				Player.SP.CurrentPlayerData.FightsInfo.PriceMaximum + " " + Translation.SP.GetTranslation("COINS"));
			// The OK button refers to OpenPayment by its name as a string, so renaming the method
			// requires changing this string too.
			PopupManager.NewPopup(
				text,
				Translation.SP.GetTranslation("WARNING"),
				new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
			SoundController.SP.PlaySound(SoundController.Clips.Error);
		}
		else
		{
			string msg = Translation.SP.GetTranslation("CONFIRM_BUY_FIGHT_MAXIMUM");
			string headline = Translation.SP.GetTranslation("CONFIRM_BUY_FIGHT_MAXIMUM_HEADLINE");
			// Likewise refers to BuyMaximum by name; the price is passed on to the confirmation
			// popup.
			PopupManager.PopupButton button = new PopupManager.PopupButton(
				Translation.SP.GetTranslation("BUTTON_OK"),
				this,
				"BuyMaximum");
			PopupManager.NewPopup(
				msg,
				headline,
				button,
				Player.SP.CurrentPlayerData.FightsInfo.PriceMaximum);
		}
	}

	public void OnClickClose()
	{
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
	}

	public void OnFinish()
	{
		this.FightInfoContent.SetActive(true);
	}

	public void OpenPayment()
	{
		PaymentWindow.SP.Init();
	}

	private void Awake()
	{
		if (SP == null)
		{
			SP = this;
		}
	}

	/// <summary>
	/// Refreshes the timer every frame while the window is open and below the maximum; remaining
	/// time is truncated to whole seconds.
	/// </summary>
	private void Update()
	{
		if (MenuController.SP.GetState() == MenuController.MenuStates.fightInfo
		    && Player.SP.CurrentPlayerData.FightsInfo.CurrentFights
		    < Player.SP.CurrentPlayerData.FightsInfo.MaximumFights)
		{
			this.Time.text = TimeAddon.ConvertSecondsToTimeString(
				(int)Player.SP.FightTimeEvent.RemainingTime,
				TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
		}
	}
}
