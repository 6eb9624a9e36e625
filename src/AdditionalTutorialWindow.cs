/*
 * Shows a tutorial window after certain levels. Init fills the Info label with translated text
 * that names the current player and records an id, which the preview button later passes to
 * PaymentPreviewWindow. Closing sends the player home through FightEndWindow when they do not own
 * the current sector, and otherwise returns them to the in-game menu.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Defines the <see cref="AdditionalTutorialWindow" />.
/// </summary>
public class AdditionalTutorialWindow : MonoBehaviour
{
    #region public variables

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static AdditionalTutorialWindow SP;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Info;

    #endregion

    /// <summary>
    /// Set only by Init for level 6; for any other level it keeps its previous value, which is 0 on
    /// a new instance.
    /// </summary>
    private int id;

    #region public methods

    /// <summary>
    /// Init window.
    /// </summary>
    /// <param name="level"> Level that shows the additional tutorial. </param>
    public void Init(int level)
    {
        // Only level 6 has a case, so any other level leaves both Info and id unchanged.
        switch (level)
        {
            case 6:
                id = 1;
                string msg = Translation.SP.GetTranslation("ADDITIONAL_TUTORIAL_SPELLS");
                msg = msg.Replace("##Player##", Player.SP.CurrentPlayerData.Name);
                this.Info.text = msg;
                break;
        }
    }

    /// <summary>
    /// Close window and return to the game logic.
    /// </summary>
    public void OnClickCloseWindow()
    {
        if (!Sector.SP.CurrentSector.IsOwner)
        {
            FightEndWindow.SP.GoHome();
        }
        else
        {
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
        }
    }

    public void OnClickOpenPreviewWindow()
    {
        PaymentPreviewWindow.SP.Init(id);
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.paymentPreview);
    }
    #endregion

    #region private methods

    private void Awake()
    {
        // The first instance to wake becomes SP; later instances leave it alone.
        if (SP == null)
        {
            SP = this;
        }
    }
    #endregion
}
