/*
 * Drives a message window with inbox, outbox, new-message and contact tabs. SetCategory is the
 * hub: it destroys the rows currently listed, resets the compose fields, and switches which
 * content and tab sprite is active. For list tabs it then rebuilds rows from the Messages.SP
 * dictionaries into messageItems and starts SetupScrollbar, which resets the scroll view a few
 * frames later. OnClickDeleteMarkedMessages collects marked ids and hands them to the network
 * layer, while DeleteMessages removes the rows and dictionary entries for the ids held in
 * deleteMessageItems. The send, close and contact buttons reset fields or switch the menu state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using UnityEngine;

/// <summary>
/// messagewindow class.
/// </summary>
public class MessageWindow : MonoBehaviour
{
    /// <summary>
    /// Instance set by the first Awake; other scripts reach the window through it.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static MessageWindow SP;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIToggle AllFriends;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ContactBG;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ContactContent;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform ContactGrid;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ContactsCounter;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject HeaderAnimation;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject InboxBG;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject InboxContent;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel InboxCounter;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform InboxGrid;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject MenuTabs;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Message;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIInput MessageInput;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject NewMessageContent;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject OutboxBG;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject OutboxContent;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel OutboxCounter;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform OutboxGrid;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Receiver;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ReceiverName;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIInput ReceiverInput;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ScrollbarContact;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ScrollbarInbox;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ScrollbarOutbox;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ScrollViewContact;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ScrollViewInbox;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ScrollViewOutbox;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Loader;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Subject;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIInput SubjectInput;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabContactActive;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabInboxActive;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabNewMessageActive;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabOutboxActive;
    /// <summary>
    /// Receiver name stored by SetReceiverName. SetCategory copies it into the receiver label and
    /// input only for tab 3, while tabs 0, 1 and 4 and every successful send clear it.
    /// </summary>
    private string reveiver = string.Empty;

    /// <summary>
    /// Mirrors the AllFriends checkbox; when true, OnClickSendMessage ignores the receiver label
    /// and sends to all friends.
    /// </summary>
    private bool sendToAllFriends;
    /// <summary>
    /// Toggle state for OnClickMarkAllMessages; SetCategory resets it to false so each tab starts
    /// unmarked.
    /// </summary>
    private bool isMarked;
    /// <summary>
    /// Active tab as SetCategory handles it: 0 inbox, 1 outbox, 3 new message, 4 contacts. It also
    /// picks the delete category and which scroll view SetupScrollbar resets.
    /// </summary>
    private int tabId;

    /// <summary>
    /// Message ids gathered by OnClickDeleteMarkedMessages, then consumed and cleared by
    /// DeleteMessages.
    /// </summary>
    private List<string> deleteMessageItems = new List<string>();
    /// <summary>
    /// Row objects instantiated for the tab currently shown; DeleteAllMessages destroys them all
    /// before a rebuild or close.
    /// </summary>
    private List<GameObject> messageItems = new List<GameObject>();

    /// <summary>
    /// Deletes the marked messages.
    /// </summary>
    public void DeleteMessages()
    {
        // Removes every row whose MessageManager id appears in deleteMessageItems, then removes
        // those ids from the dictionary of the current tab and empties the list.
        for (int i = 0; i < this.messageItems.Count; i++)
        {
            for (int j = 0; j < this.deleteMessageItems.Count; j++)
            {
                if (this.messageItems[i].GetComponent<MessageManager>().GetMessageId().Equals(this.deleteMessageItems[j]))
                {
                    Destroy(this.messageItems[i]);
                    // After RemoveAt the next row slides into index i, so i is stepped back to
                    // check it. For example, with rows A, B, C and B listed, i=1 removes B, drops
                    // to 0, and the loop resumes at 1 on C.
                    this.messageItems.RemoveAt(i);
                    i--;
                    // One match is enough for a row, so the inner loop stops.
                    break;
                }
            }
        }

        // Only tabs 0 and 1 own message dictionaries; for any other tabId no dictionary entry is
        // removed and the ids are just cleared.
        switch (this.tabId)
        {
            case 0:
                for (int j = 0; j < this.deleteMessageItems.Count; j++)
                {
                    if (Messages.SP.Inbox.ContainsKey(this.deleteMessageItems[j]))
                    {
                        Messages.SP.Inbox.Remove(this.deleteMessageItems[j]);
                    }
                }

                break;
            case 1:
                for (int j = 0; j < this.deleteMessageItems.Count; j++)
                {
                    if (Messages.SP.Outbox.ContainsKey(this.deleteMessageItems[j]))
                    {
                        Messages.SP.Outbox.Remove(this.deleteMessageItems[j]);
                    }
                }

                break;
        }

        // Clearing here means a later call removes nothing until a new set of ids is collected.
        this.deleteMessageItems.Clear();
    }

    /// <summary>
    /// gets the current tab id. 
    /// </summary>
    /// <returns>current tab id</returns>
    public int GetTabId()
    {
        return this.tabId;
    }

    /// <summary>
    /// Inits this instance.
    /// </summary>
    public void Init()
    {
        // Shows the loader; SetCategory hides it again the next time it runs. Init resets the
        // window to the inbox layout with all scrollbars hidden and asks the network layer for
        // messages.
        this.Loader.SetActive(true);

        // init tabs
        this.HeaderAnimation.GetComponent<WindowHeader>().Start();
        // The header and tab components have Start called directly, so their setup runs again on
        // each Init.
        this.MenuTabs.GetComponent<MenuTabs>().Start();

        // set active contents
        this.InboxContent.SetActive(true);
        this.OutboxContent.SetActive(false);
        this.NewMessageContent.SetActive(false);

        // active tab menu
        this.TabInboxActive.spriteName = "tab_s";
        this.TabOutboxActive.spriteName = "tab_n";
        this.TabNewMessageActive.spriteName = "tab_n";
        this.TabContactActive.spriteName = "tab_n";

        // deactivate scrollbars
        this.ScrollbarInbox.gameObject.SetActive(false);
        this.ScrollbarOutbox.gameObject.SetActive(false);
        this.ScrollbarContact.gameObject.SetActive(false);

        // reset receiver
        this.reveiver = string.Empty;

        // load messages
        NetworkFunctionsMessages.SP.GetMessages();
    }

    /// <summary>
    /// Called by ui input checkbox.
    /// </summary>
    public void OnChanceSendMessageToAllFriends()
    {
        // Called by the checkbox; the Receiver field is hidden while sending to all friends, since
        // a name is then not used.
        this.sendToAllFriends = this.AllFriends.value;
        this.Receiver.SetActive(!this.sendToAllFriends);
    }

    /// <summary>
    /// Called by OnClick event in unity editor.
    /// </summary>
    public void OnClickCloseWindow()
    {
        // Rows are destroyed before leaving, so the next opening starts from an empty list.
        this.DeleteAllMessages();
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }

    /// <summary>
    /// Called by OnClick event in unity editor.
    /// </summary>
    public void OnClickOpenContacts()
    {
        // ContactSender is initialised before its menu state is switched on.
        ContactSender.SP.Init();
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.contactMessageSender);
    }

    /// <summary>
    /// Called by OnClick event in unity editor.
    /// </summary>
    public void OnClickDeleteMarkedMessages()
    {
        // Category stays empty for tabs other than 0 and 1.
        string category = string.Empty;
        switch (this.tabId)
        {
            case 0:
                category = "inbox";
                break;
            case 1:
                category = "outbox";
                break;
        }

        // Rebuilt from scratch on each click. A row counts as marked when GetMarkedMessage returns
        // a non-empty id, and that id is what gets stored.
        this.deleteMessageItems.Clear();
        for (int i = 0; i < this.messageItems.Count; i++)
        {
            if (this.messageItems[i].GetComponent<MessageManager>().GetMarkedMessage().Length > 0)
            {
                this.deleteMessageItems.Add(this.messageItems[i].GetComponent<MessageManager>().GetMarkedMessage());
            }
        }

        // With nothing marked, no request is made and a warning popup is shown instead. The list
        // field itself is passed to the network call, and DeleteMessages reads the same field.
        if (this.deleteMessageItems.Count > 0)
        {
            NetworkFunctionsMessages.SP.DeleteMessages(category, this.deleteMessageItems);
        }
        else
        {
            PopupManager.NewPopup(
                Translation.SP.GetTranslation("ACTION_FAILED_BY_NO_CHOOSEN_MEASSAGE"),
                Translation.SP.GetTranslation("WARNING"),
                Translation.SP.GetTranslation("BUTTON_OK"));
        }
    }

    /// <summary>
    /// Called by OnClick event in unity editor.
    /// </summary>
    public void OnClickMarkAllMessages()
    {
        // Flips every row between marked and unmarked using the single isMarked flag. Marks set on
        // individual rows are not consulted, so the first click after SetCategory always marks all
        // rows.
        if (!this.isMarked)
        {
            for (int i = 0; i < this.messageItems.Count; i++)
            {
                this.messageItems[i].GetComponent<MessageManager>().SetMessageAsMarked(true);
            }

            this.isMarked = true;
        }
        else
        {
            for (int i = 0; i < this.messageItems.Count; i++)
            {
                this.messageItems[i].GetComponent<MessageManager>().SetMessageAsMarked(false);
            }

            this.isMarked = false;
        }
    }

    /// <summary>
    /// Called by OnClick event in unity editor.
    /// </summary>
    public void OnClickSendMessage()
    {
        // Both successful branches reset the labels to their translated placeholders, clear the
        // stored receiver and set tabId to 1 without calling SetCategory, so the shown content and
        // tab sprites are not changed here.
        if (this.sendToAllFriends)
        {
            // The receiver label is not read in this branch.
            NetworkFunctionsMessages.SP.SendGameMessageToAllFriends(true, this.Subject.text, this.Message.text);
            this.ReceiverName.text = Translation.SP.GetTranslation("RECEIVER");
            this.Subject.text = Translation.SP.GetTranslation("SUBJECT");
            this.Message.text = Translation.SP.GetTranslation("MESSAGE");
            this.reveiver = string.Empty;
            this.tabId = 1;
        }
        else
        {
            // The check is on the label text, which is reset to the translated "RECEIVER"
            // placeholder rather than emptied, so the placeholder is excluded as well.
            if (!string.IsNullOrEmpty(this.ReceiverName.text) && this.ReceiverName.text != Translation.SP.GetTranslation("RECEIVER"))
            {
                // The receiver is taken from the label text, not from the reveiver field or
                // ReceiverInput.
                NetworkFunctionsMessages.SP.SendGameMessageByName(this.ReceiverName.text, this.Subject.text, this.Message.text);
                this.ReceiverName.text = Translation.SP.GetTranslation("RECEIVER");
                this.Subject.text = Translation.SP.GetTranslation("SUBJECT");
                this.Message.text = Translation.SP.GetTranslation("MESSAGE");
                this.reveiver = string.Empty;
                this.tabId = 1;
            }
            else
            {
                // Shown when the receiver label is empty or still holds its placeholder.
                PopupManager.NewPopup(
                    Translation.SP.GetTranslation("ERROR_CODE_73"), 
                    Translation.SP.GetTranslation("WARNING"), 
                    Translation.SP.GetTranslation("BUTTON_OK"));
            }
        }
    }

    /// <summary>
    /// Sets the name of the receiver.
    /// </summary>
    /// <param name="receiverName">Name of the receiver.</param>
    public void SetReceiverName(string receiverName)
    {
        // The name is only stored here; it reaches the labels when SetCategory(3) next runs. For
        // example, SetReceiverName("X") followed by SetCategory(3) shows X in both the label and
        // the input. Switching to tab 0, 1 or 4 first discards it.
        this.reveiver = receiverName;
    }

    /// <summary>
    /// Sets the category.
    /// </summary>
    /// <param name="tabId">Category of the item.</param>
    public void SetCategory(int tabId)
    {
        // reset
        this.DeleteAllMessages();
        // Rows of the previous tab are destroyed first, so messageItems only ever holds the rows
        // of the tab built below.
        this.tabId = tabId;
        this.isMarked = false;
      
        // reset text input
        this.ReceiverName.text = Translation.SP.GetTranslation("RECEIVER");
        this.Subject.text = Translation.SP.GetTranslation("SUBJECT");
        this.Message.text = Translation.SP.GetTranslation("MESSAGE");
        // Both label texts and input values are reset, because OnClickSendMessage reads the
        // labels.
        this.ReceiverInput.value = string.Empty;
        this.SubjectInput.value = string.Empty;
        this.MessageInput.value = string.Empty;

        // The loader shown by Init is hidden once a tab is set.
        if (this.Loader.activeSelf)
        {
            this.Loader.SetActive(false);
        }

        // Values other than 0, 1, 3 and 4 change no content or sprites but still set tabId.
        switch (tabId)
        {
            case 0:
                // set active contents
                this.InboxContent.SetActive(true);
                this.OutboxContent.SetActive(false);
                this.NewMessageContent.SetActive(false);
                this.ContactContent.SetActive(false);

                // active tab menu
                this.TabInboxActive.spriteName = "tab_s";
                this.TabOutboxActive.spriteName = "tab_n";
                this.TabNewMessageActive.spriteName = "tab_n";
                this.TabContactActive.spriteName = "tab_n";

                // reset
                this.reveiver = string.Empty;
                // Rows are built from the current contents of Messages.SP.Inbox; nothing is
                // fetched here.
                this.SetInbox();

                break;

            case 1:
                // set active contents
                this.InboxContent.SetActive(false);
                this.OutboxContent.SetActive(true);
                this.NewMessageContent.SetActive(false);
                this.ContactContent.SetActive(false);

                // active tab menu
                this.TabInboxActive.spriteName = "tab_n";
                this.TabOutboxActive.spriteName = "tab_s";
                this.TabNewMessageActive.spriteName = "tab_n";
                this.TabContactActive.spriteName = "tab_n";

                // reset 
                this.reveiver = string.Empty;
                // Rows are built from the current contents of Messages.SP.Outbox.
                this.SetOutbox();

                break;

            case 3:
                // set active contents
                this.InboxContent.SetActive(false);
                this.OutboxContent.SetActive(false);
                this.NewMessageContent.SetActive(true);
                this.ContactContent.SetActive(false);

                // active tab menu
                this.TabInboxActive.spriteName = "tab_n";
                this.TabOutboxActive.spriteName = "tab_n";
                this.TabNewMessageActive.spriteName = "tab_s";
                this.TabContactActive.spriteName = "tab_n";

                // set send message to all friends to false
                this.sendToAllFriends = false;
                // The field and the checkbox are both set, so they agree.
                this.AllFriends.value = false;

                // set receiver name 
                if (this.reveiver.Length > 0)
                {
                    // A receiver stored by SetReceiverName fills both the label and the input;
                    // with none stored, the placeholders set above remain.
                    this.ReceiverName.text = this.reveiver;
                    this.ReceiverInput.value = this.reveiver;
                }

                break;

            case 4:
                // set active contents
                this.InboxContent.SetActive(false);
                this.OutboxContent.SetActive(false);
                this.NewMessageContent.SetActive(false);
                this.ContactContent.SetActive(true);

                // active tab menu
                this.TabInboxActive.spriteName = "tab_n";
                this.TabOutboxActive.spriteName = "tab_n";
                this.TabNewMessageActive.spriteName = "tab_n";
                this.TabContactActive.spriteName = "tab_s";

                // reset 
                this.reveiver = string.Empty;
                // Contact rows go into the same messageItems list, so DeleteAllMessages clears
                // them too.
                this.SetContact();

                break;
        }
    }

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    private void Awake()
    {
        // The first instance to wake becomes SP; later instances leave it unchanged.
        if (SP == null)
        {
            SP = this;
        }
    }

    /// <summary>
    /// removes all messages.
    /// </summary>
    private void DeleteAllMessages()
    {
        // Each row is passed to Destroy before the list is cleared; Unity completes the
        // destruction at the end of the frame.
        for (int i = 0; i < this.messageItems.Count; i++)
        {
            Destroy(this.messageItems[i]);
        }

        this.messageItems.Clear();
    }

    /// <summary>
    /// Sets up contact list.
    /// </summary>
    private void SetContact()
    {
        // Builds one ContactManager row per contact under ContactGrid, then starts SetupScrollbar
        // and updates the counter.
        int count = 0;
        foreach (KeyValuePair<string, Messages.ContactData> pair in Messages.SP.Contacts)
        {
            GameObject contact = Instantiate(this.ContactBG, new Vector3(), new Quaternion()) as GameObject;
            // Setting the parent keeps world position and scale, so local scale and position are
            // reset right after to put the row at the grid's origin at unit scale.
            contact.transform.parent = this.ContactGrid;
            contact.transform.localScale = new Vector3(1f, 1f, 1f);
            contact.transform.localPosition = new Vector3();

            // Tabs {WhiteBrightColor, WhiteDarkColor-Alpha200}
            string tab = "Nothing";
            // Even-indexed rows get "tab" and odd rows "Nothing", which alternates the
            // backgrounds: rows 0, 2 and 4 get "tab", rows 1 and 3 do not.
            if (count % 2 == 0)
            {
                tab = "tab";
            }

            contact.GetComponent<ContactManager>().SetContactData(
                pair.Value.Id,
                pair.Value.PlayerName,
                pair.Value.Blocked,
                pair.Value.Level,
                tab);

            // The row object is named after the contact id.
            contact.name = pair.Value.Id;
            this.messageItems.Add(contact);
            // Flags the grid to lay out its children again. The grid acts on the flag later rather
            // than at once, which is why SetupScrollbar waits.
            this.ContactGrid.GetComponent<UIGrid>().repositionNow = true;

            count++;
        }

        // Started once after all rows are added. With no contacts the loop body never runs, and
        // the counter below shows 0.
        StartCoroutine(this.SetupScrollbar());
        // The count is formatted with the player's culture and no decimals, for example 1234
        // becomes "1,234" under an English culture, followed by the translated word.
        this.ContactsCounter.text = Messages.SP.Contacts.Count.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("CONTACTS");
    }

    /// <summary>
    /// Sets up inbox.
    /// </summary>
    private void SetInbox()
    {
        // Follows the same steps as SetContact, but builds MessageManager rows from the inbox
        // dictionary; odd rows get an empty tab value.
        int count = 0;
        foreach (KeyValuePair<string, Messages.MessageEntryData> pair in Messages.SP.Inbox)
        {
            GameObject message = Instantiate(this.InboxBG, new Vector3(), new Quaternion()) as GameObject;
            message.transform.parent = this.InboxGrid;
            message.transform.localScale = new Vector3(1f, 1f, 1f);
            message.transform.localPosition = new Vector3();

            // Tabs {WhiteBrightColor, WhiteDarkColor-Alpha200}
            string tab = string.Empty;
            if (count % 2 == 0)
            {
                tab = "tab";
            }

            message.GetComponent<MessageManager>().SetMessageData(pair.Value, tab);
            // The row name is the negated message Time, for example a Time of 1500 gives "-1500".
            message.name = (-1 * pair.Value.Time).ToString();
            this.messageItems.Add(message);
            this.InboxGrid.GetComponent<UIGrid>().repositionNow = true;

            count++;
        }

        StartCoroutine(this.SetupScrollbar());
        this.InboxCounter.text = Messages.SP.Inbox.Count.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("MAILS");
    }

    /// <summary>
    /// Sets up outbox.
    /// </summary>
    private void SetOutbox()
    {
        // Mirrors SetInbox for the outbox dictionary; rows are built from the same InboxBG prefab
        // but parented to OutboxGrid.
        int count = 0;
        foreach (KeyValuePair<string, Messages.MessageEntryData> pair in Messages.SP.Outbox)
        {
            GameObject message = Instantiate(this.InboxBG, new Vector3(), new Quaternion()) as GameObject;
            message.transform.parent = this.OutboxGrid;
            message.transform.localScale = new Vector3(1f, 1f, 1f);
            message.transform.localPosition = new Vector3();

            // Tabs {WhiteBrightColor, WhiteDarkColor-Alpha200}
            string tab = string.Empty;
            if (count % 2 == 0)
            {
                tab = "tab";
            }

            message.GetComponent<MessageManager>().SetMessageData(pair.Value, tab);
            message.name = (-1 * pair.Value.Time).ToString();
            this.messageItems.Add(message);
            this.OutboxGrid.GetComponent<UIGrid>().repositionNow = true;

            count++;
        }

        StartCoroutine(this.SetupScrollbar());
        this.OutboxCounter.text = Messages.SP.Outbox.Count.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("MAILS");
    }

    /// <summary>
    /// Sets up scrollbar
    /// </summary>
    /// <returns>IEnumerator</returns>
    private IEnumerator SetupScrollbar()
    {
        // Waits for three end-of-frame points so grids flagged with repositionNow can lay out the
        // new rows before the scroll views are reset. tabId is read only after the wait, so the
        // tab current at that moment decides which view is reset.
        for (int i = 0; i < 3; i++)
        {
            yield return new WaitForEndOfFrame();
        }

        // Tab 3 has no scroll view here, so nothing is done for it.
        switch (this.tabId)
        {
            case 0:
                // Moving the view back to its origin and zeroing the panel clip offset together
                // scrolls the list back to its start. The scrollbar, hidden by Init, is then
                // turned on and refreshed.
                this.ScrollViewInbox.transform.localPosition = new Vector3(0f, 0f, 0f);
                this.ScrollViewInbox.GetComponent<UIPanel>().clipOffset = new Vector2(0f, 0f);
                this.ScrollbarInbox.gameObject.SetActive(true);
                this.ScrollViewInbox.GetComponent<UIScrollView>().UpdateScrollbars();
                break;
            case 1:
                this.ScrollViewOutbox.transform.localPosition = new Vector3(0f, 0f, 0f);
                this.ScrollViewOutbox.GetComponent<UIPanel>().clipOffset = new Vector2(0f, 0f);
                this.ScrollbarOutbox.gameObject.SetActive(true);
                this.ScrollViewOutbox.GetComponent<UIScrollView>().UpdateScrollbars();
                break;
            case 4:
                this.ScrollViewContact.transform.localPosition = new Vector3(0f, 0f, 0f);
                this.ScrollViewContact.GetComponent<UIPanel>().clipOffset = new Vector2(0f, 0f);
                this.ScrollbarContact.gameObject.SetActive(true);
                this.ScrollViewContact.GetComponent<UIScrollView>().UpdateScrollbars();
                break;
        }
    }
}
