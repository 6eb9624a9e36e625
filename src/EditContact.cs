/*
 * Screen for one contact that offers either blocking it or adding it back, depending on the
 * blocked flag passed to Init. The stored id is what both action handlers send to the network
 * layer, after switching the message window to category 4 and returning to the messages menu.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class EditContact : MonoBehaviour
{
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static EditContact SP;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject BlockBTN;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject AddBTN;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Info;
    /// <summary>
    /// Set by Init; the action handlers send whatever id the last Init stored.
    /// </summary>
    private string contactId = string.Empty;

    public void OnClickCloseWindow()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.messages);
    }

    public void Init(string contactId, bool isBlocked)
    {
        this.contactId = contactId;
        // Exactly one of the two buttons is visible: a blocked contact shows Add, any other shows
        // Block, each with its matching info text.
        this.BlockBTN.SetActive(!isBlocked);
        this.AddBTN.SetActive(isBlocked);
        if (isBlocked)
        {
            this.Info.text = Translation.SP.GetTranslation("ADD_CONTACT_INFO");
        }
        else
        {
            this.Info.text = Translation.SP.GetTranslation("BLOCK_CONTACT_INFO");
        }
    }

    public void OnClickAddToBlockList()
    {
        MessageWindow.SP.SetCategory(4);
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.messages);
        NetworkFunctionsMessages.SP.AddPlayerToBlocks(this.contactId);
    }

    public void OnClickAddToContactList()
    {
        MessageWindow.SP.SetCategory(4);
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.messages);
        NetworkFunctionsMessages.SP.AddPlayerToContacts(this.contactId);
    }

    /// <summary>
    /// The first instance to wake keeps SP; later ones leave it unchanged.
    /// </summary>
    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }
}
