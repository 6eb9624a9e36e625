/*
 * Builds and runs a grid of spell cards that scrolls along x. SetSpellButtons clones the grid
 * under SpellScrollview and adds a card for each SpellsConfig type that also has a
 * FightingSpellsInformation entry. It stores the cards in SpellItems by type and scrolls to a
 * chosen card. DestroySpellObjects tears this down and unscrolls the panel so the grid can be
 * rebuilt. SetCurrentSpellButton restyles every card and highlights one, and the cards reach it
 * and CenterItem through the static SP. currentCardType keeps the last highlighted type across
 * rebuilds until ResetCardChoice clears it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class SpellHUD : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; later instances leave it on that one.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static SpellHUD SP;

    /// <summary>
    /// Prefab cloned on each SetSpellButtons call; it must carry UIWrapContent and UICenterOnChild.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ItemGrid;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject SpellBG;

    /// <summary>
    /// Parent of the grid; its local x and its UIPanel clip offset are moved together to scroll.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform SpellScrollview;

    /// <summary>
    /// Live clone of ItemGrid, made by SetSpellButtons and destroyed by DestroySpellObjects;
    /// CenterItem needs it to exist.
    /// </summary>
    private GameObject itemGrid;

    /// <summary>
    /// -1 means no remembered card; any other value is the last type given to SetCurrentSpellButton
    /// and decides where SetSpellButtons scrolls.
    /// </summary>
    private int currentCardType = -1;

    public Dictionary<int, GameObject> SpellItems { get; set;
    }

    /// <summary>
    /// Must run between two SetSpellButtons calls, because Dictionary.Add throws on a type that is
    /// already present. Zeroing both the panel position and the clip offset leaves a rebuilt grid
    /// unscrolled.
    /// </summary>
    public void DestroySpellObjects()
    {
        foreach (KeyValuePair<int, GameObject> item in this.SpellItems)
        {
            Destroy(item.Value);
        }

        // Cleared only after the loop, since changing a Dictionary while enumerating it throws.
        this.SpellItems.Clear();
        Destroy(this.itemGrid);
        this.SpellScrollview.localPosition = Vector3.zero;
        this.SpellScrollview.GetComponent<UIPanel>().clipOffset = Vector2.zero;
    }

    /// <summary>
    /// Called by SpellItemManager.OnClickSelectUnit; UICenterOnChild then moves the panel so the
    /// card sits at its centre.
    /// </summary>
    public void CenterItem(Transform item)
    {
        this.itemGrid.GetComponent<UICenterOnChild>().CenterOn(item);
    }

    /// <summary>
    /// With no remembered card, the next SetSpellButtons scrolls to the first card it creates.
    /// </summary>
    public void ResetCardChoice()
    {
        this.currentCardType = -1;
    }

    /// <summary>
    /// The first pass puts every card in its unselected style with Shine off, and the second
    /// restyles the chosen card. In both passes the two Level branches set the same sprites, so
    /// only Amount and the boost case decide. Amount 0, or an extraReward spell while
    /// FightInformation.BoostLoot is set, gives Karte_i and preisschild_i. Any other card gets
    /// Karte_n (Karte_s on the chosen card) and preisschild.
    /// </summary>
    public void SetCurrentSpellButton(int type)
    {
        foreach (KeyValuePair<int, GameObject> item in this.SpellItems)
        {
            if (item.Value.GetComponent<SpellItemManager>().Level <= Player.SP.CurrentPlayerData.PlayerLevel.Level)
            {
                if (item.Value.GetComponent<SpellItemManager>().Amount > 0)
                {
                    if (item.Value.GetComponent<SpellItemManager>().ActionType == FightingSpells.ActionTypes.extraReward && Fight.SP.FightInformation.BoostLoot)
                    {
                        item.Value.GetComponent<SpellItemManager>().SpellBG.spriteName = "Karte_i";
                        item.Value.GetComponent<SpellItemManager>().SpellAmountBG.spriteName = "preisschild_i";
                    }
                    else
                    {
                        item.Value.GetComponent<SpellItemManager>().SpellBG.spriteName = "Karte_n";
                        item.Value.GetComponent<SpellItemManager>().SpellAmountBG.spriteName = "preisschild";
                    }
                }
                else
                {
                    item.Value.GetComponent<SpellItemManager>().SpellBG.spriteName = "Karte_i";
                    item.Value.GetComponent<SpellItemManager>().SpellAmountBG.spriteName = "preisschild_i";
                }
            }
            else if (item.Value.GetComponent<SpellItemManager>().Amount > 0)
            {
                if (item.Value.GetComponent<SpellItemManager>().ActionType == FightingSpells.ActionTypes.extraReward && Fight.SP.FightInformation.BoostLoot)
                {
                    item.Value.GetComponent<SpellItemManager>().SpellBG.spriteName = "Karte_i";
                    item.Value.GetComponent<SpellItemManager>().SpellAmountBG.spriteName = "preisschild_i";
                }
                else
                {
                    item.Value.GetComponent<SpellItemManager>().SpellBG.spriteName = "Karte_n";
                    item.Value.GetComponent<SpellItemManager>().SpellAmountBG.spriteName = "preisschild";
                }
            }
            else
            {
                item.Value.GetComponent<SpellItemManager>().SpellBG.spriteName = "Karte_i";
                item.Value.GetComponent<SpellItemManager>().SpellAmountBG.spriteName = "preisschild_i";
            }

            item.Value.GetComponent<SpellItemManager>().Shine.SetActive(false);
        }

        // Stored even when no card has this type; a later SetSpellButtons then finds nothing to
        // scroll to and leaves the panel where it is.
        this.currentCardType = type;
        if (this.SpellItems.ContainsKey(type))
        {
            if (this.SpellItems[type].GetComponent<SpellItemManager>().Level <= Player.SP.CurrentPlayerData.PlayerLevel.Level)
            {
                if (this.SpellItems[type].GetComponent<SpellItemManager>().Amount > 0)
                {
                    if (this.SpellItems[type].GetComponent<SpellItemManager>().ActionType == FightingSpells.ActionTypes.extraReward && Fight.SP.FightInformation.BoostLoot)
                    {
                        this.SpellItems[type].GetComponent<SpellItemManager>().SpellBG.spriteName = "Karte_i";
                        this.SpellItems[type].GetComponent<SpellItemManager>().SpellAmountBG.spriteName = "preisschild_i";
                    }
                    else
                    {
                        this.SpellItems[type].GetComponent<SpellItemManager>().SpellBG.spriteName = "Karte_s";
                        this.SpellItems[type].GetComponent<SpellItemManager>().SpellAmountBG.spriteName = "preisschild";
                    }
                }
                else
                {
                    this.SpellItems[type].GetComponent<SpellItemManager>().SpellBG.spriteName = "Karte_i";
                    this.SpellItems[type].GetComponent<SpellItemManager>().SpellAmountBG.spriteName = "preisschild_i";
                }
            }
            else if (this.SpellItems[type].GetComponent<SpellItemManager>().Amount > 0)
            {
                if (this.SpellItems[type].GetComponent<SpellItemManager>().ActionType == FightingSpells.ActionTypes.extraReward && Fight.SP.FightInformation.BoostLoot)
                {
                    this.SpellItems[type].GetComponent<SpellItemManager>().SpellBG.spriteName = "Karte_i";
                    this.SpellItems[type].GetComponent<SpellItemManager>().SpellAmountBG.spriteName = "preisschild_i";
                }
                else
                {
                    this.SpellItems[type].GetComponent<SpellItemManager>().SpellBG.spriteName = "Karte_s";
                    this.SpellItems[type].GetComponent<SpellItemManager>().SpellAmountBG.spriteName = "preisschild";
                }
            }
            else
            {
                this.SpellItems[type].GetComponent<SpellItemManager>().SpellBG.spriteName = "Karte_i";
                this.SpellItems[type].GetComponent<SpellItemManager>().SpellAmountBG.spriteName = "preisschild_i";
            }

            // Only the chosen card shines; the loop above switched Shine off on all cards.
            this.SpellItems[type].GetComponent<SpellItemManager>().Shine.SetActive(true);
        }
    }

    /// <summary>
    /// Needs Awake to have created SpellItems and, for a rebuild, DestroySpellObjects to have run
    /// first. Cards follow SpellsConfig key order.
    /// </summary>
    public void SetSpellButtons()
    {
        this.itemGrid = Instantiate(this.ItemGrid, new Vector3(0, 0, 0), new Quaternion()) as GameObject;
        this.itemGrid.transform.parent = this.SpellScrollview;
        this.itemGrid.transform.localScale = new Vector3(1, 1, 1);
        this.itemGrid.transform.localPosition = new Vector3(0, 0, 0);
        this.itemGrid.name = "ItemGrid";
        var firstValue = -1;
        var fSpellTypes = new List<int>(FightingSpells.SP.SpellsConfig.Keys);
        for (var i = 0; i < fSpellTypes.Count; i++)
        {
            if (FightingSpells.SP.FightingSpellsInformation.ContainsKey(fSpellTypes[i]))
            {
                var spellCard = Instantiate(this.SpellBG, new Vector3(0, 0, 0), new Quaternion()) as GameObject;
                spellCard.transform.parent = this.itemGrid.transform;
                spellCard.transform.localScale = new Vector3(1, 1, 1);
                spellCard.name = "spellItem_" + fSpellTypes[i];
                if (FightingSpells.SP.FightingSpellsInformation.ContainsKey(fSpellTypes[i]))
                {
                    // Name, count, level and type come from the FightingSpellsInformation entry,
                    // the upgrade step from SpellsConfig. The grid's world position is read before
                    // the panel is shifted below, so the position each card keeps does not include
                    // that shift.
                    spellCard.GetComponent<SpellItemManager>().SetData(FightingSpells.SP.FightingSpellsInformation[fSpellTypes[i]].Name, FightingSpells.SP.FightingSpellsInformation[fSpellTypes[i]].Number, FightingSpells.SP.SpellsConfig[fSpellTypes[i]].UpgradeStep, FightingSpells.SP.FightingSpellsInformation[fSpellTypes[i]].Level, FightingSpells.SP.FightingSpellsInformation[fSpellTypes[i]].Type, this.itemGrid.transform.position);
                    if (firstValue < 0)
                    {
                        // firstValue becomes the first type that gets a card, e.g. keys 3, 5, 7
                        // with only 5 and 7 in FightingSpellsInformation give 5.
                        firstValue = fSpellTypes[i];
                    }
                }
                else
                {
                    spellCard.GetComponent<SpellItemManager>().SetData(FightingSpells.SP.SpellsConfig[fSpellTypes[i]].Name, 0, FightingSpells.SP.SpellsConfig[fSpellTypes[i]].UpgradeStep, FightingSpells.SP.SpellsConfig[fSpellTypes[i]].Level, FightingSpells.SP.SpellsConfig[fSpellTypes[i]].Type, this.itemGrid.transform.position);
                }

                this.SpellItems.Add(fSpellTypes[i], spellCard);
            }
        }

        // A remembered choice wins, even if that type no longer has a card.
        if (this.currentCardType > -1)
        {
            firstValue = this.currentCardType;
        }

        // Runs before the card positions are read, since UIWrapContent arranges the grid's
        // children.
        this.itemGrid.GetComponent<UIWrapContent>().SortBasedOnScrollMovement();
        if (this.SpellItems.ContainsKey(firstValue))
        {
            try
            {
                // The panel's local x becomes minus the card's local x and the clip offset x
                // becomes plus it, e.g. a card at x 240 gives panel x -240 and clip x 240, with y
                // and z kept.
                this.SpellScrollview.localPosition = new Vector3(
                    this.SpellItems[firstValue].transform.localPosition.x * -1,
                    this.SpellScrollview.localPosition.y,
                    this.SpellScrollview.localPosition.z);
                this.SpellScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(
                    this.SpellItems[firstValue].transform.localPosition.x,
                    this.SpellScrollview.GetComponent<UIPanel>().clipOffset.y);
            }
            catch (Exception e)
            {
                // Only logged; the cards stay built either way.
                Debug.LogWarning(e);
            }
        }
    }

    /// <summary>
    /// Only the first instance becomes SP, but each instance gets its own empty SpellItems.
    /// </summary>
    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }

        this.SpellItems = new Dictionary<int, GameObject>();
    }
}
