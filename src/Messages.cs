using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class for the player mailbox, outbox and contacts.
/// </summary>
/// 

public class Messages : MonoBehaviour
{
    #region Structs

    /// <summary>
    /// Contact entry data.
    /// </summary>
    public struct ContactData
    {
        /// <summary>
        /// AvatarId of the player.
        /// </summary>
        public int AvatarId;
        /// <summary>
        /// Is Blocked Flag.
        /// </summary>
        public bool Blocked;
        /// <summary>
        /// Id of player.
        /// </summary>
        public string Id;
        /// <summary>
        /// League of the player.
        /// </summary>
        public int League;
        /// <summary>
        /// Level of the player.
        /// </summary>
        public int Level;
        /// <summary>
        /// Name of the player.
        /// </summary>
        public string PlayerName;
    }

    /// <summary>
    /// Message data.
    /// </summary>
    public struct MessageEntryData
    {
        /// <summary>
        /// ID of the message.
        /// </summary>
        public string Id;
        /// <summary>
        /// Message read or unread.
        /// </summary>
        public bool Read;
        /// <summary>
        /// Receiver ID.
        /// </summary>
        public string ReceiverId;
        /// <summary>
        /// Receiver Name.
        /// </summary>
        public string ReceiverName;
        /// <summary>
        /// Sender ID.
        /// </summary>
        public string SenderId;
        /// <summary>
        /// Sender Name.
        /// </summary>
        public string SenderName;
        /// <summary>
        /// Message subject.
        /// </summary>
        public string Subject;
        /// <summary>
        /// Message text.
        /// </summary>
        public string Text;
        /// <summary>
        /// Timestamp to display time and date when message was send.
        /// </summary>
        public int Time;
        /// <summary>
        /// Flag for system messages.
        /// </summary>
        public bool IsSystem;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Dictionary with all contacts of player. Key = sender ID.
    /// </summary>
    public Dictionary<string, ContactData> Contacts { get; set; }

    /// <summary>
    /// Dictionary with all received messages. Key = ID of the message.
    /// </summary>
    public Dictionary<string, MessageEntryData> Inbox { get; set; }

    /// <summary>
    /// Dictionary with all outgoing messages, which are not answered yet. Key = ID of the message.
    /// </summary>
    public Dictionary<string, MessageEntryData> Outbox { get; set; }

    /// <summary>
    /// Singleton object of Messages class.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static Messages SP;

    #endregion

    #region Functions

    /// <summary>
    /// Sets the instance of the Singleton.
    /// </summary>
    private void Awake()
    {
        // The first instance becomes SP; any later instance still gets its own empty collections.
        if (SP == null)
        {
            SP = this;
        }

        // All three collections start empty rather than null, so callers can count or look up keys
        // before any data arrives.
        Inbox = new Dictionary<string, MessageEntryData>();
        Outbox = new Dictionary<string, MessageEntryData>();
        Contacts = new Dictionary<string, ContactData>();
    }

    #endregion
}
