/*
 * Drives a popup for buying extra fights with coins, either one single fight or a raise of the
 * fight maximum. Init fills the labels from the player's fight info and stores the menu state to
 * return to. Each click handler switches back to that state and checks coins against the price. It
 * then opens either a not-enough-coins popup whose OK leads to PaymentWindow, or a confirmation
 * popup whose OK calls BuyFight or BuyMaximum to send the network request. buySingleFight records
 * which purchase went through so SelectAction can start the pending fight or show an info popup,
 * and Update keeps the countdown ticking while the buyFights state is active.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

public class BuyFightWindow : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static BuyFightWindow SP;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject BuyFightContent;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel BuyFightMaximum;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject BuyFightMaximumButton;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel PriceBuyFight;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel PriceBuyMaximum;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Time;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject WindowBG;

    /// <summary>
    /// True once the single-fight purchase is confirmed, false once a maximum purchase passes the
    /// coin check; SelectAction branches on it.
    /// </summary>
    private bool buySingleFight;

    /// <summary>
    /// Menu state captured in Init and restored by every close or buy click, so the window returns
    /// to wherever it was opened from.
    /// </summary>
    private MenuController.MenuStates openMenu;

    /// <summary>
    /// Set by Init; when true, SelectAction starts a test fight instead of a normal one.
    /// </summary>
    private bool isBaseTest;

    public void BuyFight()
    {
        // The flag is set before the request is sent so SelectAction takes the single-fight path.
        this.buySingleFight = true;          
        NetworkFunctionsPlayer.SP.BuyFightRequest();
    }

    public void BuyMaximum()
    {
        NetworkFunctionsPlayer.SP.BuyMaxFightRequest();
    }

    public void Init(MenuController.MenuStates state, bool baseTest = false)
    {
        this.WindowBG.GetComponent<PopUpAnimation>().StartAnimation();
        // Content starts hidden while the background animates in; OnFinish turns it back on.
        this.BuyFightContent.SetActive(false);
        this.isBaseTest = baseTest;

        // A positive PriceMaximum means a maximum raise is offered; zero or less hides its button
        // and shows the no-booster text instead.
        if (Player.SP.CurrentPlayerData.FightsInfo.PriceMaximum > 0)
        {
            string newInfo = Translation.SP.GetTranslation("FIGHT_BY_MAXIMUM");
            // The placeholders get the current maximum and one more, so MaximumFights 5 renders as
            // 5 and 6.
            newInfo = newInfo.Replace("##Current##", Player.SP.CurrentPlayerData.FightsInfo.MaximumFights.ToString());
            newInfo = newInfo.Replace("##Maximum##", (Player.SP.CurrentPlayerData.FightsInfo.MaximumFights + 1).ToString());
            this.BuyFightMaximum.text = newInfo;
            this.PriceBuyMaximum.text = Player.SP.CurrentPlayerData.FightsInfo.PriceMaximum.ToString();
            this.BuyFightMaximumButton.SetActive(true);
        }
        else
        {
            this.BuyFightMaximum.text = Translation.SP.GetTranslation("NO_MAXIMUM_FIGHTS_BOOSTER_AVAILABLE");
            this.BuyFightMaximumButton.SetActive(false);
        }

        this.PriceBuyFight.text = Player.SP.CurrentPlayerData.FightsInfo.PriceFight.ToString("n0", Player.SP.Culture_Info);
        // A countdown is shown only while fights are below the maximum; at or above it the label
        // shows a dash.
        if (Player.SP.CurrentPlayerData.FightsInfo.CurrentFights < Player.SP.CurrentPlayerData.FightsInfo.MaximumFights)
            {
                this.Time.text = TimeAddon.ConvertSecondsToTimeString((int)Player.SP.FightTimeEvent.RemainingTime, TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
            }
            else
            {
                this.Time.text = "-";
            }

        openMenu = state;
    }
    

    public void OnClickBuyFight()
    {
        // The menu is switched back before any popup opens, in both the not-enough-coins and the
        // confirm branch.
        MenuController.SP.SwitchMenuState(openMenu);
        // Strict comparison: with PriceFight 500 and Coins 500 the player can still buy.
        if (Player.SP.CurrentPlayerData.FightsInfo.PriceFight > Player.SP.CurrentPlayerData.Coins)
        {
            string infoTxt = Translation.SP.GetTranslation("ERROR_CODE_87");
            infoTxt = infoTxt.Replace("##Currency##", Player.SP.CurrentPlayerData.FightsInfo.PriceFight.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS"));
            // OK on this popup calls OpenPayment so the player can top up coins.
            PopupManager.NewPopup(infoTxt, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
            SoundController.SP.PlaySound(SoundController.Clips.Error);
        }
        else
        {
            string infoMessage = Translation.SP.GetTranslation("CONFIRM_BUY_FIGHT");
            string headLine = Translation.SP.GetTranslation("CONFIRM_BUY_FIGHT_HEADLINE");
            // The string matches the BuyFight method on this component, so the two have to be
            // renamed together.
            PopupManager.PopupButton okButton = new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "BuyFight");
            PopupManager.NewPopup(infoMessage, headLine, okButton, Player.SP.CurrentPlayerData.FightsInfo.PriceFight);
        }
    }

    public void OnClickBuyMaximum()
    {
        MenuController.SP.SwitchMenuState(openMenu);
        if (Player.SP.CurrentPlayerData.FightsInfo.PriceMaximum > Player.SP.CurrentPlayerData.Coins)
        {
            string infoTxt = Translation.SP.GetTranslation("ERROR_CODE_87");
            infoTxt = infoTxt.Replace("##Currency##", Player.SP.CurrentPlayerData.FightsInfo.PriceMaximum.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS"));
            PopupManager.NewPopup(infoTxt, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
            SoundController.SP.PlaySound(SoundController.Clips.Error);
        }
        else
        {
            // Cleared before confirmation, so a later SelectAction shows the maximum info popup
            // instead of starting a fight.
            this.buySingleFight = false;
            string infoMessage = Translation.SP.GetTranslation("CONFIRM_BUY_FIGHT_MAXIMUM");
            string headLine = Translation.SP.GetTranslation("CONFIRM_BUY_FIGHT_MAXIMUM_HEADLINE");
            PopupManager.PopupButton okButton = new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "BuyMaximum");
            PopupManager.NewPopup(infoMessage, headLine, okButton, Player.SP.CurrentPlayerData.FightsInfo.PriceMaximum);
        }
    }

    public void OnClickClose()
    {
        MenuController.SP.SwitchMenuState(openMenu);
    }

    public void OnFinish()
    {
        this.BuyFightContent.SetActive(true);
    }

    public void OpenPayment()
    {
        PaymentWindow.SP.Init();
    }

    /// <summary>
    /// Follow-up of the last purchase: a single fight starts only when the window was opened from
    /// pvpChoice, otherwise nothing happens; a maximum purchase only shows an info popup.
    /// </summary>
    public void SelectAction()
    {
        if (this.buySingleFight)
        {
            if (openMenu == MenuController.MenuStates.pvpChoice)
            {            
                if (isBaseTest)
                {
                    EnemyChoiceWindow.SP.StartTestFight();
                }
                else
                {
                    EnemyChoiceWindow.SP.StartFight();
                }
            }
        }
        else
        {     
            PopupManager.NewPopup(Translation.SP.GetTranslation("BUY_FIGHT_MAXIMUM_INFO"), Translation.SP.GetTranslation("BUY_FIGHT_MAXIMUM_INFO_HEADLINE"), Translation.SP.GetTranslation("BUTTON_OK"));
        }
    }

    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }

    private void Update()
    {
        // Refreshed every frame, but only while buyFights is the active menu state.
        if (MenuController.SP.GetState() == MenuController.MenuStates.buyFights)
        {
            this.Time.text = TimeAddon.ConvertSecondsToTimeString((int)Player.SP.FightTimeEvent.RemainingTime, TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
        }
    }
}
