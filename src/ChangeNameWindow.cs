/*
 * Sends the name typed in PlayerName as a change-name request and then returns to the in-game
 * menu; closing returns there without sending anything.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary> A change name window. </summary>
public class ChangeNameWindow : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public UILabel PlayerName;

    public void OnClickChangeName()
    {
        // The label text is sent as it is, with no length check, and the request goes out before
        // the menu switch.
        NetworkFunctionsPlayer.SP.ChangePlayerNameRequest(this.PlayerName.text);
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }

    public void OnClickCloseWindow()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }
}
