/*
 * Fills one shop card for either a fighting unit or a spell. Both setters show the name and the
 * upgrade step. When the required building level is above 1, they show the level panel with the
 * requirement text and the Karte_i background; otherwise they hide the panel and use Karte_n.
 */
using UnityEngine;
using System.Diagnostics.CodeAnalysis;

public class ShopDetailUnit : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Level;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Picture;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel UnitBuildingLevel;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel UnitName;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel UnitUpgradeStep;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite SlotBG;

    public void SetUnitData(FightingUnits.FightingUnitData unit, string buildingName)
    {
        this.UnitName.text = unit.Name;
        this.UnitUpgradeStep.text = unit.UpgradeStep.ToString();
        
        // A unit that needs a building level above 1 gets the InactiveUnit_ picture instead of
        // Unit_; spells keep their Spell_ picture in both cases.
        if (unit.BuildingLevel > 1)
        {
            this.Picture.GetComponent<UISprite>().spriteName = "InactiveUnit_" + unit.Type;
            string labelText = Translation.SP.GetTranslation("REQUIRED_BUILDING_LEVEL");
            // The translated text carries the ##BuildingName## and ##Level## placeholders; with a
            // required level of 3, the ##Level## placeholder becomes 3.
            labelText = labelText.Replace("##BuildingName##", buildingName);
            labelText = labelText.Replace("##Level##", unit.BuildingLevel.ToString());
            this.UnitBuildingLevel.text = labelText;
            this.Level.SetActive(true);
            this.SlotBG.spriteName = "Karte_i";
        }
        else
        {
            this.Picture.GetComponent<UISprite>().spriteName = "Unit_" + unit.Type;
            // The requirement label keeps its old text here, but it is hidden along with the Level
            // object, so a reused card shows no stale requirement.
            this.Level.SetActive(false);
            this.SlotBG.spriteName = "Karte_n";
        }
    }
    
    public void SetSpellData(FightingSpells.FightingSpellsData spell, string buildingName)
    {
        this.UnitName.text = spell.Name;
        this.UnitUpgradeStep.text = spell.UpgradeStep.ToString();
        // Set before the level check, so the spell picture does not change with the required
        // level.
        this.Picture.GetComponent<UISprite>().spriteName = "Spell_" + spell.Type;
        
        if (spell.BuildingLevel > 1)
        {
            string labelText = Translation.SP.GetTranslation("REQUIRED_BUILDING_LEVEL");
            labelText = labelText.Replace("##BuildingName##", buildingName);
            labelText = labelText.Replace("##Level##", spell.BuildingLevel.ToString());
            this.UnitBuildingLevel.text = labelText;
            this.Level.SetActive(true);
            this.SlotBG.spriteName = "Karte_i";
        }
        else
        {
            this.Level.SetActive(false);
            this.SlotBG.spriteName = "Karte_n";
        }
    }
}
