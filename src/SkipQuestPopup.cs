/*
 * Lets the player pay coins to skip a quest. SetQuestData stores the cost, id and type. The skip
 * button either sends the skip request or, when coins are short, shows a warning whose button
 * opens the payment window.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

public class SkipQuestPopup : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static SkipQuestPopup SP;
    /// <summary>
    /// Filled by SetQuestData, which must run before the skip button is used.
    /// </summary>
    private int costs;
    private string ident = string.Empty;
    private int type;

    public void OnClickCloseWindow()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }

    /// <summary>
    /// A cost equal to the coin count is allowed; only a higher cost shows the warning, whose
    /// ##Currency## marker becomes the cost plus the translated coin word.
    /// </summary>
    public void OnClickSkipQuest()
    {
        if (this.costs > Player.SP.CurrentPlayerData.Coins)
        {
            var info = Translation.SP.GetTranslation("ERROR_CODE_87");
            info = info.Replace(
                "##Currency##",
                this.costs.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS"));
            // The OK button names OpenPayment as a string, so renaming that method means changing
            // this string too.
            PopupManager.NewPopup(
                info,
                Translation.SP.GetTranslation("WARNING"),
                new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
            SoundController.SP.PlaySound(SoundController.Clips.Error);
        }
        else
        {
            // The menu returns to the game before the skip request is sent.
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
            NetworkFunctionsQuest.SP.SkipQuest(this.ident, this.type);
        }
    }

    public void OpenPayment()
    {
        PaymentWindow.SP.Init();
    }

    public void SetQuestData(int skipCosts, int questType, string questId)
    {
        this.ident = questId;
        this.costs = skipCosts;
        this.type = questType;
    }

    // Use this for initialization
    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }
}
