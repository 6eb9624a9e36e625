/*
 * Fills the upgrade confirmation window with a translated message, the upgrade duration, and one
 * cost row for each nonzero price in Building.SP.CurrentUpgradeData. Init destroys the rows from
 * the previous call and creates new ones under ProduceInfo through SetCosts. It then passes their
 * transforms to ProduceInfo's DynamicLayoutCenter and repositions it. Awake registers the first
 * instance as the static SP. The close and upgrade buttons are both restricted by the tutorial
 * state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class UpgradeConfirm : MonoBehaviour
{
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static UpgradeConfirm SP;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject ProduceInfo;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject RessourcePrefab;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel UpgradeInfo;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel UpgradeTime;

	/// <summary>
	/// Holds the rows created by the last Init call, which the next call destroys.
	/// </summary>
	private List<GameObject> resources = new List<GameObject>();

	public void Init(string buildingName, int upgrade)
	{
		// The list is cleared right afterwards, so the layout is rebuilt only from rows created in
		// this call.
		for(int i = 0; i < this.resources.Count; i++)
		{
			Destroy(this.resources[i]);
		}

		this.resources.Clear();

		// If the translation lacks the ##Name## or ##Step## placeholders, Replace leaves the text
		// unchanged.
		var infoText = Translation.SP.GetTranslation("BUILDING_UPGRADE_CONFIRM");
		infoText = infoText.Replace("##Name##", buildingName);
		infoText = infoText.Replace("##Step##", upgrade.ToString());

		this.UpgradeInfo.text = infoText;

		// Building.SP.CurrentUpgradeData is read throughout, so it must be set for this building
		// before Init is called.
		this.UpgradeTime.text = TimeAddon.ConvertSecondsToTimeString(Building.SP.CurrentUpgradeData.Duration, TimeAddon.TimeFormatOptions.HoursMinutesSeconds);

		if (Building.SP.CurrentUpgradeData.PriceCoins > 0)
		{
			// The coins type (-1) marks the coin row; the same marker is used for coins in
			// UpgradePopUp and as a key in the resource check result.
			this.SetCosts(GameResources.RessourceTyp.coins, Building.SP.CurrentUpgradeData.PriceCoins, "Icon_coin");
		}

		// The checks run in a fixed order, so the rows appear in this order after the coin row.
		// Each icon name is built from the enum's integer value.
		if (Building.SP.CurrentUpgradeData.Resources.Hydrogen > 0)
		{
			this.SetCosts(GameResources.RessourceTyp.hydrogen, Building.SP.CurrentUpgradeData.Resources.Hydrogen, "ressourceIcon_" + (int)GameResources.RessourceTyp.hydrogen);
		}

		if (Building.SP.CurrentUpgradeData.Resources.Oil > 0)
		{
			this.SetCosts(GameResources.RessourceTyp.oil, Building.SP.CurrentUpgradeData.Resources.Oil, "ressourceIcon_" + (int)GameResources.RessourceTyp.oil);
		}

		if (Building.SP.CurrentUpgradeData.Resources.Mineral > 0)
		{
			this.SetCosts(GameResources.RessourceTyp.mineral, Building.SP.CurrentUpgradeData.Resources.Mineral, "ressourceIcon_" + (int)GameResources.RessourceTyp.mineral);
		}

		if (Building.SP.CurrentUpgradeData.Resources.Water > 0)
		{
			this.SetCosts(GameResources.RessourceTyp.water, Building.SP.CurrentUpgradeData.Resources.Water, "ressourceIcon_" + (int)GameResources.RessourceTyp.water);
		}

		if (Building.SP.CurrentUpgradeData.Resources.IronOre > 0)
		{
			this.SetCosts(GameResources.RessourceTyp.ironOre, Building.SP.CurrentUpgradeData.Resources.IronOre, "ressourceIcon_" + (int)GameResources.RessourceTyp.ironOre);
		}

		if (Building.SP.CurrentUpgradeData.Resources.Algae > 0)
		{
			this.SetCosts(GameResources.RessourceTyp.algae, Building.SP.CurrentUpgradeData.Resources.Algae, "ressourceIcon_" + (int)GameResources.RessourceTyp.algae);
		}

		if (Building.SP.CurrentUpgradeData.Resources.ProteinPowder > 0)
		{
			this.SetCosts(GameResources.RessourceTyp.proteinPowder, Building.SP.CurrentUpgradeData.Resources.ProteinPowder, "ressourceIcon_" + (int)GameResources.RessourceTyp.proteinPowder);
		}

		if (Building.SP.CurrentUpgradeData.Resources.Fuel > 0)
		{
			this.SetCosts(GameResources.RessourceTyp.fuel, Building.SP.CurrentUpgradeData.Resources.Fuel, "ressourceIcon_" + (int)GameResources.RessourceTyp.fuel);
		}

		if (Building.SP.CurrentUpgradeData.Resources.Crystal > 0)
		{
			this.SetCosts(GameResources.RessourceTyp.crystal, Building.SP.CurrentUpgradeData.Resources.Crystal, "ressourceIcon_" + (int)GameResources.RessourceTyp.crystal);
		}

		if (Building.SP.CurrentUpgradeData.Resources.EnergyDrink > 0)
		{
			this.SetCosts(GameResources.RessourceTyp.energyDrink, Building.SP.CurrentUpgradeData.Resources.EnergyDrink, "ressourceIcon_" + (int)GameResources.RessourceTyp.energyDrink);
		}

		if (Building.SP.CurrentUpgradeData.Resources.Ammo > 0)
		{
			this.SetCosts(GameResources.RessourceTyp.ammo, Building.SP.CurrentUpgradeData.Resources.Ammo, "ressourceIcon_" + (int)GameResources.RessourceTyp.ammo);
		}

		if (Building.SP.CurrentUpgradeData.Resources.Gas > 0)
		{
			this.SetCosts(GameResources.RessourceTyp.gas, Building.SP.CurrentUpgradeData.Resources.Gas, "ressourceIcon_" + (int)GameResources.RessourceTyp.gas);
		}

		// This is a fresh array sized to this call's rows. With no rows it stays empty, and the
		// layout leaves the position unchanged.
		this.ProduceInfo.GetComponent<DynamicLayoutCenter>().Elements = new Transform[this.resources.Count];

		for (int i = 0; i < this.resources.Count; i++)
		{
			this.ProduceInfo.GetComponent<DynamicLayoutCenter>().Elements[i] = this.resources[i].transform;
		}

		this.ProduceInfo.GetComponent<DynamicLayoutCenter>().Reposition();
	}

	public void OnClickCloseWindow()
	{
		// Closing is ignored while the tutorial is running.
		if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
		{
			MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
		}
	}

	public void OnClickUpgrade()
	{
		// During the tutorial, a click upgrades only at step 26, and clicks at any other step do
		// nothing.
		if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
		{
			if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial && Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 26)
			{
				UpgradeBuilding.SP.Upgrade();
			}
		}
		else
		{
			UpgradeBuilding.SP.Upgrade();
		}
	}

	private void Awake()
	{
		if (SP == null)
		{
			SP = this;
		}
	}

	/// <summary>
	/// Creates one cost row under ProduceInfo and records it in resources. The row names count up
	/// from ressource_0 because the name is taken before Add.
	/// </summary>
	private void SetCosts(GameResources.RessourceTyp id, int costs, string icon)
	{
		var costRow = Instantiate(RessourcePrefab, new Vector3(), new Quaternion()) as GameObject;
		// Assigning parent keeps the world transform, so scale and local position are reset
		// afterwards. DynamicLayoutCenter later sets the x position.
		costRow.transform.parent = this.ProduceInfo.transform;
		costRow.transform.localScale = new Vector3(1f, 1f, 1f);
		costRow.transform.localPosition = new Vector3();
		costRow.GetComponent<ResourceChildren>().SetResourceData(id, costs, icon);
		costRow.name = "ressource_" + this.resources.Count;
		this.resources.Add(costRow);
	}
}
