using System.Collections.Generic;
using UnityEngine;
using Assets;

/// <summary>
/// Class for the general player functionality and data, e.g. the level, name and id.
/// </summary>
public class Player : MonoBehaviour
{
    #region Structs

    /// <summary>
    /// Communication data of the player.
    /// </summary>
    public struct CommunicationData
    {
        /// <summary>
        /// reward for invite our friend.
        /// </summary>
        public int CollectAllFriendsRewards;
        /// <summary>
        /// Costs for this flag.
        /// </summary>
        public int CostsForNextFriendSlot;
        /// <summary>
        /// Amount of invites.
        /// </summary>
        public int CurrentInvites;
        /// <summary>
        /// Amount of unseen messages.
        /// </summary>
        public int CurrentMessages;
        /// <summary>
        /// Visit flag.
        /// </summary>
        public bool IsVisitFriend;
        /// <summary>
        /// The maximum number of friends.
        /// </summary>
        public int MaximumFriends;
    }

    /// <summary>
    /// Daily resources data.
    /// </summary>
    public struct DailyResourcesData
    {
        /// <summary>
        /// Amount of resource.
        /// </summary>
        public int Amount;
        /// <summary>
        /// Resource typ.
        /// </summary>
        public GameResources.RessourceTyp Resource;
    }

    /// <summary>
    /// Fight data.
    /// </summary>
    public struct FightData
    {
        /// <summary>
        /// Current total fights.
        /// </summary>
        public int CurrentFights;
        /// <summary>
        /// The end time stamp of last fight.
        /// </summary>
        public int Endtime;
        /// <summary>
        /// Maximum active units.
        /// </summary>
        public int MaximumActiveUnits;
        /// <summary>
        /// Maximum of fights.
        /// </summary>
        public int MaximumFights;
        /// <summary>
        /// Current price for buying a fight.
        /// </summary>
        public int PriceFight;
        /// <summary>
        /// Price for fight if flag active.
        /// </summary>
        public int PriceMaximum;
        /// <summary>
        /// The start time stamp of last fight.
        /// </summary>
        public int StartTime;
    }

    /// <summary>
    /// Data structure for player leagues.
    /// </summary>
    public struct LeagueData
    {
        /// <summary>
        /// Players fame.
        /// </summary>
        public int Fame;
        /// <summary>
        /// The league identifier.
        /// </summary>
        public int League;
    }

    /// <summary>
    /// Data structure for players level.
    /// </summary>
    public struct LevelData
    {
        /// <summary>
        /// The basic XP for reaching the current level.
        /// </summary>
        public int BaseXP;
        /// <summary>
        /// The current level of the player.
        /// </summary>
        public int Level;
        /// <summary>
        /// The amount of XP required for next level.
        /// </summary>
        public int LevelUpXP;
        /// <summary>
        /// Current amount of XP of the player.
        /// </summary>
        public int Xp;
    }

    /// <summary>
    /// General player data, like name, id and most of the other general player informations.
    /// </summary>
    public struct PlayerData
    {
        /// <summary>
        /// The players avatar id.
        /// </summary>
        public int Avatar;
        /// <summary>
        /// Current player coins.
        /// </summary>
        public int Coins;
        /// <summary>
        /// The current map Id.
        /// </summary>
        public string CurrentMap;
        /// <summary>
        /// Total assigned workers.
        /// </summary>
        public int CurrentWorkers;
        /// <summary>
        /// Data structure for the fight.
        /// </summary>
        public FightData FightsInfo;
        /// <summary>
        /// Data, if the player has first payment item flag.
        /// </summary>
        public bool HasFirstPaymentItem;
        /// <summary>
        /// Flag for StarterPackage.
        /// </summary>
        public bool HasStartPackage;
        /// <summary>
        /// Player home sector.
        /// </summary>
        public string HomeSector;
        /// <summary>
        /// The id of the player.
        /// </summary>
        public string Id;
        /// <summary>
        /// Flag if player is a NPC.
        /// </summary>
        public bool IsNpc;
        /// <summary>
        /// Flag if player is a NPC for tutorial.
        /// </summary>
        public bool IsTutorialNpc;
        /// <summary>
        /// Structure for the league.
        /// </summary>
        public LeagueData League;
        /// <summary>
        /// Maximum amount of workers.
        /// </summary>
        public int MaximumWorkers;
        /// <summary>
        /// Settlers in stock building.
        /// </summary>
        public int RealSettler;
        /// <summary>
        /// Player name.
        /// </summary>
        public string Name;
        /// <summary>
        /// PaymentID when player bought something.
        /// </summary>
        public long PaymentId;
        /// <summary>
        /// The structure for the friends.
        /// </summary>
        public CommunicationData PlayerInteraction;
        /// <summary>
        /// The structure for the player level.
        /// </summary>
        public LevelData PlayerLevel;
        /// <summary>
        /// Flag if the player is logged out.
        /// </summary>
        public bool IsLoggedOut;
        /// <summary>
        /// Flag,if the user is a developer
        /// </summary>
        public bool IsDeveloper;
        /// <summary>
        /// Amount of settlers.
        /// </summary>
        public int SettlerAmount;
        /// <summary>
        /// Settings.
        /// </summary>
        public SettingsData Settings;
        /// <summary>
        /// Shield duration time.
        /// </summary>
        public int ShieldDuration;
        /// <summary>
        /// Session ID.
        /// </summary>
        public string SessionId;
        /// <summary>
        /// Tutorial data of the player.
        /// </summary>
        public TutorialData Tutorial;
    }

    /// <summary>
    /// Player settings struct.
    /// </summary>
    public struct SettingsData
    {
        /// <summary>
        /// True if the player allows to be invited.
        /// </summary>
        public bool AllowFriendInvites;
        /// <summary>
        /// True if the player allows messages from all players.
        /// </summary>
        public bool AllowMessagesFromAll;
        /// <summary>
        /// The state of the music volume.
        /// </summary>
        public bool MusicVolume;
        /// <summary>
        /// True if the in game helps are shown.
        /// </summary>
        public bool ShowHelp;
        /// <summary>
        /// The state of the sound volume.
        /// </summary>
        public bool SoundVolume;
    }

    /// <summary>
    /// If player is new, he is in tutorial state. If the player logs out in this state, the state will be restored on next login, unless the player achieved "second warehouse" mission.
    /// In case the player don't restart the game on same device and don't beat the tutorial, the player will have the possibility to start the tutorial again.
    /// After the player beat the tutorial - and don't logs out in this stage, the game will be back to regular state.
    /// </summary>
    public struct TutorialData
    {
        /// <summary>
        /// Is the player in tutorial state?
        /// </summary>
        public bool IsTutorial;
        /// <summary>
        /// Enemy1 for Tutorial Situation.
        /// </summary>
        public Fight.EnemyData TutorialEnemy1;
        /// <summary>
        /// Enemy2 for Tutorial Situation.
        /// </summary>
        public Fight.EnemyData TutorialEnemy2;
        /// <summary>
        /// The tutorial state can be in steps.
        /// </summary>
        public int TutorialStep;
    }

    #endregion

    #region Constants

    /// <summary>
    /// The app identifier.
    /// </summary>
    public const string ANDROIDID = "com.alvario.spacebash";

    /// <summary>
    /// The apple id.
    /// </summary>
    public const string APPLEID = "";

    /// <summary>
    /// The payment identifier.
    /// </summary>
    public const int PAYMENTID = 105;
    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the culture information.
    /// </summary>
    /// <value>The culture information.</value>
    public System.Globalization.CultureInfo Culture_Info { get; set; }

    /// <summary>
    /// Data of the authentic player.
    /// </summary>
    public PlayerData CurrentPlayerData { get; set; }

    /// <summary>
    /// Daily production of resources
    /// </summary>
    public List<DailyResourcesData> DailyResources { get; set; }

    /// <summary>
    /// Time event for a fight.
    /// </summary>
    public TimerController.Timer FightTimeEvent { get; set; }

    /// <summary>
    /// The game URL.
    /// </summary>
    public string GameURL { get; set; }

    /// <summary>
    /// The password of the player.
    /// </summary>
    public string Password { get; set; }

    /// <summary>
    /// Time event for shield activation.
    /// </summary>
    public TimerController.Timer ShieldTimeEvent { get; set; }

    /// <summary>
    /// The user name from the client.
    /// </summary>
    public string UserName { get; set; }

    /// <summary>
    /// Flag, if the game runs on live servers.
    /// </summary>
    public bool IsLiveServer { get; set; }

    /// <summary>
    /// Version of player object. /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public float Version;

    /// <summary>
    /// Singleton in Player class.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static Player SP;

    #endregion

    #region Functions

    /// <summary>
    /// Sets the instance of the Singleton.
    /// </summary>
    private void Awake()
    {
        // The first instance becomes SP; later instances still run the setup below.
        if (SP == null)
        {
            SP = this;
        }

        // Jeder Wert der Struktur instanzieren, spart das in den einzelnen Controllern.
        CurrentPlayerData = new PlayerData();
        // Both timers exist from the start, so Update can read RemainingTime without a null check.
        FightTimeEvent = new TimerController.Timer();
        ShieldTimeEvent = new TimerController.Timer();
        // Starts empty; daily production entries are added later.
        DailyResources = new List<DailyResourcesData>();

        // Set SessionId and player as logged in
        PlayerData insertData = CurrentPlayerData;
        // PlayerData is a struct, so the copy is changed and written back as a whole. The session
        // starts as an empty string, and the player is marked logged in.
        insertData.SessionId = string.Empty;
        insertData.IsLoggedOut = false;
        CurrentPlayerData = insertData;
    }

    /// <summary>
    /// Update frame based timer calculations.
    /// </summary>
    private void Update()
    {
        // Counts down only while a fight end time is known and time is left; once it reaches zero
        // it stays idle until someone resets RemainingTime.
        if (CurrentPlayerData.FightsInfo.Endtime > 0 && FightTimeEvent.RemainingTime > 0)
        {
            FightTimeEvent.RemainingTime -= Time.deltaTime;
            if (FightTimeEvent.RemainingTime <= 0)
            {
                // When the fight timer runs out, fresh player data is requested from the server.
                NetworkFunctionsPlayer.SP.GetPlayerDataRequest();
            }
        }

        // Counts down only while a shield is active and its timer still has time left.
        if (CurrentPlayerData.ShieldDuration > 0 && ShieldTimeEvent.RemainingTime > 0)
        {
            ShieldTimeEvent.RemainingTime -= Time.deltaTime;
            if (ShieldTimeEvent.RemainingTime <= 0)
            {
                // Clears the shield locally first, so the outer check stops this block on the next
                // frame, then refreshes the HUD through the network call.
                PlayerData newData = CurrentPlayerData;
                newData.ShieldDuration = 0;
                CurrentPlayerData = newData;
                NetworkFunctionsPlayer.SP.PlayerHUD();
            }
        }
    }
    #endregion
}
