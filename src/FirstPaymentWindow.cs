#pragma warning disable 1591

using System.Diagnostics.CodeAnalysis;

using UnityEngine;

/// <summary>
/// First payment popup.
/// </summary>
public class FirstPaymentWindow : MonoBehaviour
{
    /// <summary>Singleton for easy acces</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static FirstPaymentWindow SP;

    /// <summary>Arrow to the payment button</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Arrow1;

    /// <summary>Arrow to the change build button</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Arrow2;

    /// <summary>Arrow to refresh/heal button</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Arrow3;

    /// <summary>
    /// OnClick event for the close windows button.
    /// </summary>
    public void OnClickCloseWindow()
    {
        // switch to in game menu
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }
 
    /// <summary>
    /// Awakes this instance.
    /// </summary>
    private void Awake()
    {
        // The first instance wins. Later copies leave SP alone, so SP keeps pointing at the first
        // one even if it is destroyed.
        if (SP == null)
        {
            SP = this;
        }
    }

    /// <summary>
    /// Opens the payment window.
    /// </summary>
    public void OpenPaymentWindow()
    {
        // Opens the full package list. PaymentWindow.Init itself sets the menu state to payment,
        // so no state change is needed here.
        PaymentWindow.SP.Init();
    }
}
