/*
 * Fills one purchase row for a unit or spell package and sends the buy request when it is clicked.
 * InitUnit or InitSpell reads name, amount, discount and price from the config entry picked by
 * type and package id, and zeroes the other type so OnClickBuyUnit can tell which kind the row
 * holds. The click handler compares the price with the player's coins. It either switches to the
 * inGame state and sends the network request, or shows a not-enough-coins popup that leads to
 * PaymentWindow.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

public class BuyUnitPackage : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel BuyInfo;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Discount;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Price;

    /// <summary>
    /// Key into the selected type's package collection; set by both Init methods and used again on
    /// click.
    /// </summary>
    private int packageId;

    private int spellType;

    private int unitType;

    public void InitSpell(int spellType, int package)
    {
        this.spellType = spellType;
        // Zeroing unitType routes OnClickBuyUnit to the spell branch, which runs whenever unitType
        // is not above 0.
        this.unitType = 0;

        this.packageId = package;

        string text = Translation.SP.GetTranslation("BUY_FIGHTING_UNIT");
        text = text.Replace("##Name##", FightingSpells.SP.SpellsConfig[this.spellType].Name);
        // Amount uses the player's culture with no decimals, e.g. 1500 becomes 1,500 under an
        // English culture.
        text = text.Replace("##Amount##", FightingSpells.SP.SpellsConfig[this.spellType].SpellPackages[this.packageId].Amount.ToString("n0", Player.SP.Culture_Info));

        this.BuyInfo.text = text;

        // A discount above zero shows as a plus sign and percent, e.g. 15 becomes +15%; otherwise
        // the label's parent object is hidden.
        if (FightingSpells.SP.SpellsConfig[this.spellType].SpellPackages[this.packageId].Discount > 0)
        {
            this.Discount.text = "+" + FightingSpells.SP.SpellsConfig[this.spellType].SpellPackages[this.packageId].Discount + "%";
        }
        else
        {
            this.Discount.gameObject.transform.parent.gameObject.SetActive(false);
        }

        this.Price.text = FightingSpells.SP.SpellsConfig[this.spellType].SpellPackages[this.packageId].Price.ToString();
    }

    public void InitUnit(int unitType, int package)
    {
        this.unitType = unitType;
        // Clearing spellType leaves the row holding only the unit selection.
        this.spellType = 0;

        this.packageId = package;

        string text = Translation.SP.GetTranslation("BUY_FIGHTING_UNIT");
        text = text.Replace("##Name##", FightingUnits.SP.UnitsConfig[this.unitType].Name);
        text = text.Replace("##Amount##", FightingUnits.SP.UnitsConfig[this.unitType].UnitPackages[this.packageId].Amount.ToString("n0", Player.SP.Culture_Info));

        this.BuyInfo.text = text;

        if (FightingUnits.SP.UnitsConfig[this.unitType].UnitPackages[this.packageId].Discount > 0)
        {
            this.Discount.gameObject.transform.parent.gameObject.SetActive(true);
            this.Discount.text = "+" + FightingUnits.SP.UnitsConfig[this.unitType].UnitPackages[this.packageId].Discount + "%";
        }
        else
        {
            this.Discount.gameObject.transform.parent.gameObject.SetActive(false);
        }

        this.Price.text = FightingUnits.SP.UnitsConfig[this.unitType].UnitPackages[this.packageId].Price.ToString();
    }

    public void OnClickBuyUnit()
    {
        // unitType above 0 means InitUnit set up the row; 0, as set by InitSpell, selects the
        // spell path.
        if (this.unitType > 0)
        {
            // Buying is allowed when the price equals the coins, e.g. price 200 with 200 coins.
            if (FightingUnits.SP.UnitsConfig[this.unitType].UnitPackages[this.packageId].Price <= Player.SP.CurrentPlayerData.Coins)
            {
                // The state switches to inGame before the request goes out.
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
                NetworkFunctionsFightingUnits.SP.BuyUnitPackageRequest(this.unitType, this.packageId, FightingUnits.SP.UnitsConfig[this.unitType].UnitPackages[this.packageId].Amount);
            }
            else
            {
                string infoTxt = Translation.SP.GetTranslation("ERROR_CODE_87");
                infoTxt = infoTxt.Replace("##Currency##", FightingUnits.SP.UnitsConfig[this.unitType].UnitPackages[this.packageId].Price.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS"));
                // OK on this popup runs OpenPayment on this row.
                PopupManager.NewPopup(infoTxt, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
                SoundController.SP.PlaySound(SoundController.Clips.Error);
            }
        }
        else
        {
            if (FightingSpells.SP.SpellsConfig[this.spellType].SpellPackages[this.packageId].Price <= Player.SP.CurrentPlayerData.Coins)
            {
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
                NetworkFunctionsFightingSpells.SP.BuySpellPackageRequest(this.spellType, this.packageId, FightingSpells.SP.SpellsConfig[this.spellType].SpellPackages[this.packageId].Amount);
            }
            else
            {
                string infoTxt = Translation.SP.GetTranslation("ERROR_CODE_87");
                infoTxt = infoTxt.Replace("##Currency##", FightingSpells.SP.SpellsConfig[this.spellType].SpellPackages[this.packageId].Price.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS"));
                PopupManager.NewPopup(infoTxt, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
                SoundController.SP.PlaySound(SoundController.Clips.Error);
            }
        }
    }

    public void OpenPayment()
    {
        PaymentWindow.SP.Init();
    }
}
