/*
 * One row in the message list: SetMessageData shows sender, subject and date and copies the needed
 * fields into a private record. The click handler uses that record to mark the message read, fill
 * MessageDetail and open it. The row's mark can be read through GetMarkedMessage and set through
 * SetMessageAsMarked.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class MessageManager : MonoBehaviour
{
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Background;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Date;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIToggle Marked;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Subject;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel UserName;

    /// <summary>
    /// Local copy of the fields SetMessageData takes over; fields it does not set keep their
    /// defaults.
    /// </summary>
    private Messages.MessageEntryData message = default(Messages.MessageEntryData);
    private string date = string.Empty;

    public string GetMarkedMessage()
    {
        if (this.Marked.value)
        {
            return message.Id;
        }

        return string.Empty;
    }

    public string GetMessageId()
    {
        return this.message.Id;
    }

    public void OnClickOpenDetails()
    {
        // Unread messages are reported to the server, and the Inbox entry is copied, flagged and
        // written back under the same key, so the stored entry shows as read.
        if (!this.message.Read)
        {
            NetworkFunctionsMessages.SP.ReadMessage(this.message.Id);
            if (Messages.SP.Inbox.ContainsKey(this.message.Id))
            {
                Messages.MessageEntryData entry = Messages.SP.Inbox[this.message.Id];
                entry.Read = true;
                Messages.SP.Inbox[this.message.Id] = entry;
            }
        }

        // Inbox messages show the sender as the name; outbox messages pass the names swapped, so
        // the name label shows the receiver. A message in neither collection opens the detail view
        // without refreshing it.
        if (Messages.SP.Inbox.ContainsKey(this.message.Id))
        {
            MessageDetail.SP.Init(this.message.SenderName, this.message.ReceiverName, this.date, this.message.Subject, this.message.Text, this.message.SenderId);
        }
        else if (Messages.SP.Outbox.ContainsKey(this.message.Id))
        {
            MessageDetail.SP.Init(this.message.ReceiverName, this.message.SenderName, this.date, this.message.Subject, this.message.Text, this.message.SenderId);
        }

        MenuController.SP.SwitchMenuState(MenuController.MenuStates.messageDetail);
    }

    public void SetMessageAsMarked(bool marked)
    {
        this.Marked.value = marked;
    }

    public void SetMessageData(Messages.MessageEntryData message, string background)
    {
        this.Background.spriteName = background;
        this.UserName.text = message.SenderName;
        this.Subject.text = message.Subject;
        this.message.SenderId = message.SenderId;
        // Time is seconds since 1970-01-01 with no time-zone conversion; e.g. 90000 becomes
        // 02.01.70 01:00.
        DateTime time = new DateTime(1970, 1, 1, 0, 0, 0);
        time = time.AddSeconds(message.Time);
        this.Date.text = time.ToString("dd.MM.yy HH:mm");
        this.message.Id = message.Id;
        this.message.SenderName = message.SenderName;
        this.message.ReceiverName = message.ReceiverName;
        this.date = time.ToString("dd.MM.yy HH:mm");
        // Read rows keep the given sprite at depth 5. Unread rows get "tab_selected" at depth 5
        // when a background was given, or "nicht_tab_selected" at depth 4 when it was empty.
        if (message.Read)
        {
            this.Background.depth = 5;
        }
        else if (background.Length > 0)
        {
            this.Background.spriteName = "tab_selected";
            this.Background.depth = 5;
        }
        else
        {
            this.Background.spriteName = "nicht_tab_selected";
            this.Background.depth = 4;
        }

        this.message.Subject = message.Subject;
        this.message.Text = message.Text;
        this.message.Read = message.Read;
        this.Marked.value = false;
    }
}
