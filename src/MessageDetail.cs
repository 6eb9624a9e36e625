/*
 * Detail view of one message: Init fills the labels and chooses which of the add, block and answer
 * buttons show, by checking the sender id against the current player and the stored contacts. The
 * add and block handlers send the stored sender id to the network layer, and the answer handler
 * prefills the message window from the shown labels. Every action returns to the messages menu.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class MessageDetail : MonoBehaviour
{
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static MessageDetail SP;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject AddButton;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject AnswerButton;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject BlockButton;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Date;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Message;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Receiver;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Subject;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel UserName;

    /// <summary>
    /// Set by Init and used by the add and block handlers; until Init runs it is empty.
    /// </summary>
    private string senderId = string.Empty;

    public void Init(string sender, string receiver, string date, string subject, string text, string senderId)
    {
        this.senderId = senderId;
        this.UserName.text = sender;
        this.Receiver.text = receiver;
        this.Subject.text = subject;
        this.Date.text = date;
        this.Message.text = text;

        // A message whose sender is the current player offers no add, block or answer actions.
        if (this.senderId.Equals(Player.SP.CurrentPlayerData.Id))
        {
            this.AddButton.SetActive(false);
            this.BlockButton.SetActive(false);
            this.AnswerButton.SetActive(false);
        }
        else
        {
            bool isAdded = false;
            bool isBlocked = false;
            // A sender missing from Contacts shows both Add and Block; a stored unblocked contact
            // hides Add, and a stored blocked one hides Block. Answer shows for every message not
            // sent by the player.
            if (Messages.SP.Contacts.ContainsKey(this.senderId))
            {
                if (Messages.SP.Contacts[this.senderId].Blocked)
                {
                    isBlocked = true;
                }
                else
                {
                    isAdded = true;
                }
            }

            this.AddButton.SetActive(!isAdded);
            this.BlockButton.SetActive(!isBlocked);
            this.AnswerButton.SetActive(true);
        }
    }

    public void OnClickAddToBlockList()
    {
        // Category 4 is set and the menu switched before the network request is sent.
        MessageWindow.SP.SetCategory(4);
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.messages);
        NetworkFunctionsMessages.SP.AddPlayerToBlocks(this.senderId);
    }

    public void OnClickAddToContactList()
    {
        MessageWindow.SP.SetCategory(4);
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.messages);
        NetworkFunctionsMessages.SP.AddPlayerToContacts(this.senderId);
    }

    public void OnClickAnswer()
    {
        MessageWindow.SP.SetCategory(3);
        // The receiver comes from the shown name label; for outbox messages that label holds the
        // receiver, since MessageManager passes the names swapped. Each reply adds another prefix,
        // e.g. subject "Hi" answered twice becomes "Re: Re: Hi".
        MessageWindow.SP.ReceiverInput.value = this.UserName.text;
        MessageWindow.SP.SubjectInput.value = "Re: " + this.Subject.text;
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.messages);
    }

    public void OnClickCloseWindow()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.messages);
    }

    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }
}
