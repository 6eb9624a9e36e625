/*
 * Drives one spell card in the grid that SpellHUD builds. SetData fills its labels and sprites and
 * records the grid's world position, and SetAmount later refreshes the count with the same styling
 * rules. Each frame Update measures the card's distance from that position: nearer cards draw
 * above farther ones and, very near, grow larger. Under 0.2 the card selects itself through
 * SelectSpell, which highlights it via SpellHUD.SP. SelectSpell hands the card's type, or -1 if
 * none are left, to FightingSpellController.SP. Clicks either center the card or start a purchase.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class SpellItemManager : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject BuySpellBTN;

    /// <summary>
    /// Scaled by Update: 0.8 far from the grid position, rising toward 1 very near it.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Item;

    /// <summary>
    /// Visible only on an empty card whose Level is above the player's.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject LevelBG;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel LevelText;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Shine;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel SpellAmount;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite SpellAmountBG;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite SpellAmountIcon;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite SpellBG;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel SpellName;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite SpellPicture;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel SpellUpgrade;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite SpellUpgradeBG;

    /// <summary>
    /// Either spellType or -1. SelectSpell acts only while FightingSpellController.SP.Type differs
    /// from it, which stops a centred card from reselecting every frame.
    /// </summary>
    private int currentSpellType;

    /// <summary>
    /// World position of the grid passed to SetData; zero until then, so Update measures from the
    /// world origin.
    /// </summary>
    private Vector3 gridPos;

    private int spellType;

    /// <summary>
    /// Taken from SpellsConfig in SetData. While FightInformation.BoostLoot is set, extraReward
    /// cards get the _i sprites and lose the count tag.
    /// </summary>
    public FightingSpells.ActionTypes ActionType { get; set; }

    public int Amount { get; set; }

    /// <summary>
    /// Unlock level, compared with the player's level for LevelBG, the buy button and
    /// OnClickBuySpell.
    /// </summary>
    public int Level { get; set; }

    /// <summary>
    /// Does nothing during the tutorial. A card above the player's level shows a popup naming the
    /// unlock level from SpellsConfig, not from this.Level.
    /// </summary>
    public void OnClickBuySpell()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            if (this.Level > Player.SP.CurrentPlayerData.PlayerLevel.Level)
            {
                string text = Translation.SP.GetTranslation("ERROR_CODE_88");
                text = text.Replace("##Level##", FightingSpells.SP.SpellsConfig[this.spellType].Level.ToString());
                PopupManager.NewPopup(text, Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
            }
            else
            {
                BuyUnitWindow.SP.Init(0, this.spellType);
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.buyUnit);
            }
        }
    }

    /// <summary>
    /// Only asks SpellHUD to center the card; selection follows in Update once the card is within
    /// 0.2 of gridPos.
    /// </summary>
    public void OnClickSelectUnit()
    {
        SpellHUD.SP.CenterItem(this.transform);
    }

    /// <summary>
    /// Runs every frame while the card is centred, so it acts only on a mismatch. Trace: type 4,
    /// Amount 2, controller Type 1 gives card 4 highlighted, and both values become 4, so later
    /// frames match. With Amount 0 both become -1, which matches too.
    /// </summary>
    public void SelectSpell()
    {
        if (FightingSpellController.SP.Type != this.currentSpellType)
        {
            // Highlights before the Amount check, so an empty card still gets Shine even though no
            // spell becomes active.
            SpellHUD.SP.SetCurrentSpellButton(this.spellType);
            if (this.Amount > 0)
            {
                this.currentSpellType = this.spellType;
                FightingSpellController.SP.Type = this.spellType;
            }
            else
            {
                this.currentSpellType = -1;
                FightingSpellController.SP.Type = -1;
            }
        }
    }

    /// <summary>
    /// Counterpart of SetData for a changed count. Amount 0 hides the count tag and shows LevelBG
    /// only above the player's level. A positive amount shows the tag unless this is an extraReward
    /// card during BoostLoot.
    /// </summary>
    public void SetAmount(int amount)
    {
        this.SpellAmount.text = amount.ToString();
        this.Amount = amount;
        if (this.Amount == 0)
        {
            // Lets a centred card that runs out reset the controller: with Type still 4, 4 differs
            // from -1, so the next SelectSpell sets it to -1.
            this.currentSpellType = -1;
            if (this.Level > Player.SP.CurrentPlayerData.PlayerLevel.Level)
            {
                this.SpellBG.spriteName = "Karte_i";
                this.SpellAmountBG.spriteName = "preisschild_i";
                this.LevelBG.SetActive(true);
                this.SpellAmountBG.gameObject.SetActive(false);
            }
            else
            {
                this.SpellBG.spriteName = "Karte_i";
                this.SpellAmountBG.spriteName = "preisschild_i";
                this.LevelBG.SetActive(false);
                this.SpellAmountBG.gameObject.SetActive(false);
            }
        }
        else
        {
            // The reverse case: an empty centred card left the controller at -1, so restoring
            // spellType makes the next SelectSpell publish it again.
            this.currentSpellType = this.spellType;
            if (this.ActionType == FightingSpells.ActionTypes.extraReward && Fight.SP.FightInformation.BoostLoot)
            {
                this.SpellBG.spriteName = "Karte_i";
                this.SpellAmountBG.spriteName = "preisschild_i";
                this.LevelBG.SetActive(false);
                this.SpellAmountBG.gameObject.SetActive(false);
            }
            else
            {
                this.SpellAmountBG.gameObject.SetActive(true);
                this.LevelBG.SetActive(false);
                this.SpellBG.spriteName = "Karte_n";
                this.SpellAmountBG.spriteName = "preisschild";
            }
        }

        // As on the unit card, the buy button shows on an empty card the player may use, outside
        // the tutorial.
        this.BuySpellBTN.SetActive(this.Amount == 0 && this.Level <= Player.SP.CurrentPlayerData.PlayerLevel.Level && !Player.SP.CurrentPlayerData.Tutorial.IsTutorial);
    }

    /// <summary>
    /// currentSpellType starts as spellType even for an empty card, so the first time the card is
    /// centred SelectSpell runs unless the controller already holds this type.
    /// </summary>
    public void SetData(string name, int amount, int upgrade, int level, int spellType, Vector3 gridPos)
    {
        this.Amount = amount;
        this.Level = level;
        this.spellType = spellType;
        this.currentSpellType = this.spellType;
        this.SpellAmount.text = amount.ToString();
        this.SpellName.text = name;
        // Picture sprite comes from the type, e.g. type 3 gives Spell_3.
        this.SpellPicture.spriteName = "Spell_" + spellType;
        this.SpellUpgrade.text = upgrade.ToString();
        this.LevelText.text = Translation.SP.GetTranslation("LEVEL") + ": " + level.ToString();
        // The action comes from SpellsConfig, so spellType must be a key there.
        this.ActionType = FightingSpells.SP.SpellsConfig[this.spellType].Action;
        this.Shine.SetActive(false);
        if (this.Amount == 0)
        {
            if (this.Level > Player.SP.CurrentPlayerData.PlayerLevel.Level)
            {
                this.SpellBG.spriteName = "Karte_i";
                this.SpellAmountBG.spriteName = "preisschild_i";
                this.LevelBG.SetActive(true);
                this.SpellAmountBG.gameObject.SetActive(false);
            }
            else
            {
                this.SpellBG.spriteName = "Karte_i";
                this.SpellAmountBG.spriteName = "preisschild_i";
                this.LevelBG.SetActive(false);
                this.SpellAmountBG.gameObject.SetActive(false);
            }
        }
        else
        {
            if (this.ActionType == FightingSpells.ActionTypes.extraReward && Fight.SP.FightInformation.BoostLoot)
            {
                this.SpellBG.spriteName = "Karte_i";
                this.SpellAmountBG.spriteName = "preisschild_i";
                this.LevelBG.SetActive(false);
                this.SpellAmountBG.gameObject.SetActive(false);
            }
            else
            {
                this.SpellAmountBG.gameObject.SetActive(true);
                this.LevelBG.SetActive(false);
                this.SpellBG.spriteName = "Karte_n";
                this.SpellAmountBG.spriteName = "preisschild";
            }
        }

        this.BuySpellBTN.SetActive(this.Amount == 0 && this.Level <= Player.SP.CurrentPlayerData.PlayerLevel.Level && !Player.SP.CurrentPlayerData.Tutorial.IsTutorial);

        this.gridPos = gridPos;
    }

    private void Update()
    {
        // Rounded to 4 decimals. An exact 0 becomes 0.01 so 100 / distance below stays finite,
        // giving base depth 10000.
        float distance = (float)System.Math.Round(Vector3.Distance(this.gridPos, this.gameObject.transform.position), 4);
        if (distance == 0)
        {
            distance = 0.01f;
        }

        // Within 0.25, depths come from 100 / distance, so a nearer card draws over its
        // neighbours. Distance 0.05 gives a base of about 2000, so SpellBG gets 2001 and the count
        // text 2004, the same offsets as the far branch.
        if (distance < 0.25f)
        {
            // The second test holds only below 0.1, so the scale runs from about 0.9 up to 0.99
            // (0.05 gives 0.95). Between 0.1 and 0.25 the last scale set is kept.
            if (1 - distance > 0.8f && 0.9f - distance > 0.8)
            {
                this.Item.transform.localScale = new Vector3(1 - distance, 1 - distance, 1);
            }

            this.SpellBG.depth = Mathf.CeilToInt(100 / distance) + 1;
            this.Shine.GetComponent<UISprite>().depth = Mathf.CeilToInt(100 / distance) + 1;
            this.SpellName.depth = Mathf.CeilToInt(100 / distance) + 2;
            this.SpellPicture.depth = Mathf.CeilToInt(100 / distance) + 2;
            this.SpellUpgradeBG.depth = Mathf.CeilToInt(100 / distance) + 3;
            this.SpellUpgrade.depth = Mathf.CeilToInt(100 / distance) + 4;
            this.LevelBG.GetComponent<UISprite>().depth = Mathf.CeilToInt(100 / distance) + 3;
            this.LevelText.depth = Mathf.CeilToInt(100 / distance) + 4;
            this.SpellAmountBG.GetComponent<UISprite>().depth = Mathf.CeilToInt(100 / distance) + 3;
            this.SpellAmount.depth = Mathf.CeilToInt(100 / distance) + 4;
            this.SpellAmountIcon.GetComponent<UISprite>().depth = Mathf.CeilToInt(100 / distance) + 4;
            // Under 0.2 the card counts as centred; SelectSpell's own check keeps repeated calls
            // from changing anything.
            if (distance < 0.2f)
            {
                this.SelectSpell();
            }
        }
        else
        {
            // Beyond 0.25 everything drops back to scale 0.8 and depths 1 to 4 in the same order.
            this.Item.transform.localScale = new Vector3(.8f, .8f, 1);
            this.SpellBG.depth = 1;
            this.Shine.GetComponent<UISprite>().depth = 1;
            this.SpellName.depth = 2;
            this.SpellPicture.depth = 2;
            this.SpellUpgradeBG.depth = 3;
            this.SpellUpgrade.depth = 4;
            this.LevelBG.GetComponent<UISprite>().depth = 3;
            this.LevelText.depth = 4;
            this.SpellAmountBG.GetComponent<UISprite>().depth = 3;
            this.SpellAmount.depth = 4;
            this.SpellAmountIcon.GetComponent<UISprite>().depth = 4;
        }
    }
}
