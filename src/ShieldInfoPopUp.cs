/*
 * Shows a translated shield info text and, while ShieldDuration is above zero, appends the
 * remaining shield time. Init builds the text once. Update rebuilds it every frame while the
 * shield lasts, so the countdown stays current. The first instance to wake up becomes the shared
 * SP reference.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class ShieldInfoPopUp : MonoBehaviour
{
    #region FIELDS

    /// <summary>
    /// Gets the singleton instance of this class.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static ShieldInfoPopUp SP;

    /// <summary>
    /// The shield info label.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ShieldInfo;

    #endregion

    #region METHODS

    /// <summary>
    /// Initializes the shield info pop up.
    /// </summary>
    public void Init()
    {
        // Stays empty without a shield, so the label ends with a bare newline.
        string shieldstring = string.Empty;
        if (Player.SP.CurrentPlayerData.ShieldDuration > 0)
        {
            shieldstring = Translation.SP.GetTranslation("SHIELD_DURATION");
            // The remaining time is truncated to whole seconds and formatted as hours and minutes.
            shieldstring = shieldstring.Replace("##Time##", TimeAddon.ConvertSecondsToTimeString((int)Player.SP.ShieldTimeEvent.RemainingTime, TimeAddon.TimeFormatOptions.HoursMinutes));
        }

        this.ShieldInfo.text = Translation.SP.GetTranslation("SHOP_SHIELD_INFO") + "\n" + shieldstring;
    }

    /// <summary>
    /// User pushed the close window button.
    /// </summary>
    public void OnClickCloseWindow()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }

    /// <summary>
    /// Awakes this instance.
    /// </summary>
    private void Awake()
    {
        // A later instance does not replace the first one.
        if (SP == null)
        {
            SP = this;
        }
    }

    /// <summary>
    /// Updates this instance.
    /// </summary>
    private void Update()
    {
        // Once the shield ends, Update stops writing, and the last time shown remains until the
        // next Init.
        if (Player.SP.CurrentPlayerData.ShieldDuration > 0)
        {
            string shieldstring = string.Empty;
            if (Player.SP.CurrentPlayerData.ShieldDuration > 0)
            {
                shieldstring = Translation.SP.GetTranslation("SHIELD_DURATION");
                shieldstring = shieldstring.Replace("##Time##", TimeAddon.ConvertSecondsToTimeString((int)Player.SP.ShieldTimeEvent.RemainingTime, TimeAddon.TimeFormatOptions.HoursMinutes));
            }

            this.ShieldInfo.text = Translation.SP.GetTranslation("SHOP_SHIELD_INFO") + "\n" + shieldstring;
        }
    }

    #endregion
}
