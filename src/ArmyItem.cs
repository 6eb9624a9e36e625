/*
 * Fills one army-list entry for a unit or spell from the FightingUnits or FightingSpells config,
 * and routes the clicks made on it. SetData must run first. It stores the id and the kind of
 * building that produces the entry, and both click handlers read those later.
 * OnClickOpenProduction searches the sector's buildings for one of that kind. It then opens the
 * building overview on it with the unit preselected, or shows a warning popup when no such
 * building exists.
 */
using UnityEngine;
using System.Diagnostics.CodeAnalysis;

public class ArmyItem : MonoBehaviour
{
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel Amount;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel ArmyMemberName;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite Picture;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject LevelBG;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel Level;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite AddButtonBG;
	
	/// <summary>
	/// Set by SetData. OnClickOpenProduction does nothing unless this is true.
	/// </summary>
	private bool isAvailable;
	private int id;
	/// <summary>
	/// Building type that produces this entry: the laboratory for spells, the unit's
	/// ProductionBuilding otherwise.
	/// </summary>
	private int buildingType;
	
	public void SetData(int id, bool isAvailable, bool isSpell)
	{
		this.isAvailable = isAvailable;
		this.id = id;
		if (isSpell)
		{
			buildingType = (int)Building.BuildingTypes.laboratory;
			ArmyMemberName.text = FightingSpells.SP.SpellsConfig[id].Name;
			this.isAvailable = true;
			Picture.spriteName = "Spell_" + FightingSpells.SP.SpellsConfig[this.id].Type;
			// This tests the parameter, not the field that was set to true just above. Spells stay
			// clickable either way, but their stock count is shown only when the caller passed
			// true; otherwise the label reads "x0".
			if (isAvailable)
			{
				Amount.text = FightingSpells.SP.FightingSpellsInformation[this.id].Number.ToString();
			}
			else
			{
				Amount.text = "x0";
			}
			
			Amount.color = Color.white;
			LevelBG.SetActive(false);
			AddButtonBG.spriteName = "b_small_n";
		}
		else
		{
			buildingType = FightingUnits.SP.UnitsConfig[this.id].ProductionBuilding;
			ArmyMemberName.text = FightingUnits.SP.UnitsConfig[this.id].Name;
			// A unit is unlocked when the caller marks it available or when its required Level is
			// at most the player's level. For example, required level 5 with the player at 6
			// unlocks it, but the count still reads "x0" unless the parameter was true.
			if (isAvailable || FightingUnits.SP.UnitsConfig[this.id].Level <= Player.SP.CurrentPlayerData.PlayerLevel.Level)
			{
				this.isAvailable = true;
				Picture.spriteName = "Unit_" + FightingUnits.SP.UnitsConfig[this.id].Type;
				if (isAvailable)
				{
					Amount.text = FightingUnits.SP.FightingUnitsInformation[this.id].Number.ToString();
				}
				else
				{
					Amount.text = "x0";
				}
				
				Amount.color = Color.white;
				LevelBG.SetActive(false);
				AddButtonBG.spriteName = "b_small_n";
			}
			else
			{
				// Locked units get the inactive sprite, a red "x0", the required-level label and
				// the inactive button background.
				this.isAvailable = false;
				Picture.spriteName = "InactiveUnit_" + FightingUnits.SP.UnitsConfig[this.id].Type;
				Amount.text = "x0";
				Amount.color = Color.red;
				LevelBG.SetActive(true);
				Level.text = Translation.SP.GetTranslation("LEVEL") + " " + FightingUnits.SP.UnitsConfig[this.id].Level.ToString();
				AddButtonBG.spriteName = "b_small_i";
			}
		}
	}

	public void OnClickOpenPreviewWindow()
	{
		PaymentPreviewWindow.SP.Init(id);
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.paymentPreview);
	}
	
	/// <summary>
	/// For units, the first matching building whose level reaches the unit's BuildingLevel is
	/// opened. If buildings of that type exist but none is high enough, the last one met in the
	/// loop is opened instead. Laboratories open on the first one found, with no level check.
	/// </summary>
	public void OnClickOpenProduction()
	{
		if (isAvailable)
		{
			bool buildingExists = false;
			string buildingKeyFallback = string.Empty;
			foreach (var item in Building.SP.SectorBuildings) 
			{
				if (buildingType == (int)item.Value.Type) 
				{
					buildingExists = true;
					if (buildingType == (int)Building.BuildingTypes.laboratory)
					{
						BuildingOverviewWindow.SP.SetUnitID(this.id);
						BuildingOverviewWindow.SP.Init(item.Value.Building);
						MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
						break;
					}
					else
					{
						if (FightingUnits.SP.UnitsConfig[this.id].BuildingLevel <= item.Value.Level) 
						{
							// Cleared so that the fallback branch after the loop does not open the
							// window a second time.
							buildingKeyFallback = string.Empty;
							BuildingOverviewWindow.SP.SetUnitID(this.id);
							BuildingOverviewWindow.SP.Init(item.Value.Building);
							MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
							break;
						}
						else
						{
							buildingKeyFallback = item.Value.ID;
						}
					}
				}
			}
			
			// Fires when no building of the type exists. The "##Name##" placeholder is replaced
			// with the translation of "BUILDING_TYPES_" followed by the type number.
			if (!buildingExists)
			{
				string notFound = Translation.SP.GetTranslation("BUILDING_NOT_FOUND");
				notFound = notFound.Replace("##Name##", Translation.SP.GetTranslation("BUILDING_TYPES_" + buildingType));
				PopupManager.NewPopup(notFound, Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
			}
			else
			{
				if (buildingKeyFallback.Length > 0)
				{
					BuildingOverviewWindow.SP.SetUnitID(this.id);
					BuildingOverviewWindow.SP.Init(Building.SP.SectorBuildings[buildingKeyFallback].Building);
					MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
				}
			}
		}
	}
}
