/*
 * Shows a popup listing resource types with amounts, plus a coin price that can be paid instead.
 * The caller must run Init first, because it stores the action state and price that both click
 * handlers read. Closing returns to a menu chosen by the action state. Buying with coins either
 * hands off to the component that owns that action, or shows a warning whose OK button opens the
 * payment window. The first instance to wake up becomes the shared SP reference.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

public class BuyResourcePopUp : MonoBehaviour
{
	#region ENUMERATOR

	/// <summary>
	/// Records which flow opened the popup, and selects both the menu to return to on close and the
	/// component that receives a coin purchase.
	/// </summary>
	public enum ActionStates
	{
		none,
		buyBuilding,
		upgradeBuilding,
		removeObstacle,
		academyUpgrade,
		produceUnit,
		produceSpell,
		wareProduction,
		buyNextWall,
	}

	#endregion

	#region FIELDS

	/// <summary>
	/// Gets the singleton instance of this class.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static BuyResourcePopUp SP;

    /// <summary>
    /// Show amount coin
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel BuyNow;

    /// <summary>
    /// Contain the resources UIGameObject.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject[] Resource;

    /// <summary>
    /// Contain the resources amount text.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel[] ResourceAmount;

    /// <summary>
    /// Contain the resources sprites.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite[] ResourceIcon;

    /// <summary>
    /// Contain the resources name.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel[] ResourceName;

	/// <summary>
	/// Stays none, the enum's first member and so its default, until Init runs.
	/// </summary>
	private ActionStates actionState;
	/// <summary>
	/// Zero until Init runs; shown in BuyNow and compared against the player's Coins.
	/// </summary>
	private int buyWithCoinsPrice;

	#endregion

	/// <summary>
	/// Initializes the buy resources pop up.
	/// </summary>
	public void Init(Dictionary<GameResources.RessourceTyp, int> info, int buyWithCoinsPrice, ActionStates actionState)
	{        
        // After the loop this equals the smaller of info.Count and Resource.Length, which is the
        // first slot to hide.
        int indexer = 0;

		this.actionState = actionState;
		this.buyWithCoinsPrice = buyWithCoinsPrice;

		// The error sound plays on every Init.
		SoundController.SP.PlaySound(SoundController.Clips.Error);// Sound Feedback
        foreach (KeyValuePair<GameResources.RessourceTyp, int> entry in info)
        {
			// Entries beyond the slot count are dropped, so four entries with three slots fill
			// three, taken in the dictionary's enumeration order.
			if (indexer < this.Resource.Length)
            {
				this.Resource[indexer].SetActive(true);
				// Sprite and translation keys come from the numeric enum value, so a type with
				// value 2 gives "ressourceIcon_2" and "RESOURCE_2".
				ResourceIcon[indexer].spriteName = "ressourceIcon_" + (int)entry.Key;
				// "n0" adds group separators and no decimals in the player's culture, so 12345
				// becomes "12,345" under en-US.
				ResourceAmount[indexer].text = entry.Value.ToString("n0", Player.SP.Culture_Info);
				ResourceName[indexer].text = Translation.SP.GetTranslation("RESOURCE_" + (int)entry.Key);
				indexer++;
			}
		}		

		// Only the first slot moves: to y 35 for a single entry, otherwise y 60. This uses
		// info.Count, so an empty dictionary takes the y 60 branch.
		if (info.Count == 1)
		{
			Resource[0].transform.localPosition = new Vector3(-62.52f, 35f, 0f);
		}
		else
		{
			Resource[0].transform.localPosition = new Vector3(-62.52f, 60f, 0f);
		}

		// The price here has no culture formatting, unlike the amounts and the warning text.
		BuyNow.text = this.buyWithCoinsPrice.ToString();        

		// Hides slots still active from an earlier Init with more entries; with an empty
		// dictionary every slot is hidden.
		for (int i = indexer; i < Resource.Length; i++)
		{
			Resource[i].SetActive(false);
		}
    }
	
	public void OnClickCloseWindow()
	{
		switch (actionState)
		{
            // Wall placement is reset before returning to the game view.
            case ActionStates.buyNextWall:
                BuildingController.SP.ResetWallPlacement();
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
                break;
            case ActionStates.buyBuilding:
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.shop);
                break;
            case ActionStates.academyUpgrade:
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
                break;
            case ActionStates.upgradeBuilding:
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
                break;
            case ActionStates.produceUnit:
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
                break;
            case ActionStates.produceSpell:
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
                break;
            case ActionStates.wareProduction:
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
                break;
            // Covers none and removeObstacle.
            default:
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
                break;
		}
	}    

	public void OnClickOpenResourceShop()
	{
		// The comparison is strict, so a price equal to the player's Coins goes on to the
		// purchase.
		if (this.buyWithCoinsPrice > Player.SP.CurrentPlayerData.Coins)
        { 
			string message = Translation.SP.GetTranslation("ERROR_CODE_87");
			message = message.Replace("##Currency##", this.buyWithCoinsPrice.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS"));
			// The OK button names OpenPayment as a string on this component, so renaming that
			// method must be matched here.
			PopupManager.NewPopup(message, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
            SoundController.SP.PlaySound(SoundController.Clips.Error);
		}
        else
        {
            // none has no case, so nothing happens, and this handler never closes the popup
            // itself.
            switch (this.actionState)
            {
                case ActionStates.buyBuilding:
                    ShopWindow.SP.BuyBuildingByCoins();
                    break;
                case ActionStates.academyUpgrade:
                    AcademyWindow.SP.StartUpgradeWithCoins();
                    break;
                case ActionStates.produceUnit:
                    UnitProduction.SP.ProduceWithCoins();
                    break;
                case ActionStates.upgradeBuilding:
                    UpgradeBuilding.SP.UpgradeWithCoins();
                    break;
                case ActionStates.removeObstacle:
                    ObstacleRemove.SP.RemoveObstacleWithCoins();
                    break;
                case ActionStates.wareProduction:
                    ProductionTab.SP.ProduceWithCoins();
                    break;
                case ActionStates.buyNextWall:
                    BuildingController.SP.PlaceNextWall(true);
                    break;
            }
        }
	}

	public void OpenPayment()
	{
		PaymentWindow.SP.Init();
	}

    private void Awake()
    {
        // A later instance does not replace the first one.
        if (SP == null)
        {
            SP = this;
        }
    }
}
