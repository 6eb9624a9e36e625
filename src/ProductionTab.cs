/*
 * Drives one building's production tab. Init rebuilds the tab for a building id: it makes ten
 * slider segments, thirty amount segments and one row for each input resource, then calls
 * UpdateInfo. UpdateInfo picks one of three states: producing, output waiting to be collected, or
 * idle. All figures come from the Production, Storage and Player singletons, looked up by
 * currentBuildingId. SetSliderValue turns the ProductBar value into currentProductCount, and the
 * start and coin-purchase requests send that count. Update refreshes countdowns and segment bars
 * every frame using the building and event indices set by Init and UpdateInfo, so those must run
 * first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

public class ProductionTab : MonoBehaviour
{
	/// <summary>
	/// Shared instance. SetInstance assigns it only while it is still null, so the first caller
	/// keeps it.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static ProductionTab SP;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject AmountAni;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UIGrid AmountGrid;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject BoosterBTN;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject BoosterInactiveBTN;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject BoosterInactiveBTNShine;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel BoosterPrice;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel BoosterTimeInfo;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject Collect;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject CollectBTNAnimation;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject ContentObject;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel CurrentProduce;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite CurrentProduceIcon;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject ItemData;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject Plus;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel ProduceAmount;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UIGrid ProduceGrid;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject Producing;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel ProductAmount;
	/// <summary>
	/// Its value from 0 to 1 is the production slider. SetSliderValue scales it by MaxProduction
	/// into currentProductCount, and SetProductionSlider shows it on the ten segment sprites.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UIProgressBar ProductBar;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite ProductIcon;
	/// <summary>
	/// Prefab for slider segments. Instances need a UISprite, whose spriteName SetProductionSlider
	/// swaps between the lit and dark look.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject ProductionControlUnit;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel ProductionName;

	/// <summary>
	/// Prefab for amount segments. Instances need a UISprite, which UpdateInfo and Update switch
	/// between "zeit_a" and "zeit_i".
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject ProgressUnit;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject Resource1;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel Resource1Amount;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite Resource1Icon;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject Resource2;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel Resource2Amount;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite Resource2Icon;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject Resource3;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel Resource3Amount;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite Resource3Icon;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject ResourceAnimation1;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite ResourceAnimationPicture;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UIGrid RessourceGrid;

	/// <summary>
	/// Prefab for input rows. It must carry a ResourceChildren component, which SetResource, Init,
	/// UpdateInfo and SetSliderValue fetch.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject RessourcePrefab;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel Scaling1;
	/// <summary>
	/// Shows the chosen or running amount as "xN". SetProductionSlider and SetupProductionAmount
	/// move it to the height of the first lit slider segment, and its colour marks a resource
	/// shortage.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel Scaling2;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel Scaling4;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel SkipProductionCosts;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject SliderAnimation;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite SlideSwitch;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject Start;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject StartBTN;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject StartBTNAnimation;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel StartProduceTime;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite StartProductionIcon;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject Thumb;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite TimeBG;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject TimeShine;
	/// <summary>
	/// -1 when BoosterTimeEvents has no entry for the current building, otherwise the index of that
	/// building's booster timer; UpdateInfo and Update both test it before indexing.
	/// </summary>
	private int boosterTimeIndex;

	/// <summary>
	/// The thirty amount segments made in Init, lit in proportion to CurrentAmountStorage over
	/// ProducingAmount at 3% per segment.
	/// </summary>
	private List<GameObject> amountUnits = new List<GameObject>();
	/// <summary>
	/// Key into Production.SP.WareProductions for every lookup in this class; only Init and
	/// OpenSkipCurrentProduction change it.
	/// </summary>
	private string currentBuildingId = string.Empty;
	/// <summary>
	/// Units the slider currently selects. Only SetSliderValue sets it, and a value of zero makes
	/// OnClickStartProduction do nothing.
	/// </summary>
	private int currentProductCount;
	/// <summary>
	/// The ten slider segments made in Init, in the order they were added to ProduceGrid.
	/// </summary>
	private List<GameObject> productionControlUnits = new List<GameObject>();
	/// <summary>
	/// One row for each input resource, keyed by resource type and filled by SetResource.
	/// UpdateInfo and SetSliderValue skip any input that has no entry here.
	/// </summary>
	private Dictionary<GameResources.RessourceTyp, GameObject> startProductionInfo = new Dictionary<GameResources.RessourceTyp, GameObject>();

	private List<GameObject> timeUnits = new List<GameObject>();
	/// <summary>
	/// Seconds left on the running production, recomputed every frame in Update.
	/// </summary>
	private float time;
	/// <summary>
	/// Index into Production.SP.TimeEvents of the current building's timer. Unlike
	/// boosterTimeIndex, UpdateInfo leaves it unchanged when no event matches.
	/// </summary>
	private int timeIndex;
	/// <summary>
	/// Slider value saved while the buy-resource menu is open, so the idle branch of UpdateInfo can
	/// restore it. 0 means a default is computed instead.
	/// </summary>
	private float tmpBarValue;
	/// <summary>
	/// Scratch buffer for translated popup text.
	/// </summary>
	private string text = string.Empty;

	/// <summary>
	/// Called from the OK button of the OnClickBuyBooster popup, and ignored while another request
	/// is running. If the player has too few coins, it shows the insufficient-currency popup, whose
	/// OK opens the payment window. Otherwise it sends the booster purchase for the current
	/// building. A price equal to the balance counts as affordable.
	/// </summary>
	public void BuyBooster()
	{
		if (!NetworkController.SP.RequestInProgress)
		{
			if (Production.SP.WareProductions[currentBuildingId].BoosterPrice > Player.SP.CurrentPlayerData.Coins)
			{
				// The ERROR_CODE_87 text holds a ##Currency## placeholder. It is replaced with the
				// needed amount, grouped for the player's culture, followed by the translated coin
				// name.
				text = Translation.SP.GetTranslation("ERROR_CODE_87");
				text = text.Replace("##Currency##", Production.SP.WareProductions[currentBuildingId].BoosterPrice.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS"));
				PopupManager.NewPopup(text, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
				SoundController.SP.PlaySound(SoundController.Clips.Error);
			}
			else
			{
				NetworkFunctionsProduction.SP.BuyBooster(currentBuildingId);
			}
		}
	}

	/// <summary>
	/// Requests collection of the building's stored output, and does nothing while a request is
	/// running. OnClickClearStorage calls it directly or through the fill-to-limit popup.
	/// </summary>
	public void ClearStorage()
	{
		if (!NetworkController.SP.RequestInProgress)
		{
			NetworkFunctionsProduction.SP.GetProducts(currentBuildingId, false);
		}
	}

	public void DeactivateResourceAnimation1()
	{
		ResourceAnimation1.SetActive(false);
	}

	/// <summary>
	/// Rebuilds the whole tab for buildingID. The content stays hidden during the rebuild, and the
	/// loader background is hidden only when the content is shown at the end. Objects made by an
	/// earlier Init are destroyed and their lists and map cleared before new ones are made, so
	/// repeated calls do not stack rows. The method reads Input[0], so the production needs at
	/// least one input.
	/// </summary>
	public void Init(string buildingID)
	{
		ContentObject.SetActive(false);
		currentBuildingId = buildingID;
		// Tab, product and recipe icons all use the sprite name "ressourceIcon_" followed by the
		// numeric value of the resource type.
		BuildingOverviewWindow.SP.SetActionTabIcon("ressourceIcon_" + (int)Production.SP.WareProductions[currentBuildingId].Resource);
		Scaling1.text = "0 " + Translation.SP.GetTranslation("PRODUCTION_UNIT");
		Scaling2.text = "x0";
		Scaling4.text = Production.SP.WareProductions[currentBuildingId].MaxAmountStorage.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("PRODUCTION_UNIT");
		CurrentProduce.text = "0";
		ProductBar.value = 0f;
		foreach (KeyValuePair<GameResources.RessourceTyp, GameObject> kvp in startProductionInfo)
		{
			// Destroy only removes the objects at the end of the frame, but the references are
			// dropped below, so the new rows start from an empty map.
			Destroy(kvp.Value);
		}

		for (int i = 0; i < productionControlUnits.Count; i++)
		{
			Destroy(productionControlUnits[i]);
		}

		productionControlUnits.Clear();
		for (int i = 0; i < timeUnits.Count; i++)
		{
			Destroy(timeUnits[i]);
		}

		timeUnits.Clear();
		for (int i = 0; i < amountUnits.Count; i++)
		{
			Destroy(amountUnits[i]);
		}

		amountUnits.Clear();
		startProductionInfo.Clear();
		// Seconds for one unit: 3600 divided by the hourly ProductionRate, rounded up. For
		// example, a rate of 7 gives 514.3, shown as 515 seconds.
		int secondsPerUnit = Mathf.CeilToInt(3600f / Production.SP.WareProductions[currentBuildingId].ProductionRate);
		StartProduceTime.text = TimeAddon.ConvertSecondsToTimeString(secondsPerUnit, TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
		StartProductionIcon.spriteName = "ressourceIcon_" + (int)Production.SP.WareProductions[currentBuildingId].Resource;
		CurrentProduceIcon.spriteName = "ressourceIcon_" + (int)Production.SP.WareProductions[currentBuildingId].Resource;
		ProductionName.text = Translation.SP.GetTranslation("RESOURCE_" + (int)Production.SP.WareProductions[currentBuildingId].Resource);
		// Ten slider segments, so SetProductionSlider can map the bar value onto them in tenths.
		for (int i = 0; i < 10; i++)
		{
			GameObject newUnit = Instantiate(ProductionControlUnit, new Vector3(), new Quaternion()) as GameObject;
			newUnit.transform.parent = ProduceGrid.transform;
			newUnit.transform.localScale = new Vector3(1f, 1f, 1f);
			newUnit.transform.localPosition = new Vector3();
			newUnit.name = "production_" + productionControlUnits.Count;
			productionControlUnits.Add(newUnit);
		}

		// Asks the grid to lay out its new children. SetupProductionAmount waits for frames before
		// it reads their positions.
		ProduceGrid.GetComponent<UIGrid>().repositionNow = true;
		StartCoroutine(SetupProductionAmount());
		// Thirty amount segments, each standing for 3% in the fill loops of UpdateInfo and Update.
		for (int i = 0; i < 30; i++)
		{
			GameObject newUnit = Instantiate(ProgressUnit, new Vector3(), new Quaternion()) as GameObject;
			newUnit.transform.parent = AmountGrid.transform;
			newUnit.transform.localScale = new Vector3(1f, 1f, 1f);
			newUnit.transform.localPosition = new Vector3();
			newUnit.name = "amount_" + amountUnits.Count;
			amountUnits.Add(newUnit);
		}

		AmountGrid.GetComponent<UIGrid>().repositionNow = true;
		// Makes one row per input. Each row shows the per-unit amount over stock, in red when
		// Amount times currentProductCount exceeds stock and green otherwise. currentProductCount
		// still holds whatever SetSliderValue last stored, and SetSliderValue later rewrites these
		// labels with the scaled amount.
		for (int i = 0; i < Production.SP.WareProductions[currentBuildingId].Input.Count; i++)
		{
			SetResource(Production.SP.WareProductions[currentBuildingId].Input[i].Resource, Production.SP.WareProductions[currentBuildingId].Input[i].Amount, "ressourceIcon_" + (int)Production.SP.WareProductions[currentBuildingId].Input[i].Resource);
			Color col = Color.white;
			// For example, Amount 4, count 3 and stock 10 give 12 > 10, so the row is red.
			if (Production.SP.WareProductions[currentBuildingId].Input[i].Amount * currentProductCount > Storage.SP.StorageResources[Production.SP.WareProductions[currentBuildingId].Input[i].Resource].Amount)
			{
				col = Color.red;
			}
			else
			{
				col = Color.green;
			}

			startProductionInfo[Production.SP.WareProductions[currentBuildingId].Input[i].Resource].GetComponent<ResourceChildren>().SetResourceAmountAsString(col, Production.SP.WareProductions[currentBuildingId].Input[i].Amount.ToString("n0", Player.SP.Culture_Info) + " / " + Storage.SP.StorageResources[Production.SP.WareProductions[currentBuildingId].Input[i].Resource].Amount.ToString("n0", Player.SP.Culture_Info));
		}

		RessourceGrid.GetComponent<UIGrid>().repositionNow = true;
		// Position of the recipe block: one input uses the first position, any other count uses
		// the second.
		if (Production.SP.WareProductions[currentBuildingId].Input.Count == 1)
		{
			ItemData.transform.localPosition = new Vector3(597, -273, 0);
		}
		else
		{
			ItemData.transform.localPosition = new Vector3(514.3f, -273, 0);
		}

		// Two inputs fill Resource1 and Resource2, joined by the plus sign. Any other count shows
		// only Input[0], in Resource3.
		if (Production.SP.WareProductions[currentBuildingId].Input.Count == 2)
		{
			Resource1.SetActive(true);
			Resource2.SetActive(true);
			Resource3.SetActive(false);
			Plus.SetActive(true);
			Resource1Amount.text = Production.SP.WareProductions[currentBuildingId].Input[0].Amount.ToString() + "x";
			Resource1Icon.spriteName = "ressourceIcon_" + (int)Production.SP.WareProductions[currentBuildingId].Input[0].Resource;
			Resource2Amount.text = Production.SP.WareProductions[currentBuildingId].Input[1].Amount.ToString() + "x";
			Resource2Icon.spriteName = "ressourceIcon_" + (int)Production.SP.WareProductions[currentBuildingId].Input[1].Resource;
		}
		else
		{
			Resource1.SetActive(false);
			Resource2.SetActive(false);
			Resource3.SetActive(true);
			Plus.SetActive(false);
			Resource3Amount.text = Production.SP.WareProductions[currentBuildingId].Input[0].Amount.ToString() + "x";
			Resource3Icon.spriteName = "ressourceIcon_" + (int)Production.SP.WareProductions[currentBuildingId].Input[0].Resource;
		}

		// The recipe always shows a single unit of product.
		ProductAmount.text = "1x";
		ProductIcon.spriteName = "ressourceIcon_" + (int)Production.SP.WareProductions[currentBuildingId].Resource;
		// Clearing the saved slider value makes the idle branch of UpdateInfo compute a fresh
		// default for this building.
		tmpBarValue = 0f;
		UpdateInfo();
		if (!ContentObject.activeSelf)
		{
			BuildingOverviewWindow.SP.LoaderBG.SetActive(false);
			ContentObject.SetActive(true);
		}
	}

	/// <summary>
	/// Opens a confirmation popup. ##Hours## becomes BoosterTime, given in seconds and shown as
	/// hours and minutes, and the price is passed to the popup. OK calls BuyBooster, which does the
	/// coin check.
	/// </summary>
	public void OnClickBuyBooster()
	{
		text = Translation.SP.GetTranslation("BOOST_PORDUCTION");
		text = text.Replace("##Hours##", TimeAddon.ConvertSecondsToTimeString(Production.SP.WareProductions[currentBuildingId].BoosterTime, TimeAddon.TimeFormatOptions.HoursMinutes));
		PopupManager.NewPopup(text, Translation.SP.GetTranslation("BOOST_PORDUCTION_HEADLINE"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "BuyBooster"), Production.SP.WareProductions[currentBuildingId].BoosterPrice);
	}

	/// <summary>
	/// Checks the shared storage before collecting. If there is room for all stored output, it
	/// collects at once. If there is partial room, it offers to fill up to the limit or upgrade the
	/// storage. If the storage is full, it only offers the upgrade. For example, MaxAmount 100,
	/// CurrentAmount 90 and 25 stored give 115 &gt; 100, so the popup reads "10 / 25" followed by
	/// the resource name.
	/// </summary>
	public void OnClickClearStorage()
	{
		if (Storage.SP.CurrentAmount < Storage.SP.MaxAmount)
		{
			if (Production.SP.WareProductions[currentBuildingId].CurrentAmountStorage + Storage.SP.CurrentAmount <= Storage.SP.MaxAmount)
			{
				ClearStorage();
			}
			else
			{
				int fillAmount = Storage.SP.MaxAmount - Storage.SP.CurrentAmount;
				text = Translation.SP.GetTranslation("FILL_STORAGE_TO_LIMIT");
				text = text.Replace("##Resource##", fillAmount + " / " + Production.SP.WareProductions[currentBuildingId].CurrentAmountStorage + " " + Translation.SP.GetTranslation("RESOURCE_" + (int)Production.SP.WareProductions[currentBuildingId].Resource));
				PopupManager.NewPopup(text, Translation.SP.GetTranslation("FILL_STORAGE_TO_LIMIT_HEADLINE"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "ClearStorage"), new PopupManager.PopupButton(Translation.SP.GetTranslation("UPGRADE"), this, "OpenStorageUpgrade"));
			}
		}
		else
		{
			PopupManager.NewPopup(Translation.SP.GetTranslation("ERROR_CODE_95"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("UPGRADE"), this, "OpenStorageUpgrade"));
			SoundController.SP.PlaySound(SoundController.Clips.Error);
		}
	}

	/// <summary>
	/// Shows the skip confirmation with SkipCosts; OK calls SkipProduction for the current
	/// building.
	/// </summary>
	public void OnClickConfirmSkipProduction()
	{
		PopupManager.NewPopup(Translation.SP.GetTranslation("PRODUCTION_SKIP_CONFIRM"), Translation.SP.GetTranslation("PRODUCTION_SKIP_CONFIRM_HEADLINE"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "SkipProduction"), Production.SP.WareProductions[currentBuildingId].SkipCosts);
	}

	/// <summary>
	/// Starts production of currentProductCount units, but only if every scaled input is available.
	/// ResourceCheck decides the outcome: success sends the request, a failure that names coins
	/// shows the currency popup, and any other failure opens the buy-resource menu with the coin
	/// price of the short inputs. Ignored while a request is running or when the slider selects
	/// zero units.
	/// </summary>
	public void OnClickStartProduction()
	{
		if (!NetworkController.SP.RequestInProgress && currentProductCount > 0)
		{
			List<ResourceCheck.ResourceCostsData> resourcesNeeded = new List<ResourceCheck.ResourceCostsData>();
			for (int i = 0; i < Production.SP.WareProductions[currentBuildingId].Input.Count; i++)
			{
				// Each input is listed with its Amount multiplied by the count; for example, 3 per
				// unit and 5 units give 15.
				ResourceCheck.ResourceCostsData tmpData = Production.SP.WareProductions[currentBuildingId].Input[i];
				tmpData.Amount *= currentProductCount;
				resourcesNeeded.Add(tmpData);
			}

			ResourceCheck.ResourceCheckData tmpDataCheck = ResourceCheck.SP.CheckResources(0, resourcesNeeded);
			if (!tmpDataCheck.ResourceCheckFailed)
			{
				NetworkFunctionsProduction.SP.StartProduction(currentBuildingId, currentProductCount);
			}
			else if (tmpDataCheck.PopUpInfo.ContainsKey(GameResources.RessourceTyp.coins))
			{
				text = Translation.SP.GetTranslation("ERROR_CODE_87");
				text = text.Replace("##Currency##", tmpDataCheck.PopUpInfo[GameResources.RessourceTyp.coins].ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS"));
				PopupManager.NewPopup(text, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
				SoundController.SP.PlaySound(SoundController.Clips.Error);
			}
			else
			{
				// Saves the slider value so UpdateInfo restores the chosen amount after the
				// buy-resource menu closes.
				tmpBarValue = ProductBar.value;
				int coinsForResources = 0;
				// Adds a coin price for each input whose scaled need exceeds stock. The price is
				// asked for the full scaled amount of that input, not just the missing part.
				for (int i = 0; i < Production.SP.WareProductions[currentBuildingId].Input.Count; i++)
				{
					if (Production.SP.WareProductions[currentBuildingId].Input[i].Amount * currentProductCount > Storage.SP.StorageResources[Production.SP.WareProductions[currentBuildingId].Input[i].Resource].Amount)
					{
						coinsForResources += ResourceCheck.SP.GetResourceCoinsPrice(Production.SP.WareProductions[currentBuildingId].Input[i].Resource, Production.SP.WareProductions[currentBuildingId].Input[i].Amount * currentProductCount);
					}
				}

				tmpBarValue = ProductBar.value;
				// Passes the check's popup data and the summed price to the buy-resource popup in
				// ware-production mode, then switches the menu to it.
				BuyResourcePopUp.SP.Init(tmpDataCheck.PopUpInfo, coinsForResources, BuyResourcePopUp.ActionStates.wareProduction);
				MenuController.SP.SwitchMenuState(MenuController.MenuStates.buyResource);
			}
		}
	}

	/// <summary>
	/// Handles slider drags. While producing, or while output is waiting, the bar is forced back to
	/// ProducingAmount over MaxProduction and the amount labels stay green, so the slider cannot
	/// change a running batch; for example, 4 of 20 pins it at 0.2. When a new run is possible, the
	/// dragged value goes through SetSliderValue. Otherwise the bar drops to 0.
	/// </summary>
	public void OnDragChanceProductionParameters()
	{
		if (Production.SP.WareProductions[currentBuildingId].Producing || Production.SP.WareProductions[currentBuildingId].CurrentAmountStorage > 0)
		{
			ProductBar.value = (1f / Production.SP.WareProductions[currentBuildingId].MaxProduction) * Production.SP.WareProductions[currentBuildingId].ProducingAmount;
			ProduceAmount.text = "x" + Production.SP.WareProductions[currentBuildingId].ProducingAmount.ToString("n0", Player.SP.Culture_Info);
			Scaling2.text = "x" + Production.SP.WareProductions[currentBuildingId].ProducingAmount.ToString("n0", Player.SP.Culture_Info);
			ProduceAmount.color = Color.green;
			Scaling2.color = Color.green;
		}
		else if (Production.SP.WareProductions[currentBuildingId].ProductionPossible)
		{
			SetSliderValue();
		}
		else
		{
			ProductBar.value = 0;
		}
	}

	public void OpenPayment()
	{
		PaymentWindow.SP.Init();
	}

	public void OpenResourceShop()
	{
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.shop);
		ShopWindow.SP.SetShopCategory(1, 0);
	}

	/// <summary>
	/// Sets the target building to id before asking, so the popup's cost and the later
	/// SkipProduction both apply to that building. The text is the variant for skipping through a
	/// building upgrade. Init is not called, so the rest of the tab keeps its earlier data.
	/// </summary>
	public void OpenSkipCurrentProduction(string id)
	{
		currentBuildingId = id;
		PopupManager.NewPopup(Translation.SP.GetTranslation("PRODUCTION_SKIP_BY_BUILDING_UPGRADE_CONFIRM"), Translation.SP.GetTranslation("PRODUCTION_SKIP_CONFIRM_HEADLINE"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "SkipProduction"), Production.SP.WareProductions[currentBuildingId].SkipCosts);
	}

	public void OpenStorageUpgrade()
	{
		BuildingOverviewWindow.SP.OpenStorageUpgradeWindow();
	}

	/// <summary>
	/// Returns to the building overview and sends the start request with the current count. It does
	/// not make the resource check that OnClickStartProduction makes.
	/// </summary>
	public void ProduceWithCoins()
	{
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
		NetworkFunctionsProduction.SP.StartProduction(currentBuildingId, currentProductCount);
	}

	/// <summary>
	/// Makes the next idle UpdateInfo compute a default slider value instead of restoring a saved
	/// one.
	/// </summary>
	public void ResetProductionBarValue()
	{
		tmpBarValue = 0;
	}

	public void SetInstance()
	{
		if (SP == null)
		{
			SP = this;
		}
	}

	/// <summary>
	/// Sends the skip request when coins cover SkipCosts (an equal amount is enough). Otherwise it
	/// shows the insufficient-currency popup with the skip price. Ignored while a request is
	/// running.
	/// </summary>
	public void SkipProduction()
	{
		if (!NetworkController.SP.RequestInProgress)
		{
			if (Player.SP.CurrentPlayerData.Coins >= Production.SP.WareProductions[currentBuildingId].SkipCosts)
			{
				NetworkFunctionsProduction.SP.SkipProductionRequest(currentBuildingId);
			}
			else
			{
				text = Translation.SP.GetTranslation("ERROR_CODE_87");
				text = text.Replace("##Currency##", Production.SP.WareProductions[currentBuildingId].SkipCosts.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS"));
				PopupManager.NewPopup(text, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
				SoundController.SP.PlaySound(SoundController.Clips.Error);
			}
		}
	}

	/// <summary>
	/// Redraws the tab from the current production data. It first finds this building's timer and
	/// booster entries and resets the booster and time widgets to their default look. It then picks
	/// one of three states: Producing, output waiting (CurrentAmountStorage above 0), or idle,
	/// which splits again on ProductionPossible. Init calls it once the rows and segments exist.
	/// </summary>
	public void UpdateInfo()
	{
		// Takes the first matching timer; Update reads TimeEvents[timeIndex] every frame while
		// producing.
		for (int i = 0; i < Production.SP.TimeEvents.Count; i++)
		{
			if (Production.SP.TimeEvents[i].ObjectReference == currentBuildingId)
			{
				timeIndex = i;
				break;
			}
		}

		boosterTimeIndex = -1;
		for (int i = 0; i < Production.SP.BoosterTimeEvents.Count; i++)
		{
			if (Production.SP.BoosterTimeEvents[i].ObjectReference == currentBuildingId)
			{
				boosterTimeIndex = i;
				break;
			}
		}

		// Stops the amount animation before the state branches decide whether to start it again.
		if (AmountAni.activeSelf)
		{
			AmountAni.GetComponent<ProgressBar>().DeactivateAnimation();
		}

		// Default look: booster unavailable, plain time background, no shine, normal slider
		// switch. The branches below override parts of it.
		BoosterBTN.SetActive(false);
		BoosterInactiveBTN.SetActive(true);
		BoosterInactiveBTN.GetComponent<UISprite>().spriteName = "b_normal_i";
		BoosterInactiveBTNShine.SetActive(false);
		TimeBG.spriteName = "hud_kampf";
		TimeShine.SetActive(false);
		BoosterTimeInfo.text = Translation.SP.GetTranslation("RESOURCE_BOOST");
		SlideSwitch.spriteName = "b_pfeil_n";
		if (Production.SP.WareProductions[currentBuildingId].Producing)
		{
			// Producing: the bar is ProducingAmount as a share of MaxAmountStorage; for example,
			// 20 of 100 gives 0.2.
			Producing.SetActive(true);
			Start.SetActive(false);
			Collect.SetActive(false);
			ProductBar.value = (1f / Production.SP.WareProductions[currentBuildingId].MaxAmountStorage) * Production.SP.WareProductions[currentBuildingId].ProducingAmount;
			SetProductionSlider();
			SkipProductionCosts.text = Production.SP.WareProductions[currentBuildingId].SkipCosts.ToString();
			ProduceAmount.text = "x" + Production.SP.WareProductions[currentBuildingId].ProducingAmount.ToString("n0", Player.SP.Culture_Info);
			// Shows the full run length, EndTime minus StartTime rounded up. Update replaces it
			// with the remaining time every frame.
			StartProduceTime.text = TimeAddon.ConvertSecondsToTimeString(Mathf.CeilToInt((float)(Production.SP.WareProductions[currentBuildingId].EndTime - Production.SP.WareProductions[currentBuildingId].StartTime)), TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
			Scaling2.text = "x" + Production.SP.WareProductions[currentBuildingId].ProducingAmount.ToString("n0", Player.SP.Culture_Info);
			if (!AmountAni.activeSelf)
			{
				AmountAni.GetComponent<ProgressBar>().ActivateAnimation();
				TimeShine.SetActive(true);
			}

			// An active booster replaces the buy button with the gold inactive button and shows a
			// countdown, which Update keeps refreshing.
			if ((boosterTimeIndex > -1) && (Production.SP.BoosterTimeEvents[boosterTimeIndex].RemainingTime > 0))
			{
				BoosterBTN.SetActive(false);
				BoosterInactiveBTN.SetActive(true);
				BoosterInactiveBTN.GetComponent<UISprite>().spriteName = "b_normal_gold";
				BoosterInactiveBTNShine.SetActive(true);
				TimeBG.spriteName = "hg_belohnung_gold";
				BoosterTimeInfo.text = Translation.SP.GetTranslation("BOOSTER_TIME") + " " + TimeAddon.ConvertSecondsToTimeString((int)Production.SP.BoosterTimeEvents[boosterTimeIndex].RemainingTime, TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
			}

			SlideSwitch.spriteName = "b_pfeil_i";
			// While producing, rows show only the current stock, in white, without the required
			// amount.
			for (int i = 0; i < Production.SP.WareProductions[currentBuildingId].Input.Count; i++)
			{
				if (startProductionInfo.ContainsKey(Production.SP.WareProductions[currentBuildingId].Input[i].Resource))
				{
					startProductionInfo[Production.SP.WareProductions[currentBuildingId].Input[i].Resource].GetComponent<ResourceChildren>().SetResourceAmountAsString(Color.white, Storage.SP.StorageResources[Production.SP.WareProductions[currentBuildingId].Input[i].Resource].Amount.ToString("n0", Player.SP.Culture_Info));
				}
			}
		}
		else if (Production.SP.WareProductions[currentBuildingId].CurrentAmountStorage > 0)
		{
			// Output waiting: only the collect panel is shown, the time bar is drawn full, and the
			// amount bar shows stored output over ProducingAmount.
			Collect.SetActive(true);
			Start.SetActive(false);
			Producing.SetActive(false);
			StartProduceTime.text = TimeAddon.ConvertSecondsToTimeString(Mathf.FloorToInt(0), TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
			// A relative time of 1 lights every time segment, because i < 1 / 0.03 ≈ 33.3 holds
			// for any index up to 33.
			float tmpRelativTimeValue = 1;
			for (int i = 0; i < timeUnits.Count; i++)
			{
				if (i < tmpRelativTimeValue / 0.03f)
				{
					timeUnits[i].GetComponent<UISprite>().spriteName = "zeit_a";
				}
				else
				{
					timeUnits[i].GetComponent<UISprite>().spriteName = "zeit_i";
				}
			}

			CurrentProduce.text = Production.SP.WareProductions[currentBuildingId].CurrentAmountStorage.ToString("n0", Player.SP.Culture_Info) + "x";
			// For example, 10 stored of 20 gives 0.5, and 0.5 / 0.03 ≈ 16.7 lights segments 0 to
			// 16, which is 17 of the 30.
			float tmpAmountValue = (float)Production.SP.WareProductions[currentBuildingId].CurrentAmountStorage / (float)Production.SP.WareProductions[currentBuildingId].ProducingAmount;
			Scaling2.text = "x" + Production.SP.WareProductions[currentBuildingId].ProducingAmount.ToString("n0", Player.SP.Culture_Info);
			for (int i = 0; i < amountUnits.Count; i++)
			{
				if (i < tmpAmountValue / 0.03f)
				{
					amountUnits[i].GetComponent<UISprite>().spriteName = "zeit_a";
				}
				else
				{
					amountUnits[i].GetComponent<UISprite>().spriteName = "zeit_i";
				}
			}

			TimeShine.SetActive(false);
			ProductBar.value = (1f / Production.SP.WareProductions[currentBuildingId].MaxAmountStorage) * Production.SP.WareProductions[currentBuildingId].ProducingAmount;
			SetProductionSlider();
			for (int i = 0; i < Production.SP.WareProductions[currentBuildingId].Input.Count; i++)
			{
				if (startProductionInfo.ContainsKey(Production.SP.WareProductions[currentBuildingId].Input[i].Resource))
				{
					startProductionInfo[Production.SP.WareProductions[currentBuildingId].Input[i].Resource].GetComponent<ResourceChildren>().SetResourceAmountAsString(Color.white, Storage.SP.StorageResources[Production.SP.WareProductions[currentBuildingId].Input[i].Resource].Amount.ToString("n0", Player.SP.Culture_Info));
				}
			}

			if ((boosterTimeIndex > -1) && (Production.SP.BoosterTimeEvents[boosterTimeIndex].RemainingTime > 0))
			{
				BoosterBTN.SetActive(false);
				BoosterInactiveBTN.SetActive(true);
				BoosterInactiveBTN.GetComponent<UISprite>().spriteName = "b_normal_gold";
				BoosterInactiveBTNShine.SetActive(true);
				TimeBG.spriteName = "hg_belohnung_gold";
				BoosterTimeInfo.text = Translation.SP.GetTranslation("BOOSTER_TIME") + " " + TimeAddon.ConvertSecondsToTimeString((int)Production.SP.BoosterTimeEvents[boosterTimeIndex].RemainingTime, TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
			}

			SlideSwitch.spriteName = "b_pfeil_i";
			// The collect pulse is restarted only when it is not already active, so repeated
			// UpdateInfo calls do not reset it midway.
			if (!CollectBTNAnimation.activeSelf)
			{
				CollectBTNAnimation.GetComponent<TweenScale>().ResetToBeginning();
				CollectBTNAnimation.GetComponent<TweenScale>().PlayForward();
				CollectBTNAnimation.GetComponent<TweenAlpha>().ResetToBeginning();
				CollectBTNAnimation.GetComponent<TweenAlpha>().PlayForward();
				CollectBTNAnimation.SetActive(true);
			}
		}
		else
		{
			// Idle: both segment bars go dark before the ProductionPossible split.
			for (int i = 0; i < amountUnits.Count; i++)
			{
				amountUnits[i].GetComponent<UISprite>().spriteName = "zeit_i";
			}

			for (int i = 0; i < timeUnits.Count; i++)
			{
				timeUnits[i].GetComponent<UISprite>().spriteName = "zeit_i";
			}

			if (Production.SP.WareProductions[currentBuildingId].ProductionPossible)
			{
				Start.SetActive(true);
				Collect.SetActive(false);
				Producing.SetActive(false);
				// A value saved before the buy-resource menu wins. Otherwise the default is the
				// largest batch the stock allows.
				if (tmpBarValue > 0)
				{
					ProductBar.value = tmpBarValue;
				}
				else
				{
					// The largest affordable count is the smallest floor(stock / per-unit amount)
					// over all inputs, raised to at least 1, divided by MaxProduction and capped
					// at 1. For example, stock 10 at 3 per unit gives 3 and stock 50 at 2 per unit
					// gives 25; the smaller is 3, so with MaxProduction 10 the bar starts at 0.3.
					int tmpMax = Mathf.FloorToInt((float)Storage.SP.StorageResources[Production.SP.WareProductions[currentBuildingId].Input[0].Resource].Amount / (float)Production.SP.WareProductions[currentBuildingId].Input[0].Amount);
					for (int i = 1; i < Production.SP.WareProductions[currentBuildingId].Input.Count; i++)
					{
						int tmpVarMax = Mathf.FloorToInt((float)Storage.SP.StorageResources[Production.SP.WareProductions[currentBuildingId].Input[i].Resource].Amount / (float)Production.SP.WareProductions[currentBuildingId].Input[i].Amount);
						if (tmpVarMax < tmpMax)
						{
							tmpMax = tmpVarMax;
						}
					}

					if (tmpMax <= 0)
					{
						tmpMax = 1;
					}

					ProductBar.value = (float)tmpMax / (float)Production.SP.WareProductions[currentBuildingId].MaxProduction;
					if (ProductBar.value > 1)
					{
						ProductBar.value = 1;
					}
				}

				// The saved value is used only once. SetSliderValue then derives
				// currentProductCount, the time and the row colours from the bar.
				tmpBarValue = 0;
				SetSliderValue();
				TimeShine.SetActive(false);
				CurrentProduce.text = Production.SP.WareProductions[currentBuildingId].CurrentAmountStorage.ToString("n0", Player.SP.Culture_Info) + "x";
				// With an active booster, the gold inactive button and countdown are shown.
				// Otherwise the buy button appears with its price.
				if ((boosterTimeIndex > -1) && (Production.SP.BoosterTimeEvents[boosterTimeIndex].RemainingTime > 0))
				{
					BoosterBTN.SetActive(false);
					BoosterInactiveBTN.SetActive(true);
					BoosterInactiveBTN.GetComponent<UISprite>().spriteName = "b_normal_gold";
					BoosterInactiveBTNShine.SetActive(true);
					TimeBG.spriteName = "hg_belohnung_gold";
					BoosterTimeInfo.text = Translation.SP.GetTranslation("BOOSTER_TIME") + " " + TimeAddon.ConvertSecondsToTimeString((int)Production.SP.BoosterTimeEvents[boosterTimeIndex].RemainingTime, TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
				}
				else
				{
					BoosterBTN.SetActive(true);
					BoosterPrice.text = Production.SP.WareProductions[currentBuildingId].BoosterPrice.ToString("n0", Player.SP.Culture_Info);
					BoosterInactiveBTN.SetActive(false);
					TimeBG.spriteName = "hud_kampf";
					TimeShine.SetActive(false);
				}

				// With zero units selected, the start button is greyed and the slider hint pulses.
				// Otherwise the button is normal and the start hint pulses. Each animation
				// restarts only if it is not already active.
				if (currentProductCount < 1)
				{
					StartBTN.GetComponent<UISprite>().spriteName = "b_normal_i";
					if (!SliderAnimation.activeSelf)
					{
						SliderAnimation.GetComponent<TweenScale>().ResetToBeginning();
						SliderAnimation.GetComponent<TweenScale>().PlayForward();
						SliderAnimation.GetComponent<TweenAlpha>().ResetToBeginning();
						SliderAnimation.GetComponent<TweenAlpha>().PlayForward();
						SliderAnimation.SetActive(true);
						StartBTNAnimation.SetActive(false);
					}
				}
				else
				{
					StartBTN.GetComponent<UISprite>().spriteName = "b_normal_n";
					if (!StartBTNAnimation.activeSelf)
					{
						StartBTNAnimation.GetComponent<TweenScale>().ResetToBeginning();
						StartBTNAnimation.GetComponent<TweenScale>().PlayForward();
						StartBTNAnimation.GetComponent<TweenAlpha>().ResetToBeginning();
						StartBTNAnimation.GetComponent<TweenAlpha>().PlayForward();
						StartBTNAnimation.SetActive(true);
						SliderAnimation.SetActive(false);
					}
				}
			}
			else
			{
				// Production not possible: all three panels are hidden and the slider is emptied.
				Start.SetActive(false);
				Collect.SetActive(false);
				Producing.SetActive(false);
				ProductBar.value = 0;
				SetProductionSlider();
				TimeBG.spriteName = "hud_kampf";
				TimeShine.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Lights slider segments from the end of the list, counting the bar value in tenths rounded
	/// up; segments with an index below 10 - ceil(value × 10) stay dark. For example, 0.25 gives
	/// ceil 3 and threshold 7, so segments 0–6 are dark, 7–9 are lit, and Scaling2 moves to the
	/// height of segment 7. A value of 0 leaves all segments dark and does not move the label.
	/// </summary>
	private void SetProductionSlider()
	{
		for (int i = 0; i < productionControlUnits.Count; i++)
		{
			if (i < 10 - Mathf.CeilToInt(ProductBar.value * 10f))
			{
				productionControlUnits[i].GetComponent<UISprite>().spriteName = "produzieren_i";
			}
			else
			{
				productionControlUnits[i].GetComponent<UISprite>().spriteName = "produzieren_a";
				if (i == 10 - Mathf.CeilToInt(ProductBar.value * 10f))
				{
					Scaling2.transform.localPosition = new Vector3(Scaling2.transform.localPosition.x, productionControlUnits[i].transform.localPosition.y, Scaling2.transform.localPosition.z);
				}
			}
		}
	}

	/// <summary>
	/// Creates one resource row under RessourceGrid and records it under its resource type.
	/// Dictionary.Add throws ArgumentException on a repeated key, so a production must not list the
	/// same resource twice; Init clears the map before adding rows.
	/// </summary>
	private void SetResource(GameResources.RessourceTyp id, int amount, string icon)
	{
		GameObject newUnit = Instantiate(RessourcePrefab, new Vector3(), new Quaternion()) as GameObject;
		newUnit.transform.parent = RessourceGrid.transform;
		newUnit.transform.localScale = new Vector3(1f, 1f, 1f);
		newUnit.transform.localPosition = new Vector3();
		newUnit.GetComponent<ResourceChildren>().SetResourceData(id, amount, icon);
		newUnit.name = "ressource_" + startProductionInfo.Count;
		startProductionInfo.Add(id, newUnit);
	}

	/// <summary>
	/// Turns the bar value into currentProductCount and refreshes the labels that depend on it. A
	/// value below 0.01 is raised to one unit's share, so a nearly empty slider selects one unit.
	/// The count is round(value × MaxProduction); for example, 0.34 with MaxProduction 10 gives
	/// 3.4, rounded to 3.
	/// </summary>
	private void SetSliderValue()
	{
		if (ProductBar.value < 0.01f)
		{
			ProductBar.value = 1f / Production.SP.WareProductions[currentBuildingId].MaxProduction;
		}

		float tmpSliderValue = ProductBar.value * 100f;
		SetProductionSlider();
		currentProductCount = Mathf.RoundToInt(tmpSliderValue * Production.SP.WareProductions[currentBuildingId].MaxProduction / 100);
		// The start and slider hints are switched only when nothing is producing, so a running
		// batch keeps its current look.
		if (!Production.SP.WareProductions[currentBuildingId].Producing)
		{
			if (currentProductCount < 1)
			{
				if (!SliderAnimation.activeSelf)
				{
					SliderAnimation.GetComponent<TweenScale>().ResetToBeginning();
					SliderAnimation.GetComponent<TweenScale>().PlayForward();
					SliderAnimation.GetComponent<TweenAlpha>().ResetToBeginning();
					SliderAnimation.GetComponent<TweenAlpha>().PlayForward();
					StartBTN.GetComponent<UISprite>().spriteName = "b_normal_i";
					SliderAnimation.SetActive(true);
					StartBTNAnimation.SetActive(false);
				}
			}
			else
			{
				if (!StartBTNAnimation.activeSelf)
				{
					StartBTNAnimation.GetComponent<TweenScale>().ResetToBeginning();
					StartBTNAnimation.GetComponent<TweenScale>().PlayForward();
					StartBTNAnimation.GetComponent<TweenAlpha>().ResetToBeginning();
					StartBTNAnimation.GetComponent<TweenAlpha>().PlayForward();
					StartBTNAnimation.SetActive(true);
					StartBTN.GetComponent<UISprite>().spriteName = "b_normal_n";
					SliderAnimation.SetActive(false);
				}
			}
		}

		// Total time is the per-unit time multiplied by the count, rounded up; for example, 300
		// seconds per unit and 3 units shows 900 seconds.
		float tmpTime = 3600f / Production.SP.WareProductions[currentBuildingId].ProductionRate;
		StartProduceTime.text = TimeAddon.ConvertSecondsToTimeString(Mathf.CeilToInt(tmpTime * currentProductCount), TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
		ProduceAmount.text = "x" + currentProductCount.ToString("n0", Player.SP.Culture_Info);
		Scaling2.text = "x" + currentProductCount.ToString("n0", Player.SP.Culture_Info);
		Color tmpColor = Color.white;
		bool hasEnouthResources = true;
		// Each row shows scaled need over stock, in red when short. Any short input turns both
		// amount labels red. Inputs without a row are skipped.
		for (int i = 0; i < Production.SP.WareProductions[currentBuildingId].Input.Count; i++)
		{
			if (startProductionInfo.ContainsKey(Production.SP.WareProductions[currentBuildingId].Input[i].Resource))
			{
				if (Production.SP.WareProductions[currentBuildingId].Input[i].Amount * currentProductCount > Storage.SP.StorageResources[Production.SP.WareProductions[currentBuildingId].Input[i].Resource].Amount)
				{
					tmpColor = Color.red;
					hasEnouthResources = false;
				}
				else
				{
					tmpColor = Color.green;
				}

				startProductionInfo[Production.SP.WareProductions[currentBuildingId].Input[i].Resource].GetComponent<ResourceChildren>().SetResourceAmountAsString(tmpColor, (Production.SP.WareProductions[currentBuildingId].Input[i].Amount * currentProductCount).ToString("n0", Player.SP.Culture_Info) + " / " + Storage.SP.StorageResources[Production.SP.WareProductions[currentBuildingId].Input[i].Resource].Amount.ToString("n0", Player.SP.Culture_Info));
			}
		}

		if (!hasEnouthResources)
		{
			ProduceAmount.color = Color.red;
			Scaling2.color = Color.red;
		}
		else
		{
			ProduceAmount.color = Color.green;
			Scaling2.color = Color.green;
		}
	}

	/// <summary>
	/// Waits for two end-of-frame points so the grid, flagged in Init with repositionNow, has
	/// placed the segments before their local y is read. It then moves Scaling2 beside the first
	/// lit segment, using the same threshold rule as SetProductionSlider.
	/// </summary>
	private IEnumerator SetupProductionAmount()
	{
		for (int i = 0; i < 2; i++)
		{
			yield return new WaitForEndOfFrame();
		}

		for (int i = 0; i < productionControlUnits.Count; i++)
		{
			if (i == 10 - Mathf.CeilToInt(ProductBar.value * 10f))
			{
				Scaling2.transform.localPosition = new Vector3(Scaling2.transform.localPosition.x, productionControlUnits[i].transform.localPosition.y, Scaling2.transform.localPosition.z);
			}
		}
	}

	/// <summary>
	/// Runs every frame. While producing, it shows the remaining seconds, lights time segments by
	/// elapsed fraction, and lights amount segments by stored output over ProducingAmount. When
	/// idle with empty storage, it only sets the start button sprite from the count. The booster
	/// countdown is refreshed in every state while a booster is active.
	/// </summary>
	private void Update()
	{
		if (Production.SP.WareProductions[currentBuildingId].Producing)
		{
			// Remaining time is EndTime minus the current timestamp, worked out in double before
			// the cast to float, and floored for display.
			time = (float)((double)Production.SP.TimeEvents[timeIndex].EndTime - (double)TimerController.GetTimestamp());
			StartProduceTime.text = TimeAddon.ConvertSecondsToTimeString(Mathf.FloorToInt(time), TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
			// Elapsed fraction of the run; for example, start 1000, end 1600 and now 1300 give
			// 0.5, lighting segments 0 to 16 at 3% each.
			float tmpRelativTimeValue = (float)(((double)TimerController.GetTimestamp() - (double)Production.SP.TimeEvents[timeIndex].StartTime) / ((double)Production.SP.TimeEvents[timeIndex].EndTime - (double)Production.SP.TimeEvents[timeIndex].StartTime));
			for (int i = 0; i < timeUnits.Count; i++)
			{
				if (i < tmpRelativTimeValue / 0.03f)
				{
					timeUnits[i].GetComponent<UISprite>().spriteName = "zeit_a";
				}
				else
				{
					timeUnits[i].GetComponent<UISprite>().spriteName = "zeit_i";
				}
			}

			// While producing, the label reads stored over target, both grouped for the player's
			// culture.
			CurrentProduce.text = Production.SP.WareProductions[currentBuildingId].CurrentAmountStorage.ToString("n0", Player.SP.Culture_Info) + " / " + Production.SP.WareProductions[currentBuildingId].ProducingAmount.ToString("n0", Player.SP.Culture_Info);
			float tmpAmountValue = (float)Production.SP.WareProductions[currentBuildingId].CurrentAmountStorage / (float)Production.SP.WareProductions[currentBuildingId].ProducingAmount;
			for (int i = 0; i < amountUnits.Count; i++)
			{
				if (i < tmpAmountValue / 0.03f)
				{
					amountUnits[i].GetComponent<UISprite>().spriteName = "zeit_a";
				}
				else
				{
					amountUnits[i].GetComponent<UISprite>().spriteName = "zeit_i";
				}
			}
		}
		else if (Production.SP.WareProductions[currentBuildingId].CurrentAmountStorage == 0)
		{
			// With nothing producing and nothing stored, only the start button's sprite follows
			// the count; the idle branch of UpdateInfo handles its animations.
			if (currentProductCount < 1)
			{
				StartBTN.GetComponent<UISprite>().spriteName = "b_normal_i";
			}
			else
			{
				StartBTN.GetComponent<UISprite>().spriteName = "b_normal_n";
			}
		}

		if ((boosterTimeIndex > -1) && (Production.SP.BoosterTimeEvents[boosterTimeIndex].RemainingTime > 0))
		{
			BoosterTimeInfo.text = Translation.SP.GetTranslation("BOOSTER_TIME") + " " + TimeAddon.ConvertSecondsToTimeString((int)Production.SP.BoosterTimeEvents[boosterTimeIndex].RemainingTime, TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
		}
	}
}
