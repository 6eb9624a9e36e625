/*
 * Shows the starter package offer and starts its purchase. Init plays the window animation, shows
 * the loader and requests the package from NetworkFunctionsPayment. UpdateData fills price,
 * discount, money info and item slots from PaymentPackages.SP.StarterPackage and the matching
 * store product, then swaps the loader for the content. BuyPackage refuses in the editor or off
 * the live server and otherwise hands the package ident to PaymentController.
 */
using UnityEngine;
using System.Diagnostics.CodeAnalysis;

public class StarterPacketWindow : MonoBehaviour {
	//init sender
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static StarterPacketWindow SP;
	
	// Menu Elements
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject Coins;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel Discount;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite[] ItemIcon;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel[] ItemNames;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel MoneyInfo;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel Price;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject WindowBG;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject Loader;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject Content;
	
	/// <summary>
	/// Purchase runs only outside the editor on the live server and only when the package ident is
	/// not empty.
	/// </summary>
	public void BuyPackage(){
		if(Application.isEditor || !Player.SP.IsLiveServer){
			PopupManager.NewPopup("Kein Payment auf dem DEV Server",Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
			return;
		}
		//make purchase
		if(PaymentPackages.SP.StarterPackage.Ident.Length > 0){
			// Hides the starter package HUD button and moves the first payment button before the
			// purchase begins.
			PlayerDataHUD.SP.StarterPackageButton.SetActive(false);
			PlayerDataHUD.SP.FirstPaymentButton.transform.localPosition = new Vector3(-40, 480, 0);
			PaymentController.SP.Purchase(PaymentPackages.SP.StarterPackage.Ident);
		}
	}
	
	public void Init()
	{
		WindowBG.GetComponent<PopUpAnimation>()
			.StartAnimation();
		Loader.SetActive(true);
		Content.SetActive(false);
		NetworkFunctionsPayment.SP.GetStarterPackage();
	}
	
	public void OnClickCloseWindow()
	{
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
	}

	/// <summary>
	/// Finds the store product whose id equals the package ident; if there is none it only logs,
	/// but the content is still shown.
	/// </summary>
	public void UpdateData() {
		int package = -1;
		for(int i =0; i < PaymentController.SP.StoreController.products.all.Length; i++){
			if(PaymentController.SP.StoreController.products.all[i].definition.id == PaymentPackages.SP.StarterPackage.Ident){
				package = i;
				break;
			}
		}
		if(package >= 0){
			// Coins is the package coin count times the base exchange factor, rounded down.
			int coins = Mathf.FloorToInt(PaymentPackages.SP.StarterPackage.Coins * PaymentController.SP.GetBaseExchangeFactor());
			// Discount compares price to that coin value. For example, coins 10 and price 4.99
			// give 49.9 and then 49, so the label shows 51%.
			int discount = 100 - Mathf.FloorToInt(((float)PaymentController.SP.StoreController.products.all[package].metadata.localizedPrice / (float)coins)*100);
			
			// The price shows two decimals, then the ISO currency code and an asterisk.
			Price.text = PaymentController.SP.StoreController.products.all[package].metadata.localizedPrice.ToString("f2")+" "+PaymentController.SP.StoreController.products.all[package].metadata.isoCurrencyCode+"*";
			
			string text = Translation.SP.GetTranslation("STARTER_PACKAGE_DISCOUNT");
			text = text.Replace("##Discount##",discount+"%");
			Discount.text = text;
			
			text = Translation.SP.GetTranslation("STARTER_PACKAGE_MONEY_INFO");
			text = text.Replace("##Money##",coins+" "+PaymentController.SP.GetCurrency());
			MoneyInfo.text = text;
			
			// The shared Coins object starts hidden and is shown only when an item with Id -1
			// moves it under its slot.
			Coins.SetActive(false);
			// Item i fills ItemNames[i] and ItemIcon[i], so both arrays need at least as many
			// entries as the package has items.
			for(var i =0; i < PaymentPackages.SP.StarterPackage.Items.Count; i++){
				// Id 0 or above is a resource, -1 stands for coins and -2 for fights; any other
				// negative Id leaves its slot unchanged.
				if(PaymentPackages.SP.StarterPackage.Items[i].Id > -1){
					ItemNames[i].text = "[5FDC57FF]"+PaymentPackages.SP.StarterPackage.Items[i].Amount+"[-]\n"+Translation.SP.GetTranslation("RESOURCE_"+PaymentPackages.SP.StarterPackage.Items[i].Id);
					ItemIcon[i].spriteName = "ressourceIcon_"+PaymentPackages.SP.StarterPackage.Items[i].Id;
				}
				else if(PaymentPackages.SP.StarterPackage.Items[i].Id == -1){
					ItemNames[i].text = "[5FDC57FF]"+PaymentPackages.SP.StarterPackage.Items[i].Amount+"[-]\n"+Translation.SP.GetTranslation("COINS");
					ItemIcon[i].spriteName = string.Empty;
					Coins.SetActive(true);
					Coins.transform.parent = ItemIcon[i].gameObject.transform;
					Coins.transform.localPosition = new Vector3(0,0,0);
					Coins.transform.localScale = new Vector3(1,1,1);
				}else if(PaymentPackages.SP.StarterPackage.Items[i].Id == -2){
					ItemNames[i].text = "[5FDC57FF]"+PaymentPackages.SP.StarterPackage.Items[i].Amount+"[-]\n"+Translation.SP.GetTranslation("FIGHT_MAXIMUM");
					ItemIcon[i].spriteName = "icn_fight";
				}
			}
		}
		else{
			Debug.Log("Package not found");
		}
		
		// Swaps the loader for the content on the first update only; later calls leave both as
		// they are.
		if(!Content.activeSelf)
		{
			Content.SetActive(true);
			Loader.SetActive(false);
		}
	}
	
	private void Awake()
	{
		if(SP == null)
		{
			SP = this;
		}
	}
}
