#pragma warning disable 1591

using System.Diagnostics.CodeAnalysis;

using UnityEngine;

/// <summary>
/// Payment preview popup.
/// </summary>
public class PaymentPreviewWindow : MonoBehaviour
{
    /// <summary>Singleton for easy access</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static PaymentPreviewWindow SP;

    /// <summary>
    /// Window initialization
    /// </summary>
    /// <param Name="type">Preview type.</param>
    public void Init(int type)
    {
        // type is passed straight on; its meaning is set by PaymentPreviewController.
        PaymentPreviewController.SP.InitPreview(type);
    }

    /// <summary>
    /// OnClick event for the close windows button.
    /// </summary>
    public void OnClickCloseWindow()
    {
        // The preview is stopped before any menu change, so it does not keep running under the
        // next screen.
        PaymentPreviewController.SP.StopPreview();

        // back to menu
        if (!Sector.SP.CurrentSector.IsOwner)
        {
            // In a sector the player does not own, closing goes home instead of back to the
            // in-game menu.
            FightEndWindow.SP.GoHome();
        }
        else
        {
            // If the preview was opened from the building overview, one step back returns there;
            // any other origin falls back to the in-game menu.
            if (MenuController.SP.GetPreviousState() == MenuController.MenuStates.buildingOverview)
            {
                MenuController.SP.MenustateStepBack();
            }
            else
            {
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
            }
        }
    }

    /// <summary>
    /// Awakes this instance.
    /// </summary>
    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }
}
