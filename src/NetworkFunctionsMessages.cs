using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class takes the request, sends it to the server and then handles the server response
/// </summary>
public class NetworkFunctionsMessages : MonoBehaviour
{
    /// <summary>
    /// The singelton for this class
    /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static NetworkFunctionsMessages SP;
    #region Messages

    /// <summary>
    /// Sends an add block request to the server
    /// </summary>
    /// <param name="id">The id of the player to add to the block</param>
    public void AddPlayerToBlocks(string id)
    {
        // The reply is the full contact list, so the block shows up through the normal rebuild.
        ParameterCollection prms = new ParameterCollection();
        prms.Add("module", "Messages");
        prms.Add("action", "addBlock");
        prms.Add("id", id);
        NetworkController.SP.AddRequest(prms, this.GetContactListCallback);
    }

    /// <summary>
    /// Sends an add contact request to the server
    /// </summary>
    /// <param name="id">The id of the player to add to the contact</param>
    public void AddPlayerToContacts(string id)
    {
        ParameterCollection prms = new ParameterCollection();
        prms.Add("module", "Messages");
        prms.Add("action", "addContact");
        prms.Add("id", id);
        NetworkController.SP.AddRequest(prms, this.GetContactListCallback);
    }

    /// <summary>
    /// Sends a delete messages request to the server
    /// </summary>
    /// <param name="box">The box to delete the message from</param>
    /// <param name="ids">The ids of the messages to delete</param>
    public void DeleteMessages(string box, List<string> ids)   
    {
        // Each id goes in as its own indexed key, "_ids[0]", "_ids[1]", ...; an empty list sends
        // only the box.
        ParameterCollection prms = new ParameterCollection();
        prms.Add("module", "Messages");
        prms.Add("action", "delete");
        for (int i = 0; i < ids.Count; ++i)
        {
            prms.Add("_ids[" + i + "]", ids[i]);
        }

        prms.Add("box", box);
        // The flag is set before sending and consumed by the next GetMessagesCallback that
        // arrives.
        this.isDelete = true;
        NetworkController.SP.AddRequest(prms, this.GetMessagesCallback);
    }

    /// <summary>
    /// Sends a ContactList request to the server
    /// </summary>
    public void GetContactList()
    {
        ParameterCollection prms = new ParameterCollection();
        prms.Add("module", "Messages");
        prms.Add("action", "contacts");
        NetworkController.SP.AddRequest(prms, this.GetContactListCallback);
    }

    /// <summary>
    /// Sends a GetMessages request to the server
    /// </summary>
    public void GetMessages()
    {
        ParameterCollection prms = new ParameterCollection();
        prms.Add("module", "Messages");
        prms.Add("action", "getOverview");
        NetworkController.SP.AddRequest(prms, this.GetMessagesCallback);
    }

    /// <summary>
    /// Sends a ReadMessage request to the server
    /// </summary>
    /// <param name="id">The id of the message</param>
    public void ReadMessage(string id)
    {
        ParameterCollection prms = new ParameterCollection();
        prms.Add("module", "Messages");
        prms.Add("action", "read");
        // Uses "_id", unlike the "id" used by the contact and send requests.
        prms.Add("_id", id);
        NetworkController.SP.AddRequest(prms, this.GetMessagesCallback);
    }

    /// <summary>
    /// Sends a SendGameMessage request to the server
    /// </summary>
    /// <param name="id">The id of the receiver</param>
    /// <param name="subject">The subject of the message</param>
    /// <param name="message">The message itself</param>
    public void SendGameMessageById(int id, string subject, string message)
    {
        ParameterCollection prms = new ParameterCollection();
        prms.Add("module", "Messages");
        prms.Add("action", "send");
        // The receiver is given by numeric id here, by "name" or by the "friends" flag in the
        // other two send methods.
        prms.Add("id", id);
        prms.Add("subject", subject);
        prms.Add("message", message);
        NetworkController.SP.AddRequest(prms, this.GetMessagesCallback);
    }

    /// <summary>
    /// Sends a SendGameMessage request to the server
    /// </summary>
    /// <param name="name">The name of the receiver</param>
    /// <param name="subject">The subject of the message</param>
    /// <param name="message">The message itself</param>
    public void SendGameMessageByName(string name, string subject, string message)
    {
        ParameterCollection prms = new ParameterCollection();
        prms.Add("module", "Messages");
        prms.Add("action", "send");
        prms.Add("name", name);
        prms.Add("subject", subject);
        prms.Add("message", message);
        NetworkController.SP.AddRequest(prms, this.GetMessagesCallback);
    }

    /// <summary>
    /// Sends a SendGameMessage request to the server
    /// </summary>
    /// <param name="toAllFriends">Whether the message goes to all friends</param>
    /// <param name="subject">The subject of the message</param>
    /// <param name="message">The message itself</param>
    public void SendGameMessageToAllFriends(bool toAllFriends, string subject, string message)
    {
        ParameterCollection prms = new ParameterCollection();
        prms.Add("module", "Messages");
        prms.Add("action", "send");
        prms.Add("friends", toAllFriends);
        prms.Add("subject", subject);
        prms.Add("message", message);
        NetworkController.SP.AddRequest(prms, this.GetMessagesCallback);
    }
    #endregion

    /// <summary>
    /// Help varibale to check if it is a delete operation
    /// </summary>
    private bool isDelete;

    // Use this for initialization
    private void Awake()
    {
        // init singelton
        if (SP == null)
        {
            SP = this;
        }
    }

    /// <summary>
    /// Callback for a GetContactList
    /// </summary>
    /// <param name="response">The result from server in json format</param>
    private void GetContactListCallback(IJsonResult response)
    {
        JsonObject json = response.ToObject();
        // Contacts and blocked players share one dictionary, rebuilt from scratch on each reply.
        Messages.SP.Contacts.Clear();
        if (json.ContainsKey("contacts"))
        {
            JsonArray jsonContacts = json.GetArray("contacts");
            for (int i = 0; i < jsonContacts.Count; ++i)
            {
                JsonObject jsonContact = (JsonObject)jsonContacts[i];

                Messages.ContactData currentContact = new Messages.ContactData();
                currentContact.Id = jsonContact.GetString("id");
                currentContact.PlayerName = jsonContact.GetString("name");
                currentContact.League = (int)jsonContact.GetInt("league");
                currentContact.Level = (int)jsonContact.GetInt("level");
                currentContact.AvatarId = (int)jsonContact.GetInt("avatar");
                // Contacts are unblocked and entries from "blocks" are blocked; Blocked is the
                // only way to tell them apart.
                currentContact.Blocked = false;

                Messages.SP.Contacts.Add(currentContact.Id, currentContact);
            }
        }

        if (json.ContainsKey("blocks"))
        {
            JsonArray jsonContacts = json.GetArray("blocks");
            for (int i = 0; i < jsonContacts.Count; ++i)
            {
                JsonObject jsonContact = (JsonObject)jsonContacts[i];

                Messages.ContactData currentContact = new Messages.ContactData();
                currentContact.Id = jsonContact.GetString("id");
                currentContact.PlayerName = jsonContact.GetString("name");
                currentContact.League = (int)jsonContact.GetInt("league");
                currentContact.Level = (int)jsonContact.GetInt("level");
                currentContact.AvatarId = (int)jsonContact.GetInt("avatar");
                currentContact.Blocked = true;

                // Add throws on a duplicate key, so one id in both "contacts" and "blocks" stops
                // the rest of the callback.
                Messages.SP.Contacts.Add(currentContact.Id, currentContact);
            }
        }

        // Refreshes whichever tab is open so the new list is shown.
        MessageWindow.SP.SetCategory(MessageWindow.SP.GetTabId());
    }

    /// <summary>
    /// Callback for a GetMessages
    /// </summary>
    /// <param name="response">The result from server in json format</param>
    private void GetMessagesCallback(IJsonResult response)
    {
        JsonObject json = response.ToObject();
        if (json.ContainsKey("messagesSystem"))
        {
            JsonArray jsonSystem = json.GetArray("messagesSystem");
            for (int i = 0; i < jsonSystem.Count; ++i)
            {
                JsonObject jsonSystemMessage = (JsonObject)jsonSystem[i];

                Messages.MessageEntryData message = new Messages.MessageEntryData();
                message.Id = jsonSystemMessage.GetString("_id");
                // System messages get a translated sender name instead of the one from the server.
                message.SenderName = Translation.SP.GetTranslation("MESSAGE_SYSTEM");
                message.SenderId = jsonSystemMessage.GetString("sender");
                message.ReceiverId = jsonSystemMessage.GetString("receiver");
                if (message.ReceiverId.Equals(Player.SP.CurrentPlayerData.Id))
                {
                    // ReceiverName is set only when the receiver is the current player; otherwise
                    // it stays unset.
                    message.ReceiverName = Player.SP.CurrentPlayerData.Name;
                }

                message.Time = (int)jsonSystemMessage.GetInt("time");
                message.Read = jsonSystemMessage.GetBool("status").Value;
                message.Subject = jsonSystemMessage.GetString("subject");
                message.Text = jsonSystemMessage.GetString("message");
                message.IsSystem = true;

                // Inbox is merged, not replaced: a message already stored keeps its old data,
                // including its read state, and a message deleted on the server is not removed
                // here.
                if (!Messages.SP.Inbox.ContainsKey(message.Id))
                {
                    // System and player messages share the Inbox dictionary; IsSystem tells them
                    // apart.
                    Messages.SP.Inbox.Add(message.Id, message);
                }
            }
        }

        if (json.ContainsKey("messagesInbox"))
        {
            JsonArray jsonInbox = json.GetArray("messagesInbox");
            for (int i = 0; i < jsonInbox.Count; ++i)
            {
                JsonObject jsonInboxMessage = (JsonObject)jsonInbox[i];

                Messages.MessageEntryData message = new Messages.MessageEntryData();
                message.Id = jsonInboxMessage.GetString("_id");
                message.SenderName = jsonInboxMessage.GetString("name");
                message.SenderId = jsonInboxMessage.GetString("sender");
                message.ReceiverId = jsonInboxMessage.GetString("receiver");
                if (message.ReceiverId.Equals(Player.SP.CurrentPlayerData.Id))
                {
                    message.ReceiverName = Player.SP.CurrentPlayerData.Name;
                }

                message.Time = (int)jsonInboxMessage.GetInt("time");
                message.Read = jsonInboxMessage.GetBool("status").Value;
                message.Subject = jsonInboxMessage.GetString("subject");
                message.Text = jsonInboxMessage.GetString("message");
                message.IsSystem = false;

                if (!Messages.SP.Inbox.ContainsKey(message.Id))
                {
                    Messages.SP.Inbox.Add(message.Id, message);
                }
            }
        }

        if (json.ContainsKey("messagesOutbox"))
        {
            JsonArray jsonOutbox = json.GetArray("messagesOutbox");
            for (int i = 0; i < jsonOutbox.Count; ++i)
            {
                JsonObject jsonOutboxMessage = (JsonObject)jsonOutbox[i];

                Messages.MessageEntryData message = new Messages.MessageEntryData();
                message.Id = jsonOutboxMessage.GetString("_id");
                message.SenderName = jsonOutboxMessage.GetString("name");
                message.SenderId = jsonOutboxMessage.GetString("sender");
                message.ReceiverId = jsonOutboxMessage.GetString("receiver");
                if (message.SenderId.Equals(Player.SP.CurrentPlayerData.Id))
                {
                    message.ReceiverName = Player.SP.CurrentPlayerData.Name;
                }

                message.Time = (int)jsonOutboxMessage.GetInt("time");
                // Sent messages are always shown as read.
                message.Read = true;
                message.Subject = jsonOutboxMessage.GetString("subject");
                message.Text = jsonOutboxMessage.GetString("message");
                message.IsSystem = false;

                // Same merge rule as the inbox: existing ids are not overwritten.
                if (!Messages.SP.Outbox.ContainsKey(message.Id))
                {
                    Messages.SP.Outbox.Add(message.Id, message);
                }
            }
        }

        if (json.ContainsKey("incomingMessages"))
        {
            Player.PlayerData playerdata = Player.SP.CurrentPlayerData;
            // The unread count is system plus inbox. Example: 2 system and 3 inbox give 5. Both
            // values must be present; .Value throws on a missing one.
            playerdata.PlayerInteraction.CurrentMessages = json.GetObject("incomingMessages").GetInt("system").Value + json.GetObject("incomingMessages").GetInt("inbox").Value;
            Player.SP.CurrentPlayerData = playerdata;
            NetworkFunctionsPlayer.SP.PlayerHUD();
        }

        if (this.isDelete)
        {
            // Removes the deleted entries locally, since the merge above never drops stored
            // messages.
            MessageWindow.SP.DeleteMessages();
        }

        // Reset after every reply so only the reply right after a delete request handles the
        // delete.
        this.isDelete = false;
        MessageWindow.SP.SetCategory(MessageWindow.SP.GetTabId());

        // only open when not open
        if (MenuController.SP.GetState() == MenuController.MenuStates.inGame)
        {
            // The contact list is fetched only when the window opens, not on every message reply.
            this.GetContactList();
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.messages);
        }
    }
}
