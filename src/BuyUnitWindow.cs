/*
 * Builds the window for buying packages of one unit or spell. Init destroys the rows from the
 * previous opening and fills the header with name, sprite, upgrade step and the player's coins. It
 * then creates one BuyUnitPackage row per package entry under the grid and asks the grid to
 * reposition. A unitType above 0 selects units, otherwise spellType selects spells, the same rule
 * each row applies when clicked.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class BuyUnitWindow : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static BuyUnitWindow SP;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject BuyUnitContent;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIGrid PackageGrid;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject PackagePrefab;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel UnitName;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel PlayerCoins;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite UnitPicture;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel UnitUpgrade;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject WindowBG;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Loader;    

    private int unitType;

    private int spellType;

    /// <summary>
    /// Rows created by the last Init, kept so the next Init can destroy them before building new
    /// ones.
    /// </summary>
    private List<GameObject> packages = new List<GameObject>();

    public void Init(int unitType, int spellType)
    {
        this.WindowBG.GetComponent<PopUpAnimation>().StartAnimation();
        this.BuyUnitContent.SetActive(false);
        this.Loader.SetActive(true);

        // Old rows are destroyed and the list emptied so reopening for another unit does not stack
        // rows.
        if (this.packages.Count > 0)
        {
            this.packages.ForEach(delegate(GameObject obj)
            {
                Destroy(obj);
            });
            this.packages.Clear();
        }

        this.unitType = unitType;
        this.spellType = spellType;
        this.PlayerCoins.text = Player.SP.CurrentPlayerData.Coins.ToString("n0", Player.SP.Culture_Info);       
        
        if (this.unitType > 0)
        {
            this.UnitName.text = FightingUnits.SP.UnitsConfig[this.unitType].Name;
            // Sprite names follow the type number, e.g. unit 3 uses Unit_3.
            this.UnitPicture.spriteName = "Unit_" + this.unitType;
            this.UnitUpgrade.text = FightingUnits.SP.UnitsConfig[this.unitType].UpgradeStep.ToString();

            foreach (KeyValuePair<int, FightingUnits.PackageData> kvp in FightingUnits.SP.UnitsConfig[this.unitType].UnitPackages)
            {
                GameObject obj = Instantiate(this.PackagePrefab, Vector3.zero, new Quaternion()) as GameObject;
                // Assigning transform.parent keeps world scale, so local scale is reset to 1 to
                // match the grid.
                obj.transform.parent = this.PackageGrid.transform;
                obj.transform.localScale = new Vector3(1, 1, 1);
                obj.GetComponent<BuyUnitPackage>().InitUnit(this.unitType, kvp.Key);
                // Names run package_0, package_1 and so on in creation order, because Count is
                // read before the row is added.
                obj.name = "package_" + this.packages.Count;
                this.packages.Add(obj);
            }

            // Asks the grid to lay out the newly added children.
            this.PackageGrid.repositionNow = true;
        }
        else
        {
            this.UnitName.text = FightingSpells.SP.SpellsConfig[this.spellType].Name;
            this.UnitPicture.spriteName = "Spell_" + this.spellType;
            this.UnitUpgrade.text = FightingSpells.SP.SpellsConfig[this.spellType].UpgradeStep.ToString();

            // Spell packages use the same PackageData type as unit packages.
            foreach (KeyValuePair<int, FightingUnits.PackageData> kvp in FightingSpells.SP.SpellsConfig[this.spellType].SpellPackages)
            {
                GameObject obj = Instantiate(this.PackagePrefab, Vector3.zero, new Quaternion()) as GameObject;
                obj.transform.parent = this.PackageGrid.transform;
                obj.transform.localScale = new Vector3(1, 1, 1);
                obj.GetComponent<BuyUnitPackage>().InitSpell(this.spellType, kvp.Key);
                obj.name = "package_" + this.packages.Count;
                this.packages.Add(obj);
            }

            this.PackageGrid.repositionNow = true;
        }

        // The loader is swapped for the content once the rows are built; OnFinish makes the same
        // swap.
        if (!this.BuyUnitContent.activeSelf)
        {
            this.Loader.SetActive(false);
            this.BuyUnitContent.SetActive(true);
        }
    }

    public void OnClickCloseWindow()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }

    public void OnFinish()
    {
        this.BuyUnitContent.SetActive(true);
        this.Loader.SetActive(false);
    }
	
    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }
}
