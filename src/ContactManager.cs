/*
 * Fills one contact row's widgets and keeps the contact's id and blocked flag, which the row's
 * click handlers pass on to the edit screen or use to preset the message window before switching
 * menu state.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class ContactManager : MonoBehaviour
{
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Background;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Name;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Level;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite ButtonIcon;

    /// <summary>
    /// Both are set only by SetContactData; before it runs, the edit screen would get an empty id
    /// and false.
    /// </summary>
    private bool isBlocked;
    private string userId = string.Empty;

    public void OnClickEditContact()
    {
        // The edit screen is filled before it is shown, so its buttons already match this
        // contact's blocked flag.
        EditContact.SP.Init(this.userId, this.isBlocked);
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.editContact);
    }

    public void OnClickSendMessage()
    {
        MessageWindow.SP.SetCategory(3);
        MessageWindow.SP.ReceiverName.text = this.Name.text;
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.messages);
    }

    public void SetContactData(string id, string name, bool blocked, int level, string background)
    {
        Background.spriteName = background;
        Name.text = name;
        Level.text = level.ToString();
        this.userId = id;
        isBlocked = blocked;
        // Blocked contacts get the "icn_yes" icon, all others "icn_close".
        if (isBlocked)
        {
            this.ButtonIcon.spriteName = "icn_yes";
        }
        else
        {
            this.ButtonIcon.spriteName = "icn_close";
        }
    }
}
