/*
 * Builds friend and friend-visit server requests as parameter collections keyed by "module" and
 * "action", queues them on NetworkController.SP, and handles each JSON reply in a private
 * callback. The callbacks write the parsed data into shared singletons such as Friends.SP,
 * Player.SP, Building.SP and Obstacle.SP, then toggle HUD objects or switch menu states. The
 * accept, delete, invite, reject and overview requests all share FriendOverviewCallback, which
 * passes the reply to UpdateFriendsData. Some state links a request to its reply: inviteName for
 * invites, isFight for visits, and FriendPins for pin collection. FriendPins is created in Awake,
 * so Awake must run before CollectPinsRequest reads it.
 */
using Assets;
public class NetworkFunctionsFriends : UnityEngine.MonoBehaviour {
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static NetworkFunctionsFriends SP;

    /// <summary>
    /// CollectPinsRequest sends these pin ids. CollectPinsCallback clears the list and
    /// VisitFriendCallback replaces it with a new empty one.
    /// </summary>
    public System.Collections.Generic.List<int> FriendPins { get; set; }

    /// <summary>
    /// When true outside scene build index 0, every UpdateFriendsData call reopens the friend list
    /// panels and rebuilds the friend buttons. Nothing in this class resets it.
    /// </summary>
    public bool OpenFriendList { get; set; }

    /// <summary>
    /// One-shot flag. UpdateFriendsData opens the invites overview and sets it back to false, but
    /// only outside scene build index 0.
    /// </summary>
    public bool ShowInvites { get; set; }

    /// <summary>
    /// Stored by VisitFriendRequest and read by VisitFriendCallback. If two visits overlap, the
    /// last request's value decides both replies.
    /// </summary>
    private bool isFight;

    /// <summary>
    /// A non-empty value marks an invite whose confirmation popup has not been shown yet. Because
    /// several requests share FriendOverviewCallback, the first overview reply to arrive after an
    /// invite shows the popup and clears the name.
    /// </summary>
    private string inviteName = string.Empty;

    /// <summary>
    /// The reply goes through FriendOverviewCallback, which rebuilds the friend, invite and request
    /// lists from whatever keys the server returns.
    /// </summary>
    public void AcceptFriendshipRequest(string id)
    {
      ParameterCollection request = new ParameterCollection();
      request.Add("module", "Friends");
      request.Add("action", "accept");
      request.Add("id", id);
      NetworkController.SP.AddRequest(request, FriendOverviewCallback, false, false);
    }

    /// <summary>
    /// The reply carries updated player data, and BuySlotCallback reopens the friend list with
    /// rebuilt buttons.
    /// </summary>
    public void BuySlotRequest()
    {
      ParameterCollection request = new ParameterCollection();
      request.Add("module", "Friends");
      request.Add("action", "buyMaxFriend");
      NetworkController.SP.AddRequest(request, BuySlotCallback, false, false);
    }

    /// <summary>
    /// Collects at once instead of pin by pin. CollectAllPinsCallback shows the combined rewards.
    /// </summary>
    public void CollectAllPinsRequest()
    {
      ParameterCollection request = new ParameterCollection();
      request.Add("module", "Visit");
      request.Add("action", "finishAll");
      NetworkController.SP.AddRequest(request, CollectAllPinsCallback, false, false);
    }

    /// <summary>
    /// Shares FriendActivityCallback with FriendActivityRequest and FriendChooseRewardRequest, so
    /// all three refresh the same activity window.
    /// </summary>
    public void CollectFriendActivityRewardRequest()
    {
      ParameterCollection request = new ParameterCollection();
      request.Add("module", "Visit");
      request.Add("action", "activityBonus");
      NetworkController.SP.AddRequest(request, FriendActivityCallback, false, false);
    }

    /// <summary>
    /// Sends the visited friend's id plus one numbered entry per pin. For example, FriendPins [7,
    /// 12] gives pins[0]=7 and pins[1]=12. An empty list sends only the friend id.
    /// </summary>
    public void CollectPinsRequest()
    {
      ParameterCollection request = new ParameterCollection();
      request.Add("module", "Visit");
      request.Add("action", "pins");
      request.Add("friend", Friends.SP.CurrentVisitedFriend.Id);

      for (int i = 0; i < this.FriendPins.Count; i++)
      {
        request.Add("pins[" + i + "]", this.FriendPins[i]);
      }

      NetworkController.SP.AddRequest(request, CollectPinsCallback, false, false);
    }

    public void DeleteFriendRequest(string id)
    {
      ParameterCollection request = new ParameterCollection();
      request.Add("module", "Friends");
      request.Add("action", "delete");
      request.Add("id", id);
      NetworkController.SP.AddRequest(request, FriendOverviewCallback, false, false);
    }

    /// <summary>
    /// Fetches the current activity state without choosing anything. The reply rebuilds
    /// Friends.SP.FriendActivity.
    /// </summary>
    public void FriendActivityRequest()
    {
      ParameterCollection request = new ParameterCollection();
      request.Add("module", "Visit");
      request.Add("action", "activity");
      NetworkController.SP.AddRequest(request, FriendActivityCallback, false, false);
    }

    /// <summary>
    /// The chosen card id goes to the server. The reply replaces the whole reward list, including
    /// each reward's chosen flag.
    /// </summary>
    public void FriendChooseRewardRequest(int id)
    {
      ParameterCollection request = new ParameterCollection();
      request.Add("module", "Visit");
      request.Add("action", "chooseCard");
      request.Add("cardId", id);
      NetworkController.SP.AddRequest(request, FriendActivityCallback, false, false);
    }

    /// <summary>
    /// Plain refresh of the friend lists. If an invite name is still pending, this reply also
    /// triggers the invite popup.
    /// </summary>
    public void FriendOverviewRequest()
    {
      ParameterCollection request = new ParameterCollection();
      request.Add("module", "Friends");
      request.Add("action", "getOverview");
      NetworkController.SP.AddRequest(request, FriendOverviewCallback, false, false);
    }

    /// <summary>
    /// The reply builds Friends.SP.FriendSuggestions and switches to the suggestion menu.
    /// </summary>
    public void GetFriendSuggestionRequest()
    {
      ParameterCollection request = new ParameterCollection();
      request.Add("module", "Friends");
      request.Add("action", "getRandomPlayerList");
      NetworkController.SP.AddRequest(request, GetFriendSuggestionCallback, false, false);
    }

    /// <summary>
    /// The name is kept only for the success popup in FriendOverviewCallback; the server receives
    /// just the id.
    /// </summary>
    public void InviteFriendshipRequest(string id, string name)
    {
      this.inviteName = name;
      ParameterCollection request = new ParameterCollection();
      request.Add("module", "Friends");
      request.Add("action", "invite");
      request.Add("id", id);
      NetworkController.SP.AddRequest(request, FriendOverviewCallback, false, false);
    }

    /// <summary>
    /// Sends the "dismiss" action, and the reply refreshes the lists through
    /// FriendOverviewCallback.
    /// </summary>
    public void RejectFriendshipRequest(string id)
    {
      ParameterCollection request = new ParameterCollection();
      request.Add("module", "Friends");
      request.Add("action", "dismiss");
      request.Add("id", id);
      NetworkController.SP.AddRequest(request, FriendOverviewCallback, false, false);
    }

    /// <summary>
    /// PersonSearchCallback either shows the result window or, when there are no matches, a warning
    /// popup.
    /// </summary>
    public void SearchPersonRequest(string name)
    {
      ParameterCollection request = new ParameterCollection();
      request.Add("module", "Friends");
      request.Add("action", "search");
      request.Add("name", name);
      NetworkController.SP.AddRequest(request, PersonSearchCallback, false, false);
    }

    /// <summary>
    /// Starts the sector swap to a friend's base. If isFight is true, a friend fight request
    /// follows once the friend's sector is built.
    /// </summary>
    public void VisitFriendRequest(string id, bool isFight)
    {
      // The loading screen stays up until VisitFriendCallback finishes rebuilding the sector and
      // hides it.
      MenuController.SP.SectorLoadingScreen.SetActive(true);
      ParameterCollection request = new ParameterCollection();
      request.Add("module", "Visit");
      request.Add("action", "getOverview");
      request.Add("friend", id);
      this.isFight = isFight;
      NetworkController.SP.AddRequest(request, VisitFriendCallback, false, false);
    }

    /// <summary>
    /// Registers the singleton and creates FriendPins, which CollectPinsRequest reads without a
    /// null check.
    /// </summary>
    private void Awake()
    {
      if (SP == null)
      {
        SP = this;
      }

      this.FriendPins = new System.Collections.Generic.List<int>();
    }

    /// <summary>
    /// Reads "playerData" without checking for the key. It then shows the friend list and
    /// activities, hides the list menu, and rebuilds the friend buttons so the new slot appears.
    /// </summary>
    private void BuySlotCallback(IJsonResult response)
    {
      NetworkFunctionsPlayer.SP.UpdatePlayerData(response.ToObject().GetObject("playerData"));
      PlayerDataHUD.SP.FriendList.SetActive(true);
      PlayerDataHUD.SP.FriendListCloseBTN.SetActive(true);
      PlayerDataHUD.SP.FriendActivities.SetActive(true);
      PlayerDataHUD.SP.FriendListMenu.SetActive(false);
      FriendHUD.SP.DestroyFriendObjects();
      FriendHUD.SP.SetFriendButtons();
    }

    /// <summary>
    /// Applies storage and player data, counts friends still open for collection, refreshes the
    /// friends, turns "visitRewards" into resource entries, marks the current visit as fully
    /// collected, and opens the collect-all window.
    /// </summary>
    private void CollectAllPinsCallback(IJsonResult response)
    {
      JsonObject wrapper = response.ToObject();

      if (wrapper.ContainsKey("storageData"))
      {
        NetworkFunctionsPlayer.SP.UpdateStorageData(wrapper.GetObject("storageData"));
      }

      if (wrapper.ContainsKey("playerData"))
      {
        NetworkFunctionsPlayer.SP.UpdatePlayerData(wrapper.GetObject("playerData"));
      }

      // Counts friends whose PlayerActivity is false. For example, three friends with two still
      // false gives activities = 2.
      int activities = 0;
      System.Collections.Generic.List<string> ids = new System.Collections.Generic.List<string>(Friends.SP.PlayerFriends.Keys);

      for (int i = 0; i < ids.Count; i++)
      {
        if (Friends.SP.PlayerFriends[ids[i]].PlayerActivity == false)
        {
          activities++;
        }
      }

      // This must come after the count. UpdateFriendsData clears and refills PlayerFriends, so the
      // count is taken from the data as it stood before this reply.
      if (wrapper.ContainsKey("friends"))
      {
        UpdateFriendsData(wrapper);
      }

      // "visitRewards" is read without a ContainsKey guard, unlike the optional blocks above.
      JsonArray rArray = wrapper.GetObject("visitRewards").GetArray("resources");

      System.Collections.Generic.List<ResourceCheck.ResourceCostsData> resources = new System.Collections.Generic.List<ResourceCheck.ResourceCostsData>();

      for (int i = 0; i < rArray.Count; i++)
      {
        JsonObject item = (JsonObject)rArray[i];
        ResourceCheck.ResourceCostsData resource = new ResourceCheck.ResourceCostsData { Resource = (GameResources.RessourceTyp)item.GetInt("resource").Value, Amount = item.GetInt("amount").Value };

        // Each rewarded resource also advances collectResource quests by its amount, with the
        // resource id as the single filter value.
        QuestController.SP.CheckQuestStates(
          item.GetInt("amount").Value,
          StoryQuests.QuestTaskType.collectResource,
          new System.Collections.Generic.List<int> { item.GetInt("resource").Value });

        resources.Add(resource);
      }

      // The visited friend's data is read, both pin counters are set to 10, and it is assigned
      // back, so the visit counts as fully collected.
      Friends.FriendData friendData = Friends.SP.CurrentVisitedFriend;
      friendData.PinMax = 10;
      friendData.PinDone = 10;
      Friends.SP.CurrentVisitedFriend = friendData;

      // The score comes from visitRewards, and activities is the count taken before the friend
      // data was refreshed.
      CollectAllRewardWindow.SP.Init(wrapper.GetObject("visitRewards").GetInt("score").Value, resources, activities);
      MenuController.SP.SwitchMenuState(MenuController.MenuStates.collectAllPins);
    }

    /// <summary>
    /// Applies storage and friend updates, takes the new pin counts from "sectorPins", rebuilds the
    /// list of open pins, and ends the visit with quest, achievement and popup steps when no pins
    /// remain.
    /// </summary>
    private void CollectPinsCallback(IJsonResult response)
    {
      JsonObject wrapper = response.ToObject();

      if (wrapper.ContainsKey("storageData"))
      {
        NetworkFunctionsPlayer.SP.UpdateStorageData(wrapper.GetObject("storageData"));
      }

      if (wrapper.ContainsKey("friends"))
      {
        UpdateFriendsData(wrapper);
      }

      Friends.FriendData friendData = Friends.SP.CurrentVisitedFriend;
      friendData.PinMax = wrapper.GetObject("sectorPins").GetInt("amount").Value;
      friendData.PinDone = wrapper.GetObject("sectorPins").GetInt("done").Value;
      Friends.SP.CurrentVisitedFriend = friendData;

      // Clears both the ids already sent and the open-pin table, so only the server's reply fills
      // them again.
      this.FriendPins.Clear();
      Friends.SP.FriendPins.Clear();

      JsonArray pArray = wrapper.GetObject("sectorPins").GetArray("pins");

      for (int i = 0; i < pArray.Count; i++)
      {
        JsonObject item = (JsonObject)pArray[i];

        // Only pins not yet done are kept, keyed by their id. Amount is read from the "level"
        // field here, while VisitFriendCallback reads it from "amount".
        if (item.GetBool("done").Value == false)
        {
          Friends.PinData pin = new Friends.PinData { Id = item.GetInt("id").Value, BuildingId = item.GetString("building"), Resource = (GameResources.RessourceTyp)item.GetInt("resource").Value, Amount = item.GetInt("level").Value };
          Friends.SP.FriendPins.Add(pin.Id, pin);
        }
      }

      // With no open pins left, every pin object in BuildingController.SP.SectorFriendPins is
      // destroyed. The list itself is not cleared here.
      if (Friends.SP.FriendPins.Count == 0)
      {
        for (int i = 0; i < BuildingController.SP.SectorFriendPins.Count; i++)
        {
          Destroy(BuildingController.SP.SectorFriendPins[i]);
        }
      }

      NetworkFunctionsPlayer.SP.PlayerHUD();

      PlayerDataHUD.SP.FriendListCloseBTN.SetActive(false);
      PlayerDataHUD.SP.FriendList.SetActive(false);
      PlayerDataHUD.SP.FriendListMenu.SetActive(true);
      PlayerDataHUD.SP.FriendInfo.SetActive(true);
      PlayerDataHUD.SP.FriendListCloseBTN.SetActive(false);

      // Reaching zero open pins counts one friend visit for quests and one symbol collection for
      // achievements. The popup buttons call Friends.SP.GoBack or Friends.SP.NextFriend by method
      // name.
      if (Friends.SP.FriendPins.Count == 0)
      {
        QuestController.SP.CheckQuestStates(1, StoryQuests.QuestTaskType.visitFriends, new System.Collections.Generic.List<int>());
        AchievmentController.SP.CheckAchievementStates(1, Achievements.AchievementType.collectFriendSymbols);
        PopupManager.NewPopup(
          Translation.SP.GetTranslation("ALL_PINS_CLICKED_INFO"),
          Translation.SP.GetTranslation("ALL_PINS_CLICKED_HEADLINE"),
          new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_BACK"), Friends.SP, "GoBack"),
          new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_NEXT_FRIEND"), Friends.SP, "NextFriend"));
      }
    }

    /// <summary>
    /// Rebuilds Friends.SP.FriendActivity from the reply and reinitialises FriendActivityWindow.
    /// Any of the three activity requests can trigger it.
    /// </summary>
    private void FriendActivityCallback(IJsonResult response)
    {
      JsonObject wrapper = response.ToObject();

      if (wrapper.ContainsKey("storageData"))
      {
        NetworkFunctionsPlayer.SP.UpdateStorageData(wrapper.GetObject("storageData"));
      }

      if (wrapper.ContainsKey("playerData"))
      {
        NetworkFunctionsPlayer.SP.UpdatePlayerData(wrapper.GetObject("playerData"));
      }

      // The old activity data is replaced before parsing starts and replaced again once the new
      // object is complete.
      Friends.SP.FriendActivity = new Friends.FriendActivityData();

      Friends.FriendActivityData fActivity = new Friends.FriendActivityData();
      fActivity.Stars = wrapper.GetObject("friendActivity").GetInt("stars").Value;
      fActivity.PayCoins = wrapper.GetObject("friendActivity").GetBool("onlyForCoins").Value;
      // "coinsPriceNextCard" sits at the top level of the reply, not inside "friendActivity".
      fActivity.CoinsPrice = wrapper.GetInt("coinsPriceNextCard").Value;
      JsonArray fArray = wrapper.GetObject("friendActivity").GetArray("rewards");
      fActivity.Reward = new System.Collections.Generic.List<Friends.ActivityRewardData>();

      for (int i = 0; i < fArray.Count; i++)
      {
        JsonObject item = (JsonObject)fArray[i];
        Friends.ActivityRewardData activityReward = new Friends.ActivityRewardData();
        activityReward.Id = item.GetInt("id").Value;
        activityReward.Type = (Friends.RewardTypes)item.GetInt("type").Value;
        activityReward.Resource = (GameResources.RessourceTyp)item.GetInt("resource").Value;
        activityReward.Amount = item.GetInt("amount").Value;
        // The server's "chosen" flag is copied as-is into the Choosen field.
        activityReward.Choosen = item.GetBool("chosen").Value;
        fActivity.Reward.Add(activityReward);
      }

      Friends.SP.FriendActivity = fActivity;
      FriendActivityWindow.SP.Init();
    }

    /// <summary>
    /// The friend lists are refreshed first. If an invite is pending, one friendInvites quest step
    /// is counted and the name is put into the translated success text at the ##Name## placeholder.
    /// </summary>
    private void FriendOverviewCallback(IJsonResult response)
    {
      JsonObject wrapper = response.ToObject();

      UpdateFriendsData(wrapper);

      if (this.inviteName.Length > 0)
      {
        QuestController.SP.CheckQuestStates(1, StoryQuests.QuestTaskType.friendInvites, new System.Collections.Generic.List<int>());
        string message = Translation.SP.GetTranslation("SUCCESFUL_INVITED_INFO");
        message = message.Replace("##Name##", this.inviteName);
        PopupManager.NewPopup(message, Translation.SP.GetTranslation("SUCCESFUL_INVITED_HEADLINE"), Translation.SP.GetTranslation("BUTTON_OK"));
        this.inviteName = string.Empty;
      }
    }

    /// <summary>
    /// Rebuilds the suggestion list from "players", skipping the current player's own id, then
    /// updates the suggestion view and switches menus.
    /// </summary>
    private void GetFriendSuggestionCallback(IJsonResult response)
    {
      JsonObject wrapper = response.ToObject();
      Friends.SP.FriendSuggestions = new System.Collections.Generic.List<Friends.PlayerSearchData>();
      JsonArray sArray = wrapper.GetArray("players");

      for (int i = 0; i < sArray.Count; i++)
      {
        JsonObject item = (JsonObject)sArray[i];

        if (!item.GetString("id").Equals(Player.SP.CurrentPlayerData.Id))
        {
          Friends.PlayerSearchData data = new Friends.PlayerSearchData();

          data.Id = item.GetString("id");
          data.Name = item.GetString("name");
          data.Level = item.GetInt("level").Value;

          // The numeric flags map 1 to true and any other value to false.
          if (item.GetInt("invites").Value == 1)
          {
            data.AllowFriendInvites = true;
          }
          else
          {
            data.AllowFriendInvites = false;
          }

          if (item.GetInt("messages").Value == 1)
          {
            data.AllowMessagesFromAll = true;
          }
          else
          {
            data.AllowMessagesFromAll = false;
          }

          // The sense is inverted here: "friendlist" equal to 1 means there is room. For example,
          // 0 gives FriendListFull = true.
          if (item.GetInt("friendlist").Value == 1)
          {
            data.FriendListFull = false;
          }
          else
          {
            data.FriendListFull = true;
          }

          Friends.SP.FriendSuggestions.Add(data);
        }
      }

      FriendSuggestion.SP.UpdateItems();
      MenuController.SP.SwitchMenuState(MenuController.MenuStates.friendSuggestion);
    }

    /// <summary>
    /// Clears and refills Friends.SP.PlayerSearch. Unlike suggestions, this list does not filter
    /// out the current player.
    /// </summary>
    private void PersonSearchCallback(IJsonResult response)
    {
      JsonObject wrapper = response.ToObject();
      JsonArray sArray = wrapper.GetArray("searchResult");
      Friends.SP.PlayerSearch.Clear();

      for (int i = 0; i < sArray.Count; i++)
      {
        JsonObject item = (JsonObject)sArray[i];

        Friends.PlayerSearchData data = new Friends.PlayerSearchData();

        data.Id = item.GetString("id");
        data.Name = item.GetString("name");
        data.Level = item.GetInt("level").Value;

        if (item.GetInt("invites").Value == 1)
        {
          data.AllowFriendInvites = true;
        }
        else
        {
          data.AllowFriendInvites = false;
        }

        if (item.GetInt("messages").Value == 1)
        {
          data.AllowMessagesFromAll = true;
        }
        else
        {
          data.AllowMessagesFromAll = false;
        }

        if (item.GetInt("friendlist").Value == 1)
        {
          data.FriendListFull = false;
        }
        else
        {
          data.FriendListFull = true;
        }

        Friends.SP.PlayerSearch.Add(data);
      }

      // An empty result shows the translated ERROR_CODE_3 warning popup instead of switching
      // menus.
      if (Friends.SP.PlayerSearch.Count > 0)
      {
        ResultWindow.SP.Init();
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.searchResult);
      }
      else
      {
        PopupManager.NewPopup(
          Translation.SP.GetTranslation("ERROR_CODE_3"),
          Translation.SP.GetTranslation("WARNING"),
          Translation.SP.GetTranslation("BUTTON_OK"));
      }
    }

    /// <summary>
    /// Each block is applied only when its key is present, so a partial reply leaves the other
    /// lists unchanged. UI follow-up depends on the active scene.
    /// </summary>
    private void UpdateFriendsData(JsonObject table)
    {
      // Updates the invite counter in the player data and redraws the player HUD.
      if (table.ContainsKey("incomingFriends"))
      {
        Player.PlayerData pData = Player.SP.CurrentPlayerData;
        pData.PlayerInteraction.CurrentInvites = table.GetInt("incomingFriends").Value;
        Player.SP.CurrentPlayerData = pData;
        NetworkFunctionsPlayer.SP.PlayerHUD();
      }

      // Reset before the loop so the flag reflects only this reply. If "friends" is absent, the
      // flag stays false even though PlayerFriends is left unchanged.
      Friends.SP.CollectablePinsAvailable = false;

      if (table.ContainsKey("friends"))
      {
        JsonArray fArray = table.GetArray("friends");
        // PlayerFriends is keyed by friend id and rebuilt from scratch, so friends missing from
        // the reply disappear.
        Friends.SP.PlayerFriends.Clear();
        for (int i = 0; i < fArray.Count; i++)
        {
          JsonObject item = (JsonObject)fArray[i];
          Friends.FriendData data = new Friends.FriendData();

          data.Id = item.GetString("id");
          data.Name = item.GetString("name");
          data.Level = item.GetInt("level").Value;
          data.League = item.GetInt("league").Value;
          data.AvatarId = item.GetInt("avatar").Value;
          data.SlotRelease = item.GetInt("deleted").Value;
          // The "activity" object gives two summary flags for the friend side and the player side.
          // "activityList" gives the per-visit history, each entry with an integer time.
          data.FriendActivity = item.GetObject("activity").GetBool("friend").Value;
          data.PlayerActivity = item.GetObject("activity").GetBool("player").Value;
          data.Activities = new System.Collections.Generic.List<Friends.ActivityData>();
          JsonArray aArray = item.GetArray("activityList");

          for (int j = 0; j < aArray.Count; j++)
          {
            JsonObject activity = (JsonObject)aArray[j];
            Friends.ActivityData activityData = new Friends.ActivityData();
            activityData.FriendActivity = activity.GetBool("friendVisited").Value;
            activityData.PlayerActivity = activity.GetBool("playerVisited").Value;
            activityData.Date = activity.GetInt("time").Value;
            data.Activities.Add(activityData);
          }

          // The flag becomes true as soon as one friend has PlayerActivity false. For example,
          // flags [true, false, true] set it at the second friend.
          if (data.PlayerActivity == false && Friends.SP.CollectablePinsAvailable == false)
          {
            Friends.SP.CollectablePinsAvailable = true;
          }

          Friends.SP.PlayerFriends.Add(data.Id, data);
        }
      }

      // "friendInvites" fills PlayerInvites and "friendRequests" fills PlayerRequests. Each list
      // is cleared only when its own key is present.
      if (table.ContainsKey("friendInvites"))
      {
        JsonArray fArray = table.GetArray("friendInvites");
        Friends.SP.PlayerInvites.Clear();

        for (int i = 0; i < fArray.Count; i++)
        {
          JsonObject item = (JsonObject)fArray[i];
          Friends.FriendData data = new Friends.FriendData();

          data.Id = item.GetString("id");
          data.Name = item.GetString("name");
          data.Level = item.GetInt("level").Value;
          data.AvatarId = item.GetInt("avatar").Value;
          Friends.SP.PlayerInvites.Add(data);
        }
      }

      if (table.ContainsKey("friendRequests"))
      {
        JsonArray fArray = table.GetArray("friendRequests");
        Friends.SP.PlayerRequests.Clear();

        for (int i = 0; i < fArray.Count; i++)
        {
          JsonObject item = (JsonObject)fArray[i];
          Friends.FriendData data = new Friends.FriendData();

          data.Id = item.GetString("id");
          data.Name = item.GetString("name");
          data.Level = item.GetInt("level").Value;
          data.AvatarId = item.GetInt("avatar").Value;
          Friends.SP.PlayerRequests.Add(data);
        }
      }

      // In build index 0 this only advances Loader.SP.LoadPhase to 4 and skips all UI work, so
      // OpenFriendList and ShowInvites are neither applied nor reset there.
      if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 0)
      {
        Loader.SP.LoadPhase = 4;
      }
      else
      {
        if (this.OpenFriendList)
        {
          PlayerDataHUD.SP.FriendList.SetActive(true);
          PlayerDataHUD.SP.FriendActivities.SetActive(true);
          PlayerDataHUD.SP.FriendListMenu.SetActive(false);
          PlayerDataHUD.SP.FriendListCloseBTN.SetActive(true);
          FriendHUD.SP.DestroyFriendObjects();
          FriendHUD.SP.SetFriendButtons();
        }

        if (this.ShowInvites)
        {
          InvitesOverview.SP.Init();
          MenuController.SP.SwitchMenuState(MenuController.MenuStates.inviteInfo);
          this.ShowInvites = false;
        }
      }
    }

    /// <summary>
    /// Replaces the player's own sector with the friend's. It tears down the current buildings and
    /// obstacles, stores the visited friend and the open pins, loads the friend's sector data, and
    /// then restores the HUD and camera.
    /// </summary>
    private void VisitFriendCallback(IJsonResult response)
    {
      JsonObject wrapper = response.ToObject();

      if (MenuController.SP.InfoDisplays != null)
      {
        Destroy(MenuController.SP.InfoDisplays);
      }

      CitizenSpawnController.SP.Deactivate();

      Friends.FriendData data = new Friends.FriendData();

      data.Id = wrapper.GetObject("friendData").GetString("id");
      data.Name = wrapper.GetObject("friendData").GetString("name");
      data.Level = wrapper.GetObject("friendData").GetInt("level").Value;
      data.League = wrapper.GetObject("friendData").GetInt("league").Value;
      data.AvatarId = wrapper.GetObject("friendData").GetInt("avatar").Value;

      data.PinMax = wrapper.GetObject("sectorPins").GetInt("amount").Value;
      data.PinDone = wrapper.GetObject("sectorPins").GetInt("done").Value;

      // Later pin requests read the friend id and pin counters from this stored visit.
      Friends.SP.CurrentVisitedFriend = data;

      // A fresh list replaces the sent pin ids, while the open-pin table is cleared and refilled
      // below.
      this.FriendPins = new System.Collections.Generic.List<int>();
      Friends.SP.FriendPins.Clear();

      JsonArray pArray = wrapper.GetObject("sectorPins").GetArray("pins");

      for (int i = 0; i < pArray.Count; i++)
      {
        JsonObject item = (JsonObject)pArray[i];

        if (item.GetBool("done").Value == false)
        {
          Friends.PinData pin = new Friends.PinData { Id = item.GetInt("id").Value, BuildingId = item.GetString("building"), Resource = (GameResources.RessourceTyp)item.GetInt("resource").Value, Amount = item.GetInt("amount").Value };
          Friends.SP.FriendPins.Add(pin.Id, pin);
        }
      }

      // Each building's info display timer is removed before its game object is destroyed. The
      // dictionary is cleared only after the loop, so it is not modified during the enumeration.
      foreach (System.Collections.Generic.KeyValuePair<string, Building.BuildingData> entry in Building.SP.SectorBuildings)
      {
        entry.Value.Building.gameObject.GetComponent<AbstractBuilding>().DestroyInfoDisplayTime();
        Destroy(entry.Value.Building.gameObject);
      }

      Building.SP.SectorBuildings.Clear();
      // The current building selection is reset to an empty value so it no longer points at a
      // destroyed building.
      Building.SP.CurrentBuilding = new Building.BuildingData();

      foreach (System.Collections.Generic.KeyValuePair<string, Obstacle.ObstacleData> entry in Obstacle.SP.SectorObstacles)
      {
        entry.Value.Obstacle.gameObject.GetComponent<AbstractObstacles>().DestroyInfoDisplayTime();
        Destroy(entry.Value.Obstacle.gameObject);
      }

      Obstacle.SP.SectorObstacles.Clear();
      NetworkFunctionsPlayer.SP.UpdateSectorData(wrapper.GetObject("sectorData"));
      // All queued time events are cleared before the friend's buildings are created, and the
      // player is marked as visiting before the sector and building data are rebuilt.
      TimerController.TimeEvents.Clear();
      Player.PlayerData playerData = Player.SP.CurrentPlayerData;
      playerData.PlayerInteraction.IsVisitFriend = true;
      Player.SP.CurrentPlayerData = playerData;
      // The order matters: sector data is applied and the sector is initialised first, then the
      // buildings are loaded from the data and placed, then the obstacles from "blocks" are loaded
      // and placed.
      Sector.SP.InitData();
      NetworkFunctionsBuildings.SP.UpdateAllBuildings(wrapper.GetObject("sectorData"));
      BuildingController.SP.UpdateAllBuildings();
      NetworkFunctionsObstacle.SP.UpdateObstacleData(wrapper.GetObject("sectorData").GetArray("blocks"));
      ObstacleController.SP.UpdateAllObstacles();
      NetworkFunctionsPlayer.SP.PlayerHUD();
      PlayerDataHUD.SP.FriendListCloseBTN.SetActive(false);
      PlayerDataHUD.SP.FriendList.SetActive(false);
      PlayerDataHUD.SP.FriendListMenu.SetActive(true);
      PlayerDataHUD.SP.FriendInfo.SetActive(true);
      PlayerDataHUD.SP.FriendListCloseBTN.SetActive(false);

      // The fight request is sent only after the friend's sector is fully built.
      if (this.isFight)
      {
        NetworkFunctionsFightingUnits.SP.StartFriendFightRequest();
      }

      // The camera is recentred on the sector, then the loading screen opened in
      // VisitFriendRequest is hidden.
      CameraController.Instance.CenterCamera(new UnityEngine.Vector3(25, 0, 25), 1.0f);
      MenuController.SP.SectorLoadingScreen.SetActive(false);
    }
}
