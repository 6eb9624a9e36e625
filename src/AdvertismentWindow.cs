/*
 * Shows and acts on the advertisement at the head of Advertisement.SP.GameAdvertisement.
 * UpdateAdvertisement fills the background color, the picture and the button label from entry 0
 * and switches the menu to the advertisement state. OnButtonClick and OnClickCloseAdvertisement
 * both consume that entry with RemoveAt(0), so the next advertisement moves to the front. A link
 * equal to "payment", ignoring case, opens the payment window instead of a URL. Every method that
 * reads entry 0 needs the list to be non-empty, or the index throws.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class AdvertismentWindow : MonoBehaviour
{
	[SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static AdvertismentWindow SP;

	[SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite BackgroundColor;

	[SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UITexture BackgroundPicture;

	[SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel OpenLink;

	public void Init()
	{
		base.StartCoroutine(NetworkFunctionsNews.SP.LoadAdvertismentTextures());
	}

	public void OnButtonClick()
	{
		// An empty link means the entry has no target, so the player returns to the game without
		// the start pop-up that the URL path opens.
		if (Advertisement.SP.GameAdvertisement[0].Link.Length > 0)
		{
			if (string.Compare(Advertisement.SP.GameAdvertisement[0].Link, "payment", StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				// On the payment path the menu state is not switched here and is left to the
				// payment window.
				PaymentWindow.SP.Init();
			}
			else
			{
				Application.OpenURL(Advertisement.SP.GameAdvertisement[0].Link);
				MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
				MenuController.SP.OpenStartPopUp();
			}
		}
		else
		{
			MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
		}
		// This runs after every branch, so the entry is consumed whether it opened payment, a URL
		// or nothing.
		Advertisement.SP.GameAdvertisement.RemoveAt(0);
	}

	public void OnClickCloseAdvertisement()
	{
		Advertisement.SP.GameAdvertisement.RemoveAt(0);
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
		MenuController.SP.OpenStartPopUp();
	}

	public void UpdateAdvertisement()
	{
		Color color;
		color = default(Color);
		// This converts the entry's HTML-style color string, such as "#FF0000", into the sprite's
		// Color.
		ColorUtility.TryParseHtmlString(Advertisement.SP.GameAdvertisement[0].BackgroundColor, out color);
		this.BackgroundColor.color = color;
		this.BackgroundPicture.mainTexture = Advertisement.SP.GameAdvertisement[0].Picture;
		// The label choice follows the same three cases as OnButtonClick: payment, URL or a plain
		// return to the game.
		if (Advertisement.SP.GameAdvertisement[0].Link.Length > 0)
		{
			if (string.Compare(Advertisement.SP.GameAdvertisement[0].Link, "payment", StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				this.OpenLink.text = Translation.SP.GetTranslation("FULLSCREEN_ADVERTISEMENT_PAYMENT");
			}
			else
			{
				this.OpenLink.text = Translation.SP.GetTranslation("FULLSCREEN_ADVERTISEMENT_LINK");
			}
		}
		else
		{
			this.OpenLink.text = Translation.SP.GetTranslation("FULLSCREEN_ADVERTISEMENT_OTHER");
		}
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.advertisment);
	}

	/// <summary>
	/// The first instance to wake becomes SP, and later instances leave it unchanged.
	/// </summary>
	private void Awake()
	{
		if (AdvertismentWindow.SP == null)
		{
			AdvertismentWindow.SP = this;
		}
	}
}
