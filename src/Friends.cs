using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Friends
/// </summary>
public class Friends : MonoBehaviour
{
    #pragma warning disable SA1401 // Fields must be private
    /// <summary>
    /// The attribute only silences the analyzer rule for the public static field below it.
    /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static Friends SP;
    #pragma warning restore SA1401 // Fields must be private

    /// <summary>
    /// Gets or sets a value indicating whether collectables with friend pins are available
    /// </summary>
    public bool CollectablePinsAvailable { get; set; }

    /// <summary>
    /// Gets or sets visited friend profile
    /// </summary>
    public FriendData CurrentVisitedFriend { get; set; }

    /// <summary>
    /// Gets or sets the friends activity
    /// </summary>
    public FriendActivityData FriendActivity { get; set; }

    /// <summary>
    /// Gets or sets a a list of known friend pins
    /// </summary>
    public Dictionary<int, PinData> FriendPins { get; set; }

    /// <summary>
    /// Gets or sets all player friends
    /// </summary>
    public Dictionary<string, FriendData> PlayerFriends { get; set; }

    /// <summary>
    /// Gets or sets player invites
    /// </summary>
    public List<FriendData> PlayerInvites { get; set; }

    /// <summary>
    /// Gets or sets player requests
    /// </summary>
    public List<FriendData> PlayerRequests { get; set; }

    /// <summary>
    /// Gets or sets a list of possible friend suggestions
    /// </summary>
    public List<PlayerSearchData> FriendSuggestions { get; set; }

    /// <summary>
    /// Gets or sets a list of the last success search results
    /// </summary>
    public List<PlayerSearchData> PlayerSearch { get; set; }

    /// <summary>
    /// Go back
    /// </summary>
    public void GoBack()
    {
        // The menu switches back to the game before the home sector overview is requested.
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
        // This requires Player.SP to hold a current player whose home sector is set.
        NetworkFunctionsMap.SP.SectorOverviewRequest(Player.SP.CurrentPlayerData.HomeSector);
    }

    /// <summary>
    /// Next
    /// </summary>
    public void NextFriend()
    {
        // The menu switches to the game before the next visit is requested, even when no friend is
        // found.
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);

        string nextFriend = string.Empty;
        bool isVisited = false;
        string firstFriend = string.Empty;

        // Dictionary order decides which friend counts as next, so the cycle follows the order of
        // enumeration, not a sorted order.
        foreach (var item in SP.PlayerFriends)
        {
            // Only friends with SlotRelease equal to 0 take part; every other entry is skipped.
            if (item.Value.SlotRelease == 0)
            {
                // The first eligible friend is remembered so the cycle can wrap around after the
                // last one.
                if (firstFriend.Length == 0)
                {
                    firstFriend = item.Key;
                }

                // After the friend being visited is found, the next eligible entry is chosen.
                if (item.Key.Equals(SP.CurrentVisitedFriend.Id))
                {
                    isVisited = true;
                }
                else if (isVisited)
                {
                    nextFriend = item.Key;
                    break;
                }
            }
        }

        // This wraps around. If the current friend was last or was not found, the first eligible
        // friend is used. With only one eligible friend, that same friend is visited again.
        if (nextFriend.Length == 0 && firstFriend.Length > 0)
        {
            nextFriend = firstFriend;
        }

        // With no eligible friends, nextFriend stays empty and no request is sent.
        if (nextFriend.Length > 0)
        {
            NetworkFunctionsFriends.SP.VisitFriendRequest(nextFriend, false);
        }
    }

    /// <summary>
    /// Initializes variables of the class
    /// </summary>
    private void Awake()
    {
        // Only the first instance becomes SP.
        if (SP == null)
        {
            SP = this;
        }

        this.PlayerFriends = new Dictionary<string, FriendData>();
        this.PlayerSearch = new List<PlayerSearchData>();
        this.PlayerInvites = new List<FriendData>();
        this.PlayerRequests = new List<FriendData>();
        // FriendData is a struct, so the default has a null Id until a visit sets it. NextFriend
        // calls Equals on each key with that Id, which handles null.
        this.CurrentVisitedFriend = default(FriendData);
        this.FriendPins = new Dictionary<int, PinData>();
        // FriendActivity's Reward list stays null until it is assigned. FriendSuggestions and
        // CollectablePinsAvailable are not set here.
        this.FriendActivity = default(FriendActivityData);
    }

    /// <summary>
    /// Activity data
    /// </summary>
    public struct ActivityData
    {
        /// <summary>
        /// Gets or sets a value indicating whether the players activity is new
        /// </summary>
        public bool PlayerActivity;

        /// <summary>
        /// Gets or sets a value indicating whether the this friends activity is new
        /// </summary>
        public bool FriendActivity;

        /// <summary>
        /// Gets or sets the activity time
        /// </summary>
        public int Date;
    }

    /// <summary>
    /// Friends activity reward data
    /// </summary>
    public struct ActivityRewardData
    {
        /// <summary>
        /// Gets or sets the amount of the reward
        /// </summary>
        public int Amount;

        /// <summary>
        /// Gets or sets the reward id
        /// </summary>
        public int Id;

        /// <summary>
        /// Gets or sets the resource type of the reward
        /// </summary>
        public GameResources.RessourceTyp Resource;

        /// <summary>
        /// Gets or sets the reward type
        /// </summary>
        public RewardTypes Type;

        /// <summary>
        /// Gets or sets a value indicating whether the reward is already earned
        /// </summary>
        public bool Choosen;
    }

    /// <summary>
    /// Friend activity data
    /// </summary>
    public struct FriendActivityData
    {
        /// <summary>
        /// Gets or sets a list of possible rewards
        /// </summary>
        public List<ActivityRewardData> Reward;

        /// <summary>
        /// Gets or sets fill rate for stars
        /// </summary>
        public int Stars;

        /// <summary>
        /// Gets or sets a value indicating whether stars can be filled with coins
        /// </summary>
        public bool PayCoins;

        /// <summary>
        /// Gets or sets the coins price
        /// </summary>
        public int CoinsPrice;
    }

    /// <summary>
    /// Friend data
    /// </summary>
    public struct FriendData
    {
        /// <summary>
        /// Gets or sets the id of the avatar type
        /// </summary>
        public int AvatarId;

        /// <summary>
        /// Gets or sets the amount of achieved fame
        /// </summary>
        public int Fame;

        /// <summary>
        /// Gets or sets a value indicating whether there is a new friend activity
        /// This is set automatically
        /// </summary>
        public bool FriendActivity;

        /// <summary>
        /// Gets or sets the player id
        /// </summary>
        public string Id;

        /// <summary>
        /// Gets or sets the league
        /// </summary>
        public int League;

        /// <summary>
        /// Gets or sets the experience level
        /// </summary>
        public int Level;

        /// <summary>
        /// Gets or sets the user name
        /// </summary>
        public string Name;

        /// <summary>
        /// Gets or sets the amount of collected pins
        /// </summary>
        public int PinDone;

        /// <summary>
        /// Gets or sets the maximum amount of pins
        /// </summary>
        public int PinMax;

        /// <summary>
        /// Gets or sets a value indicating whether there is a new player activity
        /// This is set automatically
        /// </summary>
        public bool PlayerActivity;

        /// <summary>
        /// Gets or sets the time of the friend release
        /// </summary>
        public int SlotRelease;

        /// <summary>
        /// Gets or sets the activity data
        /// </summary>
        public List<ActivityData> Activities;
    }

    /// <summary>
    /// Pin data
    /// </summary>
    public struct PinData
    {
        /// <summary>
        /// Gets or sets the amount of resource to collect
        /// </summary>
        public int Amount;

        /// <summary>
        /// Gets or sets the building id
        /// </summary>
        public string BuildingId;

        /// <summary>
        /// Gets or sets the pin id
        /// </summary>
        public int Id;

        /// <summary>
        /// Gets or sets the resource of the pin
        /// </summary>
        public GameResources.RessourceTyp Resource;
    }

    /// <summary>
    /// Player search data
    /// </summary>
    public struct PlayerSearchData
    {
        /// <summary>
        /// Gets or sets a value indicating whether user accepts friend invitation
        /// </summary>
        public bool AllowFriendInvites;

        /// <summary>
        /// Gets or sets a value indicating whether user allows messages from all
        /// </summary>
        public bool AllowMessagesFromAll;

        /// <summary>
        /// Gets or sets a value indicating whether user has max friends
        /// </summary>
        public bool FriendListFull;

        /// <summary>
        /// Gets or sets the id
        /// </summary>
        public string Id;

        /// <summary>
        /// Gets or sets the exp level
        /// </summary>
        public int Level;

        /// <summary>
        /// Gets or sets the user name
        /// </summary>
        public string Name;
    }

    /// <summary>
    /// Type of activity reward
    /// </summary>
    public enum RewardTypes
    {
        /// <summary>
        /// No reward = star activity not yet available
        /// </summary>
        none,

        /// <summary>
        /// Resources
        /// </summary>
        resource,

        /// <summary>
        /// Experience
        /// </summary>
        xp,

        /// <summary>
        /// Coins
        /// </summary>
        coins,

        /// <summary>
        /// Fight reward
        /// </summary>
        fight,

        /// <summary>
        /// Shield reward
        /// </summary>
        shield
    }
}
