/*
 * Handles the client's player-related server traffic. Each public request method fills a
 * ParameterCollection with a module, an action and arguments, then queues it on
 * NetworkController.SP together with a callback. The callbacks parse the JSON reply into shared
 * singletons such as Player.SP, Storage.SP, Sector.SP, Fight.SP and Translation.SP. At startup,
 * TranslationCallback triggers GetVersionRequest, whose callback picks a login or register
 * request, and StartCallback then fills the session, player, sector, storage and tutorial data and
 * advances the loader phase. UpdatePlayerData is the common target for player records from several
 * callbacks and raises PlayerDataUpdate through PlayerHUD. The private flags buyFight, showPopUp
 * and isDeviceLogin carry intent from a request to its callback, so they are set before the
 * request is queued.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using UnityEngine.SceneManagement;
using UnityEngine;
using Assets;

/// <summary>
/// The Networkfunction regarding the Player data
/// </summary>
public class NetworkFunctionsPlayer : MonoBehaviour
{
    /// <summary>
    /// Event that invokes the HUDs update of player data
    /// </summary>
    public event EventHandler PlayerDataUpdate;

    /// <summary>
    /// Event that invokes the translation update
    /// </summary>
    public event EventHandler TranslationsUpdate;

    /// <summary>
    /// Gets or sets a value indicating whether the fight end popups should be shown
    /// </summary>
    public bool IsFightEnd { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether there is a unread sector news message
    /// </summary>
    public bool NewGameNews { get; set; }

    /// <summary>		
    /// Gets or sets the instance of the script		
    /// </summary>		
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static NetworkFunctionsPlayer SP;

    /// <summary>
    /// Bool value if buy fight has been confirmed
    /// </summary>
    private bool buyFight;

    /// <summary>
    /// Bool value if request is device login
    /// </summary>
    private bool isDeviceLogin;

    /// <summary>
    /// Bool value if poup menu should opened
    /// </summary>
    private bool showPopUp;

    /// <summary>
    /// Requests the avatar data
    /// </summary>
    /// <param name="avatarId"> the avatar id</param>
    public void AvatarRequest(int avatarId)
    {
        // The reply goes to SettingsCallback, which only refreshes the player record from
        // "playerData". The new avatar therefore reaches the client through UpdatePlayerData
        // reading the "avatar" field, not through any avatar-specific handling.
        ParameterCollection parameterCollection = new ParameterCollection();
        parameterCollection.Add("module", "Player");
        parameterCollection.Add("action", "avatar");
        parameterCollection.Add("avatarId", avatarId);

        NetworkController.SP.AddRequest(parameterCollection, SettingsCallback, false, false);
    }

    /// <summary>
    /// Requests the fight buying
    /// </summary>
    public void BuyFightRequest()
    {
        // The buy-next-fight purchase is answered with a full player record, so the fight
        // counters, prices and timer are rebuilt by UpdatePlayerData in PlayerDataCallback.
        ParameterCollection parameterCollection = new ParameterCollection();
        parameterCollection.Add("module", "Fight");
        parameterCollection.Add("action", "buyNextFight");
        // Set before queuing so that PlayerDataCallback opens BuyFightWindow's selection step when
        // the reply arrives. The flag is cleared by whichever PlayerDataCallback runs next,
        // including one belonging to another request that uses the same callback.
        this.buyFight = true;

        NetworkController.SP.AddRequest(parameterCollection, this.PlayerDataCallback, false, false);
    }

    /// <summary>
    /// Requests the max fights buying
    /// </summary>
    public void BuyMaxFightRequest()
    {
        ParameterCollection parameterCollection = new ParameterCollection();
        parameterCollection.Add("module", "Fight");
        parameterCollection.Add("action", "buyMaxFight");
        // Uses the same flag as the single-fight purchase, so PlayerDataCallback handles both
        // purchases identically.
        this.buyFight = true;

        NetworkController.SP.AddRequest(parameterCollection, this.PlayerDataCallback, false, false);
    }

    /// <summary>
    /// Requests the change of player name
    /// </summary>
    /// <param name="playerName">new player name</param>
    public void ChangePlayerNameRequest(string playerName)
    {
        ParameterCollection parameterCollection = new ParameterCollection();
        parameterCollection.Add("module", "Player");
        parameterCollection.Add("action", "changeName");
        parameterCollection.Add("name", playerName);
        // Makes PlayerDataCallback show the name-change confirmation and run the changeName quest
        // check. The flag is reset after that callback, whatever the reply contains.
        this.showPopUp = true;

        NetworkController.SP.AddRequest(parameterCollection, this.PlayerDataCallback, false, false);
    }

    /// <summary>
    /// Requests the account data
    /// </summary>
    /// <param name="userName">the players user name</param>
    /// <param name="password">the players password</param>
    public void CheckAccountRequest(string userName, string password)
    {
        // Sends the same module, action and parameters as PasswordLoginRequest. Only the callback
        // differs: CheckAccount shows a warning or switches the settings window to the existing
        // account, instead of starting a session through StartCallback.
        ParameterCollection parameterCollection = new ParameterCollection();
        parameterCollection.Add("module", "Player");
        parameterCollection.Add("action", "loginWithUsernameAndPassword");
        parameterCollection.Add("username", userName);
        parameterCollection.Add("password", password);

        // The offset string comes from GetCurrentTimeZone, for example "+1:00" or "-3:30".
        parameterCollection.Add("timezone", this.GetCurrentTimeZone());

        parameterCollection.Add("version", Player.SP.Version);
        parameterCollection.Add("language", Application.systemLanguage);

        // CheckAccount treats the presence of a "status" key in the reply as a failed check.
        NetworkController.SP.AddRequest(parameterCollection, CheckAccount, false, false);
    }

    /// <summary>
    /// Callback method that handles the version byte response
    /// </summary>
    /// <param name="response">the response from sever</param>
    public void CheckVersionCallback(IJsonResult response)
    {
        // The reply must carry a boolean "success"; its value decides between continuing to a
        // login and showing the update menu.
        JsonObject json = response.ToObject();

        // Check result.
        if (json.GetBool("success").Value)
        {
            // On a live server, a password login needs both a stored user name and a stored
            // password. If either is empty, the client falls back to the device login.
            if (Player.SP.IsLiveServer)
            {
                if (Player.SP.UserName.Length > 0 && Player.SP.Password.Length > 0)
                {
                    this.PasswordLoginRequest(Player.SP.UserName, Player.SP.Password);
                }
                else
                {
                    this.DeviceLoginRequest();
                }
            }
            else
            {
                // On other servers, LoginWindow's register choice takes precedence. Otherwise a
                // non-empty user name alone is enough for LoginRequest, even when the password is
                // empty.
                if (!LoginWindow.SP.Register)
                {
                    if (Player.SP.UserName.Length > 0)
                    {
                        this.LoginRequest(Player.SP.UserName, Player.SP.Password);
                    }
                    else
                    {
                        this.DeviceLoginRequest();
                    }
                }
                else
                {
                    // The stored user name and password are sent as the new account's name and
                    // password; the reply goes to StartCallback like a login.
                    this.RegisterRequest(Player.SP.UserName, Player.SP.Password);                
                }
            }       
        }
        else
        {
            // A false success value stops the startup chain here: no login request is sent and the
            // menu switches to the update state.
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.gameUpdate);
        }
    }

    /// <summary>
    /// Requests the device login
    /// </summary>
    public void DeviceLoginRequest()
    {
        ParameterCollection parameterCollection = new ParameterCollection();
        parameterCollection.Add("module", "Player");
        parameterCollection.Add("action", "loginDevice");

        // The device identifier is obtained with a fixed salt argument and sent as deviceId
        // alongside device model, OS and language.
        string deviceId = UniqueIdentifier.Instance.GetUniqueDeviceIdentifier(true, "DEVICE_ID_SALT_PLACEHOLDER");
        parameterCollection.Add("deviceId", deviceId);
        
        parameterCollection.Add("timezone", this.GetCurrentTimeZone());
        parameterCollection.Add("version", Player.SP.Version);

        parameterCollection.Add("device", SystemInfo.deviceModel);
        parameterCollection.Add("os", SystemInfo.operatingSystem);

        parameterCollection.Add("lang", Application.systemLanguage);

        // Set so that StartCallback stores the resulting player name in PlayerPrefs under the
        // prefixed "DeviceUserName" key. StartCallback clears it after a successful login.
        this.isDeviceLogin = true;
        NetworkController.SP.AddRequest(parameterCollection, this.StartCallback, false, false);
    }

    /// <summary>
    /// Callback method that handles the error requests response
    /// </summary>
    /// <param name="response">the call response</param>
    public void ErrorCallback(IJsonResult response)
    {
        // The reply content is ignored; any answer to an error report restarts the app through
        // NetworkController.
        NetworkController.SP.RestartAppAfterError();
    }

    /// <summary>
    /// Requests all spells data
    /// </summary>
    public void GetAllSpellsDataRequest()
    {
        // parameters for the server call
        ParameterCollection parameterCollection = new ParameterCollection();
        parameterCollection.Add("module", "Spells");
        parameterCollection.Add("action", "getSpells");

        // SpellsDataCallback handles the reply differently in the scene with build index 0 and in
        // other scenes.
        NetworkController.SP.AddRequest(parameterCollection, this.SpellsDataCallback, false, false);
    }

    /// <summary>
    /// Requests all units data
    /// </summary>
    public void GetAllUnitsDataRequest()
    {
        // parameters for the server call
        ParameterCollection parameterCollection = new ParameterCollection();
        parameterCollection.Add("module", "Units");
        parameterCollection.Add("action", "getAvailableUnits");

        // UnitsDataCallback only advances the loader in the build-index-0 scene; elsewhere it
        // chains GetAllSpellsDataRequest, so an in-game units refresh also refreshes spells.
        NetworkController.SP.AddRequest(parameterCollection, this.UnitsDataCallback, false, false);
    }

    /// <summary>
    /// Request the player data
    /// </summary>
    public void GetPlayerDataRequest()
    {
        // parameters for the server call
        ParameterCollection parameterCollection = new ParameterCollection();
        parameterCollection.Add("module", "Player");
        parameterCollection.Add("action", "getData");

        // The plain refresh shares PlayerDataCallback with the purchase and rename requests, so a
        // pending buyFight or showPopUp flag is consumed by this reply as well.
        NetworkController.SP.AddRequest(parameterCollection, this.PlayerDataCallback, false, false);
    }

    /// <summary>
    /// Requests the version
    /// </summary>
    public void GetVersionRequest()
    {
        // parameters for the server call
        ParameterCollection parameterCollection = new ParameterCollection();
        parameterCollection.Add("module", "Player");
        parameterCollection.Add("action", "checkVersion");
        // The client version is sent so the server can answer with "success", which
        // CheckVersionCallback reads to continue the startup chain.
        parameterCollection.Add("version", Player.SP.Version);

        NetworkController.SP.AddRequest(parameterCollection, this.CheckVersionCallback, false, false);
    }

    /// <summary>
    /// Requests the help data
    /// </summary>
    public void HelpConfigRequest()
    {
        ParameterCollection parameterCollection = new ParameterCollection();
        parameterCollection.Add("module", "Game");
        parameterCollection.Add("action", "getTipsAndTricksConfig");

        // HelpConfigCallback keeps only tips whose minimum level is below 151 and then advances
        // the loader phase.
        NetworkController.SP.AddRequest(parameterCollection, this.HelpConfigCallback, false, false);
    }

    /// <summary>
    /// Requests the level up config
    /// </summary>
    public void LevelUpConfigRequest()
    {
        // parameters for the server call
        ParameterCollection parameterCollection = new ParameterCollection();
        parameterCollection.Add("module", "Game");
        parameterCollection.Add("action", "getLevelRewardConfig");

        // LevelUpCallback rebuilds LevelUpConfig.SP.LevelUp completely from the reply.
        NetworkController.SP.AddRequest(parameterCollection, this.LevelUpCallback, false, false);
    }

    /// <summary>
    /// the login request
    /// </summary>
    /// <param name="name">player name</param>
    /// <param name="password">player password</param>
    public void LoginRequest(string name, string password)
    {
        // parameters for the server call
        ParameterCollection parameterCollection = new ParameterCollection();
        // Unlike PasswordLoginRequest, this login sends "name" rather than "username" and no time
        // zone; the reply also goes to StartCallback.
        parameterCollection.Add("module", "Player");
        parameterCollection.Add("action", "login");
        parameterCollection.Add("name", name);
        parameterCollection.Add("password", password);
        parameterCollection.Add("language", Application.systemLanguage);
        parameterCollection.Add("version", Player.SP.Version);

        NetworkController.SP.AddRequest(parameterCollection, this.StartCallback, false, false);
    }

    /// <summary>
    /// Requests the password login.
    /// </summary>
    /// <param name="userName">the players user name</param>
    /// <param name="password">the players password</param>
    public void PasswordLoginRequest(string userName, string password)
    {
        // Sends the time zone as well, and hands the reply to StartCallback, so a successful
        // answer starts the full session setup.
        ParameterCollection parameterCollection = new ParameterCollection();

        parameterCollection.Add("module", "Player");
        parameterCollection.Add("action", "loginWithUsernameAndPassword");

        parameterCollection.Add("username", userName);
        parameterCollection.Add("password", password);

        parameterCollection.Add("timezone", this.GetCurrentTimeZone());

        parameterCollection.Add("version", Player.SP.Version);
        parameterCollection.Add("language", Application.systemLanguage);

        NetworkController.SP.AddRequest(parameterCollection, this.StartCallback, false, false);
    }

    /// <summary>
    /// Callback method that handles the player data response
    /// </summary>
    /// <param name="response">the json response object</param>
    public void PlayerDataCallback(IJsonResult response)
    {
        // covert the data
        JsonObject json = response.ToObject();

        // The player record is applied first, so the buy-fight window and the rename popup below
        // see the updated counters and name.
        this.UpdatePlayerData(json.GetObject("playerData"));

        if (this.buyFight)
        {
            // Reached only when a fight purchase set the flag.
            BuyFightWindow.SP.SelectAction();
        }

        if (this.showPopUp)
        {
            // Confirmation of a name change; the texts come from Translation, so translations must
            // already be loaded.
            PopupManager.NewPopup(Translation.SP.GetTranslation("CHANGE_NAME_SUCCESSFUL"), Translation.SP.GetTranslation("CHANGE_NAME_HEADLINE"), Translation.SP.GetTranslation("BUTTON_OK"));
            List<int> currentTaskNumberList = new List<int>();
            // A fresh empty list is passed on each call, so no task numbers carry over between
            // checks.
            QuestController.SP.CheckQuestStates(1, StoryQuests.QuestTaskType.changeName, currentTaskNumberList);
        }

        // Both flags are reset after every run of this callback, so each flag affects at most one
        // reply.
        this.buyFight = false;
        this.showPopUp = false;
    }

    /// <summary>
    /// Invokes event to update the player hud
    /// </summary>
    public void PlayerHUD()
    {
        // The null check avoids an exception when no HUD has subscribed; listeners receive a null
        // sender and empty arguments.
        if (this.PlayerDataUpdate != null)
        {
            this.PlayerDataUpdate.Invoke(null, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Requests the register
    /// </summary>
    /// <param name="name">the name</param>
    /// <param name="password">the password</param>
    public void RegisterRequest(string name, string password)
    {
        // parameters for the server call
        ParameterCollection parameterCollection = new ParameterCollection();
        parameterCollection.Add("module", "Player");
        parameterCollection.Add("action", "register");
        parameterCollection.Add("name", name);
        parameterCollection.Add("password", password);
        // Same value as Application.systemLanguage in the other requests, written with its full
        // namespace.
        parameterCollection.Add("language", UnityEngine.Application.systemLanguage);
        parameterCollection.Add("version", Player.SP.Version);

        NetworkController.SP.AddRequest(parameterCollection, this.StartCallback, false, false);
    }

    /// <summary>
    /// Request the tutorial step saving
    /// </summary>
    /// <param name="step">the tutorial step</param>
    public void SaveTutorialStep(int step)
    {
        // parameters for the server call
        ParameterCollection parameterCollection = new ParameterCollection();
        parameterCollection.Add("module", "Tutorial");
        parameterCollection.Add("action", "saveTutorialStep");
        parameterCollection.Add("step", step);

        // SaveTutorialStepCallback refreshes the player record and then starts the next tutorial
        // step.
        NetworkController.SP.AddRequest(parameterCollection, this.SaveTutorialStepCallback, false, false);
    }

    /// <summary>
    /// Callback that handles the tutorial step saving
    /// </summary>
    /// <param name="response">the response from sever</param>
    public void SaveTutorialStepCallback(IJsonResult response)
    {
        JsonObject json = response.ToObject();
        // The server's player record, including "tutorialStep", is applied before BeginNextStep,
        // so the next step starts from the saved state.
        this.UpdatePlayerData(json.GetObject("playerData"));
        TutorialController.SP.BeginNextStep();
    }

    /// <summary>
    /// Requests to save the error data
    /// </summary>
    /// <param name="message">error message</param>
    /// <param name="stacktrace">error stacktrace</param>
    /// <param name="logCount">number of following errors</param>
    public void SendError(string message, string stacktrace, int logCount)
    {
        // Builds an error report whose extra fields are sent as additionalData[...] keys next to
        // the message.
        ParameterCollection parameterCollection = new ParameterCollection();
        parameterCollection.Add("module", "Client");
        parameterCollection.Add("action", "logError");
        parameterCollection.Add("message", message);
        parameterCollection.Add("additionalData[FullMessage]", stacktrace);
        parameterCollection.Add("additionalData[DeviceType]", SystemInfo.deviceModel);
        parameterCollection.Add("additionalData[OSVersion]", SystemInfo.operatingSystem);
        // Values are sent as strings here, with flags encoded as "1" or "0".
        parameterCollection.Add("additionalData[ClientVersion]", Player.SP.Version.ToString());
        parameterCollection.Add("additionalData[IsEditor]", Application.isEditor ? "1" : "0");
        // logCount marks follow-up errors: 0 or 1 gives "0", while 2 or more gives "1".
        parameterCollection.Add("additionalData[IsConsequentialError]", logCount > 1 ? "1" : "0");
        // The most recent request recorded by NetworkController is attached, tying the error to
        // the call that preceded it.
        parameterCollection.Add("additionalData[LastRequest]", NetworkController.SP.LastRequest);

        // ErrorCallback restarts the app once the server answers, so sending a report ends the
        // current session.
        NetworkController.SP.AddRequest(parameterCollection, this.ErrorCallback, false, false);
    }

    /// <summary>
    /// Requests the player password change
    /// </summary>
    /// <param name="password">the password</param>
    public void SetPlayerPasswordRequest(string password)
    {
        // parameters for the server call
        ParameterCollection parameterCollection = new ParameterCollection();
        parameterCollection.Add("module", "Player");
        parameterCollection.Add("action", "setPassword");
        parameterCollection.Add("password", password);

        // SetPasswordCallback shows a confirmation popup without inspecting the reply.
        NetworkController.SP.AddRequest(parameterCollection, this.SetPasswordCallback, false, false);
    }

    /// <summary>
    /// Requests the settings change
    /// </summary>
    /// <param name="invites">player invites</param>
    /// <param name="messages">player messages</param>
    /// <param name="sound">player sound</param>
    /// <param name="music">player music</param>
    public void SettingsRequest(int invites, int messages, float sound, float music)
    {
        // parameters for the server call
        ParameterCollection parameterCollection = new ParameterCollection();
        parameterCollection.Add("module", "Player");
        parameterCollection.Add("action", "options");
        // invites and messages are sent as integers, sound and music as floats. The reply goes to
        // SettingsCallback, and UpdatePlayerData reads the options back, treating music and sound
        // as on only at exactly 1.
        parameterCollection.Add("invites", invites);
        parameterCollection.Add("messages", messages);
        parameterCollection.Add("sound", sound);
        parameterCollection.Add("music", music);

        NetworkController.SP.AddRequest(parameterCollection, this.SettingsCallback, false, false);
    }

    /// <summary>
    /// Callback method that handles the login data response
    /// </summary>
    /// <param name="response">the response from sever</param>
    public void StartCallback(IJsonResult response)
    {
        // The menu is switched to in-game first. If the reply carries a "status" key, the state is
        // then overridden with the login-failure menu and nothing else is parsed.
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);

        // covert the data
        JsonObject json = response.ToObject();

        if (json.ContainsKey("status"))
        {
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.loginFailure);
        }
        else
        {
            if (json.ContainsKey("serverData"))
            {
                // The server clock is applied before the player data and tutorial rivals below,
                // which subtract TimerController.GetTimestamp() from server end times.
                TimerController.NewTimestamp(json.GetObject("serverData").GetInt("currentTime").Value);
            }

            // The session id is stored on the current player record. Tutorial data is reset to its
            // default, so no earlier rivals survive and TutorialStep starts at the numeric default
            // 0. Since 0 is above -1, UpdatePlayerData reads the step from the server.
            Player.PlayerData tmpPlayerData = Player.SP.CurrentPlayerData;
            tmpPlayerData.SessionId = json.GetString("sessionId");
            tmpPlayerData.Tutorial = default(Player.TutorialData);

            Player.SP.CurrentPlayerData = tmpPlayerData;

            // Must run before UpdateSectorData, which compares the sector owner id with the player
            // id set here, and before the payment setup, which reads PaymentId.
            this.UpdatePlayerData(json.GetObject("playerData"));

            if (this.isDeviceLogin)
            {
                // Only device logins remember the player's name locally; the flag was set in
                // DeviceLoginRequest.
                PlayerPrefs.SetString(PlayerPrefStorage.SP.PlayerPrefsPrefix + "DeviceUserName", Player.SP.CurrentPlayerData.Name);
            }

            // Uses the PaymentId just parsed by UpdatePlayerData, so this call cannot move above
            // that update.
            PaymentController.SP.Setup(105, "de", 1, Player.SP.CurrentPlayerData.PaymentId, true);

            this.isDeviceLogin = false;

            // track mobile app tracking event
            MobileAppTrackingManager.Track(false);

            // Reads the current sector from the same "playerData" object that UpdatePlayerData
            // just consumed.
            this.UpdateSectorData(json.GetObject("playerData").GetObject("currentSector"));

            // Storage data is optional in the login reply; without it, Storage.SP keeps its
            // previous values.
            if (json.ContainsKey("storageData"))
            {
                this.UpdateStorageData(json.GetObject("storageData"));
            }

            if (json.ContainsKey("tutorial"))
            {
                // Both rival slots are reset before parsing, so a reply with one rival leaves the
                // second slot at its default. Only the first two entries are stored; a third is
                // parsed but discarded.
                Player.PlayerData data = Player.SP.CurrentPlayerData;
                data.Tutorial.TutorialEnemy1 = default(Fight.EnemyData);
                data.Tutorial.TutorialEnemy2 = default(Fight.EnemyData);
                JsonArray tutorialArray = json.GetObject("tutorial").GetObject("fight").GetArray("rivals");
                for (int i = 0; i < tutorialArray.Count; i++)
                {
                    JsonObject enemyTable = (JsonObject)tutorialArray[i];

                    Fight.EnemyData tutorialData = new Fight.EnemyData();
                    tutorialData.Id = enemyTable.GetString("id");
                    tutorialData.Name = enemyTable.GetString("name");
                    // The rival's "score" is stored as Xp.
                    tutorialData.Xp = enemyTable.GetInt("score").Value;

                    tutorialData.Level = enemyTable.GetInt("level").Value;
                    tutorialData.AvatarId = enemyTable.GetInt("avatar").Value;
                    tutorialData.Fame = enemyTable.GetInt("fame").Value;
                    tutorialData.League = enemyTable.GetInt("league").Value;
                    tutorialData.HomeSector = enemyTable.GetString("sector");
                    // The shield is turned into seconds remaining and clamped at zero. For
                    // example, activeShield 1000 with a current timestamp of 1200 gives -200,
                    // which becomes 0.
                    tutorialData.Shield = enemyTable.GetInt("activeShield").Value - TimerController.GetTimestamp();
                    if (tutorialData.Shield < 0)
                    {
                        tutorialData.Shield = 0;
                    }

                    tutorialData.FameWin = enemyTable.GetObject("fight").GetInt("fameWin").Value;
                    tutorialData.FameLoose = enemyTable.GetObject("fight").GetInt("fameLoose").Value;

                    tutorialData.FightRewards = new List<ResourceCheck.ResourceCostsData>();
                    // "maxResources" is optional; without it the rival's reward list stays empty
                    // rather than null.
                    if (enemyTable.GetObject("fight").ContainsKey("maxResources"))
                    {
                        JsonArray fightRewards = enemyTable.GetObject("fight").GetArray("maxResources");
                        for (int j = 0; j < fightRewards.Count; j++)
                        {
                            JsonObject resourceTable = (JsonObject)fightRewards[j];

                            ResourceCheck.ResourceCostsData tmpData = new ResourceCheck.ResourceCostsData();
                            // The integer resource id is cast straight to RessourceTyp, so the
                            // server's numbering must match the enum.
                            tmpData.Resource = (GameResources.RessourceTyp)resourceTable.GetInt("resource").Value;
                            tmpData.Amount = resourceTable.GetInt("amount").Value;
                            tutorialData.FightRewards.Add(tmpData);
                        }
                    }

                    if (i == 0)
                    {
                        data.Tutorial.TutorialEnemy1 = tutorialData;
                    }
                    else if (i == 1)
                    {
                        data.Tutorial.TutorialEnemy2 = tutorialData;
                    }                    
                }

                // The edited record is written back once, after all rivals are parsed.
                Player.SP.CurrentPlayerData = data;
            }

            // Runs after UpdateSectorData has stored the current sector and before buildings and
            // obstacles are applied from that same sector object.
            Sector.SP.InitData();
            
            NetworkFunctionsBuildings.SP.UpdateAllBuildings(json.GetObject("playerData").GetObject("currentSector"));
            NetworkFunctionsObstacle.SP.UpdateObstacleData(json.GetObject("playerData").GetObject("currentSector").GetArray("blocks"));

            // Without "availableDailySurvivalResources", any daily resources from an earlier
            // session are cleared.
            if (json.GetObject("playerData").ContainsKey("availableDailySurvivalResources"))
            {
                this.UpdateCollectResourceData(json.GetObject("playerData").GetObject("availableDailySurvivalResources"));
            }
            else
            {
                Player.SP.DailyResources.Clear();
            }

            // The map list is optional; if it is missing, Map.SP.MapList keeps its previous
            // entries.
            if (json.ContainsKey("mapList"))
            {
                this.UpdateMapListData(json.GetArray("mapList"));
            }

            if (json.ContainsKey("ownUnits"))
            {
                // Own units and spells are converted by the shared fighting-unit and
                // fighting-spell parsers, which are also used for the full configuration lists.
                FightingUnits.SP.FightingUnitsInformation = NetworkFunctionsFightingUnits.SP.UpdateFightingUnitsData(json.GetArray("ownUnits"));
            }

            if (json.ContainsKey("ownSpells"))
            {
                FightingSpells.SP.FightingSpellsInformation = NetworkFunctionsFightingSpells.SP.UpdateFightingSpellsData(json.GetArray("ownSpells"));
            }

            // At login, a missing "incomingFights" key means no pending fight results, so the list
            // is emptied.
            if (json.ContainsKey("incomingFights"))
            {
                this.UpdateFightRewardData(json.GetObject("incomingFights"));
            }
            else
            {
                Fight.SP.FightRewards.Clear();
            }

            if (json.ContainsKey("incomingMessages"))
            {
                Player.PlayerData playerTmp = Player.SP.CurrentPlayerData;
                // The message count is the sum of system and inbox messages, for example 2 + 3 =
                // 5.
                playerTmp.PlayerInteraction.CurrentMessages = json.GetObject("incomingMessages").GetInt("system").Value + json.GetObject("incomingMessages").GetInt("inbox").Value;
                Player.SP.CurrentPlayerData = playerTmp;
            }
            
            if (json.ContainsKey("achievements"))
            {
                NetworkFunctionsRanking.SP.UpdateAchievments(json.GetArray("achievements"));
            }

            // Setting the loader phase is the last step of a successful login, so everything above
            // is in place before the loader moves on.
            Loader.SP.LoadPhase = 2;
        }
    }

    /// <summary>
    /// Callback method that handles requests resource updates
    /// </summary>
    /// <param name="response">the response from sever</param>
    public void StorageCallback(IJsonResult response)
    {
        // covert the data
        JsonObject json = response.ToObject();

        // The reply must contain "storageData"; UpdateStorageData also raises the HUD update.
        this.UpdateStorageData(json.GetObject("storageData"));
    }

    /// <summary>
    /// Requests resource updates
    /// </summary>
    public void StorageRequest()
    {
        // parameters for the server call
        ParameterCollection parameterCollection = new ParameterCollection();
        parameterCollection.Add("module", "Player");
        parameterCollection.Add("action", "getStorage");

        NetworkController.SP.AddRequest(parameterCollection, this.StorageCallback, false, false);
    }

    /// <summary>
    /// Requests the tick data
    /// </summary>
    /// <param name="getBuildings">bool value whether the buildings should updated too</param>
    public void TickRequest(bool getBuildings)
    {
        // parameters for the server call
        ParameterCollection parameterCollection = new ParameterCollection();
        parameterCollection.Add("module", "Player");
        parameterCollection.Add("action", "tick");
        // The "buildings" parameter is added only when true; false is omitted entirely rather than
        // sent. TickCallback processes sector data only if the reply includes it.
        if (getBuildings)
        {
            parameterCollection.Add("buildings", getBuildings);
        }

        NetworkController.SP.AddRequest(parameterCollection, this.TickCallback, false, false);
    }

    /// <summary>
    /// Callback method that handles the string update
    /// </summary>
    /// <param name="response">the json response object</param>
    public void TranslationCallback(IJsonResult response)
    {
        // covert the data
        JsonObject json = response.ToObject();

        // save values
        Translation.SP.CultureIdent = json.GetObject("isoCodes").GetString("loca");
        // The server's code is split on underscores and rejoined with a hyphen, so "de_DE" becomes
        // "de-DE". A code without an underscore falls back to "EN-us", and any parts after the
        // second are dropped, so "a_b_c" becomes "a-b".
        string[] cultureInfo = Translation.SP.CultureIdent.Split(new char[] { '_' });

        if (cultureInfo.Length > 1)
        {
            Translation.SP.CultureIdent = cultureInfo[0] + "-" + cultureInfo[1];
        }
        else
        {
            Translation.SP.CultureIdent = "EN-us";
        }

        JsonArray translations = json.GetArray("translations");

        // The dictionary is cleared first, so keys missing from this reply do not linger from a
        // previous language.
        Translation.SP.Translations.Clear();

        for (int i = 0; i < translations.Count; i++)
        {
            JsonObject current = (JsonObject)translations[i];

            string key = current.GetString("hash");

            string text = current.GetString("text");

            // Each entry maps its "hash" key to its display text, which
            // Translation.SP.GetTranslation later looks up.
            Translation.SP.Translations.Add(key, text);
        }

        if (this.TranslationsUpdate != null)
        {
            // Raised only after all texts are stored, so listeners read the new language.
            this.TranslationsUpdate.Invoke(null, EventArgs.Empty);
        }

        // The CultureInfo is built from the normalised hyphen form.
        Player.SP.Culture_Info = new CultureInfo(Translation.SP.CultureIdent);

        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            // In the build-index-0 scene this continues the startup chain: translations, then
            // version check, then login.
            this.GetVersionRequest();
        }
    }

    /// <summary>
    /// Requests the translation
    /// </summary>
    /// <param name="lang">language to translate</param>
    public void TranslationRequest(string lang)
    {
        // parameters for the server call
        ParameterCollection parameterCollection = new ParameterCollection();
        parameterCollection.Add("module", "Game");
        parameterCollection.Add("action", "getTranslations");
        parameterCollection.Add("lang", lang);

        NetworkController.SP.AddRequest(parameterCollection, this.TranslationCallback, false, false);
    }

    /// <summary>
    /// Updates the fight reward data
    /// </summary>
    /// <param name="table">the player reward json data</param>
    public void UpdateFightRewardData(JsonObject table)
    {
        // Cleared first so the list mirrors exactly the fights in this reply.
        Fight.SP.FightRewards.Clear();
        JsonArray fightArray = table.GetArray("fights");

        for (int i = 0; i < fightArray.Count; i++)
        {
            JsonObject fightTable = (JsonObject)fightArray[i];

            Fight.DetailFightRewardData rewardTmp = new Fight.DetailFightRewardData();
            rewardTmp.Id = fightTable.GetString("_id");
            rewardTmp.Name = fightTable.GetObject("player").GetString("name");

            // Copies the shield from the current player record at parse time. StartCallback and
            // TickCallback call this after UpdatePlayerData, so the value is the fresh one unless
            // that update was skipped.
            rewardTmp.ShieldDuration = Player.SP.CurrentPlayerData.ShieldDuration;

            // The damage fraction is scaled to a rounded-up percentage: 0.423 gives 42.3, which
            // becomes 43, and 1.0 gives 100.
            rewardTmp.Damge = Mathf.CeilToInt((float)fightTable.GetDouble("damage").Value * 100f);
            rewardTmp.HeadquarterDestroyed = fightTable.GetBool("mainBuildingDestroyed").Value;
            rewardTmp.Won = fightTable.GetBool("won").Value;
            rewardTmp.Fame = fightTable.GetInt("fame").Value;

            rewardTmp.LostResources = new List<ResourceCheck.ResourceCostsData>();
            // Lost resources are read only for fights the player did not win; won fights keep an
            // empty list.
            if (!rewardTmp.Won)
            {
                JsonArray resources = fightTable.GetArray("resources");
                for (int j = 0; j < resources.Count; j++)
                {
                    JsonObject resourceTable = (JsonObject)resources[j];

                    ResourceCheck.ResourceCostsData tmpResource = new ResourceCheck.ResourceCostsData();
                    tmpResource.Resource = (GameResources.RessourceTyp)resourceTable.GetInt("resource").Value;
                    tmpResource.Amount = resourceTable.GetInt("amount").Value;

                    rewardTmp.LostResources.Add(tmpResource);
                }
            }

            Fight.SP.FightRewards.Add(rewardTmp);
        }
    }

    /// <summary>
    /// Updates the map list data
    /// </summary>
    /// <param name="array">the map list json data</param>
    public void UpdateMapListData(JsonArray array)
    {
        // The list is rebuilt from scratch.
        Map.SP.MapList.Clear();

        for (int i = 0; i < array.Count; i++)
        {
            JsonObject mapTable = (JsonObject)array[i];
            
            Map.MapListData tmpMapList = new Map.MapListData();
            tmpMapList.Id = mapTable.GetString("id");
            tmpMapList.Name = mapTable.GetString("name");
            tmpMapList.Order = i;

            // Entries are keyed by their position in the reply, and Order holds the same index, so
            // the server's order is preserved.
            Map.SP.MapList.Add(i, tmpMapList);
        }
    }

    /// <summary>
    /// Updates the player data
    /// </summary>
    /// <param name="table">the player json data</param>
    public void UpdatePlayerData(JsonObject table)
    {
        // Builds the new record from the current one and writes it back at the end. Comparisons
        // with Player.SP.CurrentPlayerData before that write see the old values; this is how
        // level-ups and settler increases are detected.
        Player.PlayerData tmp = Player.SP.CurrentPlayerData;

        tmp.Id = table.GetString("id");
        tmp.Name = table.GetString("name");
        tmp.Coins = table.GetInt("coins").Value;
        // The payment id arrives as a JSON number and is read as a double, then cast to long.
        tmp.PaymentId = (long)table.GetDouble("userIdForPayment").Value;
        tmp.League.Fame = table.GetObject("league").GetInt("fame").Value;
        tmp.League.League = table.GetObject("league").GetInt("league").Value;
        tmp.SettlerAmount = table.GetObject("settlers").GetInt("maximum").Value;
        // Occupied settlers are soldiers plus spells, for example 20 + 5 = 25; this is compared
        // with the maximum further down.
        tmp.RealSettler = table.GetObject("settlers").GetInt("soldierReal").Value + table.GetObject("settlers").GetInt("spells").Value;
        // XP is stored relative to the current level. For example, current 1500, base 1000 and
        // next 2000 give Xp 500, BaseXP 1000 and LevelUpXP 1000.
        tmp.PlayerLevel.Xp = table.GetObject("score").GetInt("current").Value - table.GetObject("score").GetInt("base").Value;
        tmp.PlayerLevel.BaseXP = table.GetObject("score").GetInt("base").Value;
        tmp.PlayerLevel.LevelUpXP = table.GetObject("score").GetInt("next").Value - table.GetObject("score").GetInt("base").Value;
        tmp.PlayerLevel.Level = table.GetObject("score").GetInt("level").Value;
       
        // tutorial handling
        if (tmp.Tutorial.TutorialStep > -1)
        {
            // The server step is taken only while the local step is above -1; a local step of -1
            // or below keeps its value.
            tmp.Tutorial.TutorialStep = table.GetInt("tutorialStep").Value;
        }

        // Any step below 100, including -1, counts as tutorial mode.
        if (tmp.Tutorial.TutorialStep < 100)
        {
            tmp.Tutorial.IsTutorial = true;
        }
        else
        {
            tmp.Tutorial.IsTutorial = false;
        }

        tmp.CurrentWorkers = table.GetObject("workers").GetInt("current").Value;
        tmp.MaximumWorkers = table.GetObject("workers").GetInt("maximum").Value;
        tmp.HomeSector = table.GetString("homeSector");
        tmp.CurrentMap = table.GetString("currentMap");
        tmp.PlayerInteraction.MaximumFriends = table.GetObject("friends").GetInt("maximum").Value;
        tmp.PlayerInteraction.CostsForNextFriendSlot = table.GetObject("friends").GetInt("costs").Value;
        tmp.PlayerInteraction.CollectAllFriendsRewards = table.GetObject("friends").GetInt("collectAllPinCost").Value;

        tmp.IsNpc = table.GetBool("isNpc").Value;
        tmp.IsTutorialNpc = table.GetBool("isTutorialNpc").Value;
        tmp.IsDeveloper = table.GetBool("isDeveloper").Value;
        tmp.HasFirstPaymentItem = table.GetBool("hasFirstPaymentItem").Value;
        tmp.HasStartPackage = table.GetBool("hasStartPackage").Value;

        // An invites option of 1 allows friend invites; any other value disallows them.
        if (table.GetObject("friends").GetObject("options").GetInt("invites").Value == 1)
        {
            tmp.Settings.AllowFriendInvites = true;
        }
        else
        {
            tmp.Settings.AllowFriendInvites = false;
        }

        // A messages option of 1 sets AllowMessagesFromAll to false and any other value sets it to
        // true, the opposite sense to the invites option.
        if (table.GetObject("friends").GetObject("options").GetInt("messages").Value == 1)
        {
            tmp.Settings.AllowMessagesFromAll = false;
        }
        else
        {
            tmp.Settings.AllowMessagesFromAll = true;
        }

        // Music counts as on only at exactly 1.0; for example, 0.5 turns it off.
        if ((float)table.GetObject("options").GetDouble("music").Value == 1)
        {
            tmp.Settings.MusicVolume = true;
        }
        else
        {
            tmp.Settings.MusicVolume = false;
        }

        // ShowHelp comes from PlayerPrefs, not the server: a missing key or a stored 1 means true,
        // and any other stored value means false.
        if (!PlayerPrefs.HasKey(PlayerPrefStorage.SP.PlayerPrefsPrefix + "ShowHelp") || (PlayerPrefs.HasKey(PlayerPrefStorage.SP.PlayerPrefsPrefix + "ShowHelp") && PlayerPrefs.GetInt(PlayerPrefStorage.SP.PlayerPrefsPrefix + "ShowHelp") == 1))
        {
            tmp.Settings.ShowHelp = true;
        }
        else
        {
            tmp.Settings.ShowHelp = false;
        }

        // The background music is switched right away with the new flag, before the sound option
        // is parsed.
        SoundController.SP.SetBackgroundMusic(tmp.Settings.MusicVolume);
        if ((float)table.GetObject("options").GetDouble("sound").Value == 1)
        {
            tmp.Settings.SoundVolume = true;
        }
        else
        {
            tmp.Settings.SoundVolume = false;
        }

        tmp.Avatar = table.GetInt("avatar").Value;

        // Fight info and the fight timer are replaced on every update, so no earlier fight timer
        // values carry over.
        tmp.FightsInfo = default(Player.FightData);
        Player.SP.FightTimeEvent = new TimerController.Timer();

        tmp.FightsInfo.MaximumFights = table.GetObject("fights").GetInt("maximum").Value;
        tmp.FightsInfo.CurrentFights = table.GetObject("fights").GetInt("current").Value;
        tmp.FightsInfo.Endtime = table.GetObject("fights").GetInt("next").Value;
        tmp.FightsInfo.StartTime = table.GetObject("fights").GetInt("start").Value;
        tmp.FightsInfo.PriceFight = (int)table.GetObject("fights").GetObject("costs").GetDouble("next").Value;
        tmp.FightsInfo.PriceMaximum = table.GetObject("fights").GetObject("costs").GetInt("maximum").Value;
        tmp.FightsInfo.MaximumActiveUnits = table.GetInt("maxUnitsInBattle").Value;

        Player.SP.FightTimeEvent.EndTime = tmp.FightsInfo.Endtime;
        Player.SP.FightTimeEvent.StartTime = tmp.FightsInfo.StartTime;
        // Remaining time is the end time minus the current timestamp; for example, end 5000 at
        // timestamp 4400 leaves 600.
        Player.SP.FightTimeEvent.RemainingTime = tmp.FightsInfo.Endtime - TimerController.GetTimestamp();

        bool lvlup = false;
        // A level-up is detected when the old record already had a level above 0 and the base XP
        // rose. This skips the first load, where the old level is still 0. The check must stay
        // before the record is written back.
        if (Player.SP.CurrentPlayerData.PlayerLevel.Level > 0 && tmp.PlayerLevel.BaseXP > Player.SP.CurrentPlayerData.PlayerLevel.BaseXP)
        {
            MobileAppTrackingManager.TrackEvent(MobileAppTrackingManager.Events.LevelUp, tmp.PlayerLevel.Level);
            lvlup = true;
            string levelText = Translation.SP.GetTranslation("LEVEL_UP_INFO");
            levelText = levelText.Replace("##LEVEL##", tmp.PlayerLevel.Level.ToString());
            // "##LEVEL##" in the translated text is replaced with the new level number.
            PopupManager.NewLevelUpPopup(levelText, Translation.SP.GetTranslation("LEVEL_UP_HEADLINE"), Translation.SP.GetTranslation("BUTTON_OK"));
        }

        tmp.ShieldDuration = table.GetInt("shield").Value;

        // The shield timer is updated only for a positive value; at 0, ShieldTimeEvent keeps its
        // earlier values while ShieldDuration becomes 0.
        if (tmp.ShieldDuration > 0)
        {
            Player.SP.ShieldTimeEvent.EndTime = tmp.ShieldDuration;
            Player.SP.ShieldTimeEvent.RemainingTime = tmp.ShieldDuration - TimerController.GetTimestamp();
        }

        // The settlers achievement is checked only when the settler maximum grew compared with the
        // old record.
        if (tmp.SettlerAmount > Player.SP.CurrentPlayerData.SettlerAmount)
        {
            AchievmentController.SP.CheckAchievementStates(tmp.SettlerAmount, Achievements.AchievementType.collectSettlers); 
        }

        Player.SP.CurrentPlayerData = tmp;

        // The HUD event fires after the write-back, so subscribers read the new record.
        this.PlayerHUD();
        // When the shop is open on category 2, that category is set again with the new player
        // values.
        if (MenuController.SP.GetState() == MenuController.MenuStates.shop && ShopWindow.SP.GetShopCategory() == 2)
        {
            ShopWindow.SP.SetShopCategory(2, 0);
        }

        // For example, 25 occupied settlers out of 25 unsets the unit production pin. The call is
        // skipped when BuildingController.SP is null.
        if (tmp.RealSettler >= tmp.SettlerAmount && BuildingController.SP != null)
        {
            BuildingController.SP.UnsetUnitProductionPin();
        }

        if (this.IsFightEnd)
        {
            // IsFightEnd is a one-shot flag set from outside. It passes the level-up result to the
            // fight end window and is cleared after any player update.
            FightEndWindow.SP.SetPopUps(lvlup);
        }

        this.IsFightEnd = false;
    }

    /// <summary>
    /// Updates the sector data
    /// </summary>
    /// <param name="table">the sector json data</param>
    public void UpdateSectorData(JsonObject table)
    {
        // Edits the current sector record and writes it back at the end.
        Sector.SectorData tmp = Sector.SP.CurrentSector;
        tmp.Id = table.GetString("id");
        tmp.Name = table.GetString("name");

        if (table.GetObject("owner").GetBool("owned").Value)
        {
            // Ownership is decided by comparing the owner id with the player id, so
            // UpdatePlayerData must have stored the id for this session first.
            if (!table.GetObject("owner").GetString("id").Equals(Player.SP.CurrentPlayerData.Id))
            {
                tmp.IsOwner = false;
            }
            else
            {
                tmp.IsOwner = true;
            }

            tmp.OwnerId = table.GetObject("owner").GetString("id");
            tmp.OwnerName = table.GetObject("owner").GetString("name");
            tmp.IsHome = table.GetObject("owner").GetBool("isHome").Value;
        }
        else
        {
            // An unowned sector clears the owner fields to empty strings and false, so no previous
            // owner remains.
            tmp.IsOwner = false;
            tmp.OwnerId = string.Empty;
            tmp.OwnerName = string.Empty;
            tmp.IsHome = false;
        }

        tmp.SizeWidth = table.GetObject("size").GetInt("width").Value;
        tmp.SizeHeight = table.GetObject("size").GetInt("height").Value;
        tmp.IsStep = table.GetBool("isStep").Value;
        tmp.Environment = table.GetInt("environment").Value;
        tmp.People = table.GetInt("people").Value;
        // The map id of the sector is stored alongside the size and environment values read above.
        tmp.MapId = table.GetString("mapId");

        Sector.SP.CurrentSector = tmp;
    }

    /// <summary>
    /// Updates the storage data
    /// </summary>
    /// <param name="table">the storage json data</param>
    public void UpdateStorageData(JsonObject table)
    {
        // Rebuilds the storage totals. CurrentAmount is reset and then summed over the reply; for
        // example, amounts 100 and 250 give 350.
        Storage.SP.MaxAmount = table.GetInt("limit").Value;
        JsonArray resources = table.GetArray("resources");
        Storage.SP.CurrentAmount = 0;

        for (int i = 0; i < resources.Count; i++)
        {
            JsonObject resource = (JsonObject)resources[i];
            // Known resources are updated in place and new ones are added. Resources missing from
            // the reply keep their old entries and are not counted in CurrentAmount.
            if (Storage.SP.StorageResources.ContainsKey((GameResources.RessourceTyp)resource.GetInt("resource").Value))
            {
                Storage.StorageData data = Storage.SP.StorageResources[(GameResources.RessourceTyp)resource.GetInt("resource").Value];
                data.Amount = resource.GetInt("amount").Value;
                data.Exchange = (float)resource.GetDouble("exchange").Value;

                Storage.SP.StorageResources[(GameResources.RessourceTyp)resource.GetInt("resource").Value] = data;
            }
            else
            {
                Storage.StorageData data = new Storage.StorageData();
                data.Id = (GameResources.RessourceTyp)resource.GetInt("resource").Value;
                data.Amount = resource.GetInt("amount").Value;
                data.Exchange = (float)resource.GetDouble("exchange").Value;
                Storage.SP.StorageResources.Add((GameResources.RessourceTyp)resource.GetInt("resource").Value, data);
            }

            Storage.SP.CurrentAmount += resource.GetInt("amount").Value;
        }

        // The locked factors are replaced only when their key is present; otherwise the previous
        // factors stay.
        if (table.ContainsKey("locked"))
        {
            resources = table.GetArray("locked");
            Storage.SP.ResourceLockedFactor.Clear();
            for (int i = 0; i < resources.Count; i++)
            {
                JsonObject resource = (JsonObject)resources[i];

                // "locked" values are read as floats.
                Storage.SP.ResourceLockedFactor.Add((GameResources.RessourceTyp)resource.GetInt("resource").Value, (float)resource.GetDouble("value").Value);
            }
        }

        if (table.ContainsKey("lockedMinus"))
        {
            resources = table.GetArray("lockedMinus");
            Storage.SP.ResourceLockedMinusFactor.Clear();
            for (int i = 0; i < resources.Count; i++)
            {
                JsonObject resource = (JsonObject)resources[i];

                // "lockedMinus" values are read as integers.
                Storage.SP.ResourceLockedMinusFactor.Add((GameResources.RessourceTyp)resource.GetInt("resource").Value, resource.GetInt("value").Value);
            }  
        }

        // Raises the HUD update so displays show the new storage.
        this.PlayerHUD();
    }

    /// <summary>
    /// Gets the script object called from the main network controller when opening the app
    /// </summary>
    private void Awake()
    {
        // The first instance becomes SP; later instances do not replace it.
        if (SP == null)
        {
            SP = this;
        }
    }

    /// <summary>
    /// Callback method that handles the login check response
    /// </summary>
    /// <param name="response">the response from sever</param>
    private void CheckAccount(IJsonResult response)
    {
        // covert the data
        JsonObject json = response.ToObject();

        // A "status" key marks wrong credentials, which triggers a warning popup and the error
        // sound. Otherwise the settings window switches to the existing account.
        if (json.ContainsKey("status"))
        {
            PopupManager.NewPopup(Translation.SP.GetTranslation("INCORRECT_USERDATA"), Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
            SoundController.SP.PlaySound(SoundController.Clips.Error);
        }
        else
        {
            SettingsWindow.SP.ChangeToExistingAccount();
        }
    }

    /// <summary>
    /// Gets the current time zone
    /// </summary>
    /// <returns>the time zone string</returns>
    private string GetCurrentTimeZone()
    {
        // The offset is taken for the current local time, so it follows daylight saving time on
        // the day of the request.
        TimeZone localZone = TimeZone.CurrentTimeZone;
        TimeSpan currentOffset = localZone.GetUtcOffset(System.DateTime.Now);

        // The plus sign is added only for a zero or positive offset; negative offsets get their
        // minus sign from the formatted hours.
        string prefix = currentOffset.TotalMinutes >= 0 ? "+" : string.Empty;

        // Hours come from the truncated total and minutes from their absolute value. For example,
        // +5:30 gives "+5:30", -3:30 gives TotalHours -3.5, which truncates to -3, and minutes -30
        // become 30, giving "-3:30". Zero gives "+0:00".
        prefix += string.Format("{0:D1}:{1:D2}", (int)currentOffset.TotalHours, Mathf.Abs(currentOffset.Minutes));

        return prefix;
    }

    /// <summary>
    /// Callback method that handles fhe help data
    /// </summary>
    /// <param name="response">the json response object</param>
    private void HelpConfigCallback(IJsonResult response)
    {
        // covert the data
        JsonObject json = response.ToObject();
        JsonArray tips = json.GetArray("tips");

        // A new list replaces the old one on each reply.
        Help.SP.HelpConfig = new List<Help.HelpData>();
        for (int i = 0; i < tips.Count; i++)
        {
            JsonObject tip = (JsonObject)tips[i];

            // Only tips with a minimum level below 151 are kept: 150 passes and 151 is dropped.
            if (tip.GetInt("minLevel").Value < 151)
            {
                Help.HelpData data = new Help.HelpData();
                data.Id = tip.GetInt("id").Value;
                data.Text = tip.GetString("text");
                data.MinLevel = tip.GetInt("minLevel").Value;
                data.MaxLevel = tip.GetInt("maxLevel").Value;

                Help.SP.HelpConfig.Add(data);
            }
        }

        // The loader phase is set in every scene here, unlike the other configuration callbacks.
        Loader.SP.LoadPhase = 11;
    }

    /// <summary>
    /// Callback method that handles level up data
    /// </summary>
    /// <param name="response">the json response object</param>
    private void LevelUpCallback(IJsonResult response)
    {
        // covert the data
        JsonObject json = response.ToObject();

        // save values
        JsonArray levels = json.GetArray("levels");

        // The level table is cleared before refilling, so it mirrors the latest reply.
        LevelUpConfig.SP.LevelUp.Clear();

        for (int i = 0; i < levels.Count; i++)
        {
            JsonObject currentLevel = (JsonObject)levels[i];

            LevelUpConfig.LevelUpData data = new LevelUpConfig.LevelUpData();
            data.Reward = default(LevelUpConfig.RewardData);
            data.UnlockItem = default(LevelUpConfig.UnlockData);
            // All lists are created up front, so levels without rewards or unlocks have empty
            // lists rather than null.
            data.Reward.Resources = new List<ResourceCheck.ResourceCostsData>();
            data.Reward.Units = new List<LevelUpConfig.RewardUnitsData>();
            data.Reward.BuildingBooster = new List<int>();
            data.UnlockItem.Buildings = new List<int>();
            data.UnlockItem.BuildingUpgrades = new List<LevelUpConfig.UnlockUpgradeData>();
            data.UnlockItem.Units = new List<int>();
            data.UnlockItem.UnitUpgrades = new List<LevelUpConfig.UnlockUpgradeData>();
            data.UnlockItem.Spells = new List<int>();
            data.UnlockItem.SpellUpgrades = new List<LevelUpConfig.UnlockUpgradeData>();
            // RewardCount counts each present scalar reward (coins, fights, shield) once, plus
            // each booster, resource and unit entry. For example, coins plus two resources gives
            // 3. Unlocked items are not counted.
            data.RewardCount = 0;

            if (currentLevel.ContainsKey("rewards"))
            {
                if (currentLevel.GetObject("rewards").ContainsKey("coins"))
                {
                    data.Reward.Coins = currentLevel.GetObject("rewards").GetInt("coins").Value;
                    data.RewardCount++;
                }

                if (currentLevel.GetObject("rewards").ContainsKey("fights"))
                {
                    data.Reward.Fights = currentLevel.GetObject("rewards").GetInt("fights").Value;
                    data.RewardCount++;
                }

                if (currentLevel.GetObject("rewards").ContainsKey("shield"))
                {
                    data.Reward.Shield = currentLevel.GetObject("rewards").GetInt("shield").Value;
                    data.RewardCount++;
                }

                if (currentLevel.GetObject("rewards").ContainsKey("boost"))
                {
                    JsonArray boost = currentLevel.GetObject("rewards").GetArray("boost");
                    for (int j = 0; j < boost.Count; j++)
                    {
                        JsonObject currentBooster = (JsonObject)boost[j];

                        data.Reward.BuildingBooster.Add(currentBooster.GetInt("id").Value);
                        data.RewardCount++;
                    }
                }

                if (currentLevel.GetObject("rewards").ContainsKey("resources"))
                {
                    JsonArray resources = currentLevel.GetObject("rewards").GetArray("resources");
                    for (int j = 0; j < resources.Count; j++)
                    {
                        JsonObject currentResource = (JsonObject)resources[j];

                        ResourceCheck.ResourceCostsData tmpData = new ResourceCheck.ResourceCostsData();
                        // Reward resources use "id" for the resource type, while storage and fight
                        // replies use "resource".
                        tmpData.Resource = (GameResources.RessourceTyp)currentResource.GetInt("id").Value;
                        tmpData.Amount = currentResource.GetInt("amount").Value;

                        data.Reward.Resources.Add(tmpData);
                        data.RewardCount++;
                    }
                }

                if (currentLevel.GetObject("rewards").ContainsKey("units"))
                {
                    JsonArray units = currentLevel.GetObject("rewards").GetArray("units");
                    for (int j = 0; j < units.Count; j++)
                    {
                        JsonObject currentUnit = (JsonObject)units[j];

                        LevelUpConfig.RewardUnitsData tmpData = new LevelUpConfig.RewardUnitsData();
                        tmpData.Id = currentUnit.GetInt("id").Value;
                        tmpData.Amount = currentUnit.GetInt("amount").Value;

                        data.Reward.Units.Add(tmpData);
                        data.RewardCount++;
                    }
                }
            }

            if (currentLevel.ContainsKey("unlockedItems"))
            {
                if (currentLevel.GetObject("unlockedItems").ContainsKey("buildings"))
                {
                    JsonArray buildings = currentLevel.GetObject("unlockedItems").GetArray("buildings");
                    for (int j = 0; j < buildings.Count; j++)
                    {
                        JsonObject currentBuilding = (JsonObject)buildings[j];

                        data.UnlockItem.Buildings.Add(currentBuilding.GetInt("id").Value);
                    }                    
                }

                if (currentLevel.GetObject("unlockedItems").ContainsKey("buildings_upgrades"))
                {
                    JsonArray buildingsUpgrades = currentLevel.GetObject("unlockedItems").GetArray("buildings_upgrades");
                    for (int j = 0; j < buildingsUpgrades.Count; j++)
                    {
                        JsonObject currentBuildingUpgrade = (JsonObject)buildingsUpgrades[j];

                        LevelUpConfig.UnlockUpgradeData upgradeData = new LevelUpConfig.UnlockUpgradeData();
                        upgradeData.Id = currentBuildingUpgrade.GetInt("id").Value;
                        upgradeData.Level = currentBuildingUpgrade.GetInt("level").Value;

                        data.UnlockItem.BuildingUpgrades.Add(upgradeData);
                    }
                }

                if (currentLevel.GetObject("unlockedItems").ContainsKey("units"))
                {
                    JsonArray units = currentLevel.GetObject("unlockedItems").GetArray("units");
                    for (int j = 0; j < units.Count; j++)
                    {
                        JsonObject currentUnit = (JsonObject)units[j];

                        data.UnlockItem.Units.Add(currentUnit.GetInt("id").Value);
                    }
                }

                if (currentLevel.GetObject("unlockedItems").ContainsKey("units_upgrades"))
                {
                    JsonArray unitsUpgrades = currentLevel.GetObject("unlockedItems").GetArray("units_upgrades");
                    for (int j = 0; j < unitsUpgrades.Count; j++)
                    {
                        JsonObject currentUnitUpgrades = (JsonObject)unitsUpgrades[j];

                        LevelUpConfig.UnlockUpgradeData upgradeData = new LevelUpConfig.UnlockUpgradeData();
                        upgradeData.Id = currentUnitUpgrades.GetInt("id").Value;
                        upgradeData.Level = currentUnitUpgrades.GetInt("level").Value;

                        data.UnlockItem.UnitUpgrades.Add(upgradeData);
                    }
                }

                if (currentLevel.GetObject("unlockedItems").ContainsKey("spells"))
                {
                    JsonArray spells = currentLevel.GetObject("unlockedItems").GetArray("spells");
                    for (int j = 0; j < spells.Count; j++)
                    {
                        JsonObject currentSpell = (JsonObject)spells[j];

                        data.UnlockItem.Spells.Add(currentSpell.GetInt("id").Value);
                    }
                }

                if (currentLevel.GetObject("unlockedItems").ContainsKey("spells_upgrades"))
                {
                    JsonArray spellsUpgrades = currentLevel.GetObject("unlockedItems").GetArray("spells_upgrades");
                    for (int j = 0; j < spellsUpgrades.Count; j++)
                    {
                        JsonObject currentSpellUpgrades = (JsonObject)spellsUpgrades[j];

                        LevelUpConfig.UnlockUpgradeData upgradeData = new LevelUpConfig.UnlockUpgradeData();
                        upgradeData.Id = currentSpellUpgrades.GetInt("id").Value;
                        upgradeData.Level = currentSpellUpgrades.GetInt("level").Value;

                        data.UnlockItem.SpellUpgrades.Add(upgradeData);
                    }
                }
            }

            // Entries are keyed by the level number taken from each element.
            LevelUpConfig.SP.LevelUp.Add(currentLevel.GetInt("level").Value, data);
        }

        // The loader phase is advanced only in the build-index-0 scene; elsewhere the table is
        // just refreshed.
        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            Loader.SP.LoadPhase = 9;
        }
    }

    /// <summary>
    /// Callback method that handles the password change response
    /// </summary>
    /// <param name="response">the response from sever</param>
    private void SetPasswordCallback(IJsonResult response)
    {
        // Shows the confirmation for every reply, without checking its content.
        PopupManager.NewPopup(Translation.SP.GetTranslation("SET_ACCOUNT_DATA"), Translation.SP.GetTranslation("SET_ACCOUNT_DATA_HEADLINE"), Translation.SP.GetTranslation("BUTTON_OK"));
    }

    /// <summary>
    /// Callback method that handles the player settings response
    /// </summary>
    /// <param name="response">the response from sever</param>
    private void SettingsCallback(IJsonResult response)
    {
        // covert the data
        JsonObject json = response.ToObject();

        // Shared by the avatar and settings requests; both refresh only the player record.
        this.UpdatePlayerData(json.GetObject("playerData"));
    }

    /// <summary>
    /// Callback method that handles spell data from the server
    /// </summary>
    /// <param name="response">the response from sever</param>
    private void SpellsDataCallback(IJsonResult response)
    {
        // Covert the response to a json object.
        JsonObject json = response.ToObject();

        // Replaces the whole spell configuration using the parser that StartCallback also uses for
        // own spells.
        FightingSpells.SP.SpellsConfig = NetworkFunctionsFightingSpells.SP.UpdateFightingSpellsData(json.GetArray("spells"));

        // The build-index-0 scene only advances the loader.
        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            Loader.SP.LoadPhase = 6;
        }
        else
        {
            // If the building overview is open for the academy's building, the academy tab is set
            // again with the new spell data.
            if (MenuController.SP.GetState() == MenuController.MenuStates.buildingOverview && NetworkFunctionsAcademy.SP.BuildingId == BuildingOverviewWindow.SP.GetBuildingId())
            {
                AcademyWindow.SP.SetTab(AcademyWindow.SP.GetTabId());
            }

            // Upgrade quests are re-checked for units and spells, each with a fresh empty list.
            QuestController.SP.CheckQuestStates(0, StoryQuests.QuestTaskType.upgradeUnit, new List<int>());
            QuestController.SP.CheckQuestStates(0, StoryQuests.QuestTaskType.upgradeSpell, new List<int>());
        }
    }

    /// <summary>
    /// Callback that handles the server tick data
    /// </summary>
    /// <param name="response">the response from sever</param>
    private void TickCallback(IJsonResult response)
    {
        // Covert the response to a json object.
        JsonObject json = response.ToObject();

        // Server time is updated before any timers are derived from the player data below.
        if (json.ContainsKey("serverData"))
        {
            TimerController.NewTimestamp(json.GetObject("serverData").GetInt("currentTime").Value);
        }

        // Message and invite counts are written back and the HUD refreshed before the optional
        // parts below.
        Player.PlayerData playerTmp = Player.SP.CurrentPlayerData;

        if (json.ContainsKey("incomingMessages"))
        {
            // The sum of system and inbox messages, for example 2 + 3 = 5.
            playerTmp.PlayerInteraction.CurrentMessages = json.GetObject("incomingMessages").GetInt("system").Value + json.GetObject("incomingMessages").GetInt("inbox").Value;
        }

        if (json.ContainsKey("incomingFriends"))
        {
            playerTmp.PlayerInteraction.CurrentInvites = json.GetInt("incomingFriends").Value;
        }

        Player.SP.CurrentPlayerData = playerTmp;
        this.PlayerHUD();

        if (json.ContainsKey("playerData"))
        {
            // The player record is not refreshed while the finish-fight menu is open; the rest of
            // the tick is still processed.
            if (MenuController.SP.GetState() != MenuController.MenuStates.finishFight)
            {
                this.UpdatePlayerData(json.GetObject("playerData"));
            }
            
            // Daily resources are cleared when the player data lacks them, mirroring
            // StartCallback.
            if (json.GetObject("playerData").ContainsKey("availableDailySurvivalResources"))
            {
                this.UpdateCollectResourceData(json.GetObject("playerData").GetObject("availableDailySurvivalResources"));
            }
            else
            {
                Player.SP.DailyResources.Clear();
            }

            // Sector, buildings and obstacles are rebuilt only when the tick includes the current
            // sector, which TickRequest asks for with its buildings flag. The wall check runs
            // after the buildings are applied.
            if (json.GetObject("playerData").ContainsKey("currentSector"))
            {
                this.UpdateSectorData(json.GetObject("playerData").GetObject("currentSector"));
                NetworkFunctionsBuildings.SP.UpdateAllBuildings(json.GetObject("playerData").GetObject("currentSector"));
                NetworkFunctionsObstacle.SP.UpdateObstacleData(json.GetObject("playerData").GetObject("currentSector").GetArray("blocks"));
                BuildingController.SP.CheckWalls();
            }
        }

        if (json.ContainsKey("fullscreenAds"))
        {
            // Ads are loaded only while the ad list is empty, so later ticks do not append
            // duplicates.
            if (Advertisement.SP.GameAdvertisement.Count == 0)
            {
                JsonArray fullscreen = json.GetArray("fullscreenAds");
                for (int i = 0; i < fullscreen.Count; i++)
                {
                    JsonObject current = (JsonObject)fullscreen[i];

                    Advertisement.AdvertisementData data = new Advertisement.AdvertisementData();
                    data.Id = current.GetString("_id");
                    data.PictureURL = current.GetString("picture");
                    data.Start = current.GetInt("from").Value;
                    data.End = current.GetInt("to").Value;
                    // "timer" maps to paymentSale and "fullscreen" to otherApp; any other type
                    // leaves Type at its default value.
                    if (current.GetString("type").Equals("timer"))
                    {
                        data.Type = Advertisement.AdvertisementTypes.paymentSale;
                    }
                    else if (current.GetString("type").Equals("fullscreen"))
                    {
                        data.Type = Advertisement.AdvertisementTypes.otherApp;
                    }

                    data.Link = current.GetString("link");
                    data.BackgroundColor = current.GetString("backgroundColor");

                    Advertisement.SP.GameAdvertisement.Add(data);
                }
            }
        }

        if (json.ContainsKey("storageData"))
        {
            this.UpdateStorageData(json.GetObject("storageData"));
        }

        // Unlike StartCallback, a tick without "incomingFights" leaves the current fight reward
        // list unchanged.
        if (json.ContainsKey("incomingFights"))
        {
            this.UpdateFightRewardData(json.GetObject("incomingFights"));
        }

        if (json.ContainsKey("newsToRead"))
        {
            // The news flag keeps its last value when a tick omits it.
            this.NewGameNews = json.GetBool("newsToRead").Value;
        }

        // Start popups are queued only when there is no unread news, the current sector is owned,
        // no fight is active, nothing is being placed and the player is not visiting a friend.
        if (!this.NewGameNews && Sector.SP.CurrentSector.IsOwner && !Fight.SP.FightInformation.Active && (BuildingController.SP == null || BuildingController.SP.GetPlaceMode() == PlaceMode.none) && !Player.SP.CurrentPlayerData.PlayerInteraction.IsVisitFriend)
        {
            // The menu must be in the in-game state; fight rewards and ads are queued before
            // OpenStartPopUp is called.
            if (MenuController.SP.GetState() == MenuController.MenuStates.inGame)
            {
                if (Fight.SP.FightRewards.Count > 0)
                {
                    MenuController.SP.GameStartPopUps.Add(MenuController.MenuStates.fightReward);
                }

                if (Advertisement.SP.GameAdvertisement.Count > 0)
                {
                    MenuController.SP.GameStartPopUps.Add(MenuController.MenuStates.advertisment); 
                }

                MenuController.SP.OpenStartPopUp();
            }
        }
    }

    /// <summary>
    /// Callback method that handles the units data
    /// </summary>
    /// <param name="response">the response from sever</param>
    private void UnitsDataCallback(IJsonResult response)
    {
        JsonObject json = response.ToObject();
 
        // Replaces the unit configuration using the same parser as the own-units list in
        // StartCallback.
        FightingUnits.SP.UnitsConfig = NetworkFunctionsFightingUnits.SP.UpdateFightingUnitsData(json.GetArray("availableUnits"));

        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            Loader.SP.LoadPhase = 5;
        }
        else
        {
            // Outside the build-index-0 scene, a units refresh is always followed by a spells
            // refresh.
            this.GetAllSpellsDataRequest();
        }
    }

    /// <summary>
    /// Updates the collected resource data
    /// </summary>
    /// <param name="table">the resource data</param>
    private void UpdateCollectResourceData(JsonObject table)
    {
        // Cleared first, so the list stays empty when "today" is false.
        Player.SP.DailyResources.Clear();
        if (table.GetBool("today").Value)
        {
            // Resource ids 1 through 12 are looked up as string keys. For example, {"today": true,
            // "3": 40} yields one entry, resource 3 with amount 40; keys outside that range are
            // ignored.
            for (int i = 1; i < 13; i++)
            {
                if (table.ContainsKey(i.ToString()))
                {
                    Player.DailyResourcesData data = new Player.DailyResourcesData();
                    data.Resource = (GameResources.RessourceTyp)i;
                    data.Amount = table.GetInt(i.ToString()).Value;

                    Player.SP.DailyResources.Add(data);
                }
            }
        }
    }
}
