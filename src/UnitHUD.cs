/*
 * Builds and runs the scrolling grid of unit cards the same way SpellHUD does for spells, with
 * UnitItemManager cards stored in UnitItems by type. SetUnitButtons lists every UnitsConfig type
 * the player owns or has reached the level for and sets whether the panel may scroll. It then
 * scrolls to the remembered or first owned card. DestroyUnitObjects must run before a rebuild.
 * SetCurrentUnitButton restyles all cards and highlights one, while CenterItem and SwitchToCard
 * center a card through UICenterOnChild. Awake must run first, since it creates UnitItems.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class UnitHUD : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static UnitHUD SP;

    /// <summary>
    /// Prefab cloned per SetUnitButtons call; it must carry UIWrapContent and UICenterOnChild.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ItemGrid;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject UnitBG;

    /// <summary>
    /// Needs UIScrollView and UIPanel components, both used by SetUnitButtons.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform UnitScrollview;

    private GameObject itemGrid;

    /// <summary>
    /// -1 means no remembered card; otherwise it holds the last type given to SetCurrentUnitButton,
    /// which SetUnitButtons uses to choose where to scroll.
    /// </summary>
    private int currentCardType = -1;

    public Dictionary<int, GameObject> UnitItems { get; set;
    }

    public void CenterItem(Transform item)
    {
        this.itemGrid.GetComponent<UICenterOnChild>().CenterOn(item);
    }

    /// <summary>
    /// Must run between two SetUnitButtons calls, since Dictionary.Add throws on a type already
    /// present; the panel position and clip offset return to zero.
    /// </summary>
    public void DestroyUnitObjects()
    {
        foreach (KeyValuePair<int, GameObject> item in this.UnitItems)
        {
            Destroy(item.Value);
        }

        this.UnitItems.Clear();
        Destroy(this.itemGrid);
        this.UnitScrollview.localPosition = Vector3.zero;
        this.UnitScrollview.GetComponent<UIPanel>().clipOffset = Vector2.zero;
    }

    /// <summary>
    /// The next SetUnitButtons then scrolls to the first owned unit.
    /// </summary>
    public void ResetCardChoice()
    {
        this.currentCardType = -1;
    }

    /// <summary>
    /// There is no boost case here: a card gets Karte_n and preisschild when Amount &gt; 0 and the
    /// _i pair otherwise, and both Level branches agree. The chosen card then gets Karte_s when
    /// Amount &gt; 0, and Shine in every case, so an empty chosen card stays on Karte_i but shines.
    /// </summary>
    public void SetCurrentUnitButton(int type)
    {
        foreach (KeyValuePair<int, GameObject> item in this.UnitItems)
        {
            if (item.Value.GetComponent<UnitItemManager>().Level <= Player.SP.CurrentPlayerData.PlayerLevel.Level)
            {
                if (item.Value.GetComponent<UnitItemManager>().Amount > 0)
                {
                    item.Value.GetComponent<UnitItemManager>().UnitBG.spriteName = "Karte_n";
                    item.Value.GetComponent<UnitItemManager>().UnitAmountBG.spriteName = "preisschild";
                }
                else
                {
                    item.Value.GetComponent<UnitItemManager>().UnitBG.spriteName = "Karte_i";
                    item.Value.GetComponent<UnitItemManager>().UnitAmountBG.spriteName = "preisschild_i";
                }
            }
            else if (item.Value.GetComponent<UnitItemManager>().Amount > 0)
            {
                item.Value.GetComponent<UnitItemManager>().UnitBG.spriteName = "Karte_n";
                item.Value.GetComponent<UnitItemManager>().UnitAmountBG.spriteName = "preisschild";
            }
            else
            {
                item.Value.GetComponent<UnitItemManager>().UnitBG.spriteName = "Karte_i";
                item.Value.GetComponent<UnitItemManager>().UnitAmountBG.spriteName = "preisschild_i";
            }

            item.Value.GetComponent<UnitItemManager>().Shine.SetActive(false);
        }

        // Stored even if no card has this type, in which case nothing is highlighted.
        this.currentCardType = type;
        if (this.UnitItems.ContainsKey(type))
        {
            if (this.UnitItems[type].GetComponent<UnitItemManager>().Level <= Player.SP.CurrentPlayerData.PlayerLevel.Level)
            {
                if (this.UnitItems[type].GetComponent<UnitItemManager>().Amount > 0)
                {
                    this.UnitItems[type].GetComponent<UnitItemManager>().UnitBG.spriteName = "Karte_s";
                    this.UnitItems[type].GetComponent<UnitItemManager>().UnitAmountBG.spriteName = "preisschild";
                }
                else
                {
                    this.UnitItems[type].GetComponent<UnitItemManager>().UnitBG.spriteName = "Karte_i";
                    this.UnitItems[type].GetComponent<UnitItemManager>().UnitAmountBG.spriteName = "preisschild_i";
                }
            }
            else if (this.UnitItems[type].GetComponent<UnitItemManager>().Amount > 0)
            {
                this.UnitItems[type].GetComponent<UnitItemManager>().UnitBG.spriteName = "Karte_s";
                this.UnitItems[type].GetComponent<UnitItemManager>().UnitAmountBG.spriteName = "preisschild";
            }
            else
            {
                this.UnitItems[type].GetComponent<UnitItemManager>().UnitBG.spriteName = "Karte_i";
                this.UnitItems[type].GetComponent<UnitItemManager>().UnitAmountBG.spriteName = "preisschild_i";
            }

            this.UnitItems[type].GetComponent<UnitItemManager>().Shine.SetActive(true);
        }
    }

    public void SetUnitButtons()
    {
        this.itemGrid = Instantiate(this.ItemGrid, new Vector3(0, 0, 0), new Quaternion()) as GameObject;
        this.itemGrid.transform.parent = this.UnitScrollview;
        this.itemGrid.transform.localScale = new Vector3(1, 1, 1);
        this.itemGrid.transform.localPosition = new Vector3(0, 0, 0);
        this.itemGrid.name = "ItemGrid";
        var firstValue = -1;
        var fUnitTypes = new List<int>(FightingUnits.SP.UnitsConfig.Keys);
        for (var i = 0; i < fUnitTypes.Count; i++)
        {
            // An unowned type gets an empty card once its config level is reached, e.g. level 3
            // with the player at 5. A type above the player's level appears only if owned.
            int unitLevel = FightingUnits.SP.UnitsConfig[fUnitTypes[i]].Level;
            if (unitLevel <= Player.SP.CurrentPlayerData.PlayerLevel.Level || FightingUnits.SP.FightingUnitsInformation.ContainsKey(fUnitTypes[i]))
            {
                var unitCard = Instantiate(this.UnitBG, new Vector3(0, 0, 0), new Quaternion()) as GameObject;
                unitCard.transform.parent = this.itemGrid.transform;
                unitCard.transform.localScale = new Vector3(1, 1, 1);
                unitCard.name = "unitItem_" + fUnitTypes[i];
                if (FightingUnits.SP.FightingUnitsInformation.ContainsKey(fUnitTypes[i]))
                {
                    // Owned units take name, count and type from FightingUnitsInformation but
                    // level and upgrade step from UnitsConfig.
                    unitCard.GetComponent<UnitItemManager>().SetData(FightingUnits.SP.FightingUnitsInformation[fUnitTypes[i]].Name, FightingUnits.SP.FightingUnitsInformation[fUnitTypes[i]].Number, FightingUnits.SP.FightingUnitsInformation[fUnitTypes[i]].Type, FightingUnits.SP.UnitsConfig[fUnitTypes[i]].Level, FightingUnits.SP.UnitsConfig[fUnitTypes[i]].UpgradeStep, this.itemGrid.transform.position);
                    if (firstValue < 0)
                    {
                        // Only owned types can become firstValue; with none owned and no
                        // remembered card it stays -1.
                        firstValue = fUnitTypes[i];
                    }
                }
                else
                {
                    // Unowned units show count 0, with every other value from UnitsConfig.
                    unitCard.GetComponent<UnitItemManager>().SetData(FightingUnits.SP.UnitsConfig[fUnitTypes[i]].Name, 0, FightingUnits.SP.UnitsConfig[fUnitTypes[i]].Type, FightingUnits.SP.UnitsConfig[fUnitTypes[i]].Level, FightingUnits.SP.UnitsConfig[fUnitTypes[i]].UpgradeStep, this.itemGrid.transform.position);
                }

                this.UnitItems.Add(fUnitTypes[i], unitCard);
            }
        }

        // The tutorial always locks scrolling; otherwise fewer than 8 cards lock it too, e.g. 7
        // cards disabled, 8 enabled.
        if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            this.UnitScrollview.GetComponent<UIScrollView>().enabled = false;
        }
        else
        {
            this.UnitScrollview.GetComponent<UIScrollView>().enabled = true;
            if (this.UnitItems.Count < 8)
            {
                this.UnitScrollview.GetComponent<UIScrollView>().enabled = false;
            }
        }

        if (this.currentCardType > -1)
        {
            firstValue = this.currentCardType;
        }

        // Runs before the card positions are read, since UIWrapContent arranges the grid's
        // children.
        this.itemGrid.GetComponent<UIWrapContent>().SortBasedOnScrollMovement();
        if (this.UnitItems.ContainsKey(firstValue))
        {
            try
            {
                // As in SpellHUD, panel x becomes minus the card's local x and the clip offset
                // becomes plus it, e.g. 160 gives -160 and 160.
                this.UnitScrollview.localPosition = new Vector3(
                    this.UnitItems[firstValue].transform.localPosition.x * -1,
                    this.UnitScrollview.localPosition.y,
                    this.UnitScrollview.localPosition.z);
                this.UnitScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(
                    this.UnitItems[firstValue].transform.localPosition.x,
                    this.UnitScrollview.GetComponent<UIPanel>().clipOffset.y);
            }
            catch (Exception e)
            {
                // Only logged; the cards stay built.
                Debug.LogWarning(e);
            }
        }
    }

    /// <summary>
    /// Looks the card up by type, so a typeId without a card, such as an unowned type above the
    /// player's level, makes the Dictionary indexer throw KeyNotFoundException.
    /// </summary>
    public void SwitchToCard(int typeId)
    {
        this.itemGrid.GetComponent<UICenterOnChild>().CenterOn(this.UnitItems[typeId].transform);
    }

    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }

        // Each instance gets its own empty UnitItems, whether or not it became SP.
        this.UnitItems = new Dictionary<int, GameObject>();
    }
}
