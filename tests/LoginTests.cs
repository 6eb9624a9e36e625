/*
 * Drives startup, login, registration, account changes, settings, timers, resume from background
 * and error handling through TestGame's text commands (set, call, press, tap, wait, show), then
 * checks the game's singletons through their SP fields. Every test boots or registers, acts, and
 * then polls with WaitForLogin or WaitForBase before asserting, because login and loading finish
 * over later frames. RegisterAndOpenBase is the shared entry point, and FightTests uses it to get
 * a fresh player. Booting with clearPrefs: false keeps stored player prefs, and the next-start and
 * device-login checks depend on that.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Startup, login and account jobs (notes/jobs.md §0–§1), played through start's commands.</summary>
public class LoginTests
{
    /// <summary>Boots, chooses LOCAL, registers the name (password "pw-" + name), waits for the base and closes the news.</summary>
    public static void RegisterAndOpenBase(string name)
    {
        // The password built here as "pw-" plus the name is the one later tests rebuild to log
        // back into the same account.
        TestGame.Boot();
        TestGame.Run("set LoginWindow.ServerChoice LOCAL", "set LoginWindow.NameLabel.text " + name, "set LoginWindow.PasswordLabel pw-" + name,
            "call LoginWindow.OnClickRegister");
        // The news window can only appear once the base is built, so the base must be waited for
        // first.
        WaitForBase();
        // The bounded wait lets news open; if it never does, the loop below runs zero times.
        EngineHost.RunUntil(() => MenuController.SP.GetState() == MenuController.MenuStates.news, 3);
        // Closing repeats while the state stays news, so any number of stacked news windows is
        // handled, and the one-step wait gives the next window a frame to open.
        while (MenuController.SP.GetState() == MenuController.MenuStates.news)
        {
            TestGame.Run("call NewsWindow.OnClickCloseNews", "wait 1");
        }
    }

    [Fact]
    public void LoginWindowSetsServerCookiesAndDeviceLogin()
    {
        TestGame.Boot();
        // The first line of the show output reports the scene and the menu state, so a fresh boot
        // must read scene 0 in the login state.
        Assert.Equal("scene 0, state login", TestGame.Run("show").Split('\n')[0]);
        var login = LoginWindow.SP;
        TestGame.Run("set LoginWindow.ServerChoice DEV");
        Assert.Equal("Dev Server", login.ServerChoiceLabel.text);
        // Device login hides the name, password and register controls; setting DeviceId back to 0
        // shows all three again.
        TestGame.Run("set LoginWindow.DeviceId 1");
        Assert.False(login.NameObject.activeSelf || login.PasswordObject.activeSelf || login.RegisterBTN.activeSelf);
        TestGame.Run("set LoginWindow.DeviceId 0");
        Assert.True(login.NameObject.activeSelf && login.PasswordObject.activeSelf && login.RegisterBTN.activeSelf);

        // The live server with the device id: a guest account, the same one on the next start.
        TestGame.Run("set LoginWindow.ServerChoice LIVE", "set LoginWindow.DeviceId 1", "set LoginWindow.DebugCookie 1", "set LoginWindow.SupportLogin 1",
            "call LoginWindow.OnClickLogin");
        Assert.Equal("Live Server", login.ServerChoiceLabel.text);
        // requestHeaders is a non-public instance field and is read through reflection; if it is
        // renamed, GetField returns null and the test fails with a NullReferenceException rather
        // than an assertion message.
        var headers = (System.Collections.Generic.Dictionary<string, string>)typeof(NetworkController)
            .GetField("requestHeaders", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(NetworkController.SP);
        // The DebugCookie and SupportLogin switches set before the login must each add their own
        // entry to the Cookie header.
        Assert.Contains("XDEBUG_SESSION=PHPSTORM", headers["Cookie"]);
        Assert.Contains("SUPPORT_LOGIN=1", headers["Cookie"]);
        WaitForBase();
        Assert.True(Player.SP.IsLiveServer);
        Assert.StartsWith("Guest", Player.SP.CurrentPlayerData.Name);
        // After a reboot that keeps prefs, a device login on LOCAL must return this same id, so
        // the stored device identity outlives the restart even though the server choice changes.
        string guest = Player.SP.CurrentPlayerData.Id;
        TestGame.Boot(clearPrefs: false);
        TestGame.Run("set LoginWindow.ServerChoice LOCAL", "set LoginWindow.DeviceId 1", "call LoginWindow.OnClickLogin");
        WaitForBase();
        Assert.False(Player.SP.IsLiveServer);
        Assert.Equal(guest, Player.SP.CurrentPlayerData.Id);
    }

    [Fact]
    public void RegisterLoadsTheGameAndTheNextStartLogsInWithTheSavedAccount()
    {
        string name = TestGame.UniqueName("reg");
        RegisterAndOpenBase(name);
        Assert.Equal(MenuController.MenuStates.inGame, MenuController.SP.GetState());
        Assert.Equal(name, Player.SP.CurrentPlayerData.Name);
        Assert.NotEmpty(Translation.SP.Translations);
        Assert.True(Shop.SP.ShopAvatarEntries.Count > 0 && FightingUnits.SP.UnitsConfig.Count > 0 && LevelUpConfig.SP.LevelUp.Count > 0 && Help.SP.HelpConfig.Count > 0);
        Assert.Contains("Coins=500", TestGame.Run("show"));
        Assert.Equal(name, PlayerPrefs.GetString(PlayerPrefStorage.SP.PlayerPrefsPrefix + "Username"));
        // Only inequality with the plain password is checked, so the test does not depend on how
        // the stored value is encoded.
        Assert.NotEqual("pw-" + name, PlayerPrefs.GetString(PlayerPrefStorage.SP.PlayerPrefsPrefix + "Password")); // kept encrypted
        string id = Player.SP.CurrentPlayerData.Id;

        // A restart with prefs kept must prefill the login window from the saved account, as the
        // next two assertions check.
        TestGame.Boot(clearPrefs: false);
        Assert.Equal(name, LoginWindow.SP.NameLabel.text);
        Assert.Equal("pw-" + name, LoginWindow.SP.PasswordLabel.value);
        TestGame.Run("set LoginWindow.ServerChoice LOCAL", "call LoginWindow.OnClickLogin");
        WaitForBase();
        Assert.Equal(id, Player.SP.CurrentPlayerData.Id);
    }

    [Fact]
    public void FailedLoginShowsTheFailureWindowWhoseButtonRetries()
    {
        string name = TestGame.UniqueName("fail");
        RegisterAndOpenBase(name);
        string id = Player.SP.CurrentPlayerData.Id;
        // A wrong password, a name already taken, an empty name.
        foreach (var attempt in new[] { name + " wrong-pw OnClickLogin", name + " pw-" + name + " OnClickRegister", " pw OnClickRegister" })
        {
            // Each attempt reads "name password method". The last one begins with a space, so " pw
            // OnClickRegister".Split(' ') gives "", "pw" and "OnClickRegister", which is an empty
            // name.
            var words = attempt.Split(' ');
            // Each attempt reboots with prefs kept, and every failure must end in loginFailure
            // while still in scene 0.
            TestGame.Boot(clearPrefs: false);
            TestGame.Run("set LoginWindow.ServerChoice LOCAL", "set LoginWindow.NameLabel.text " + words[0], "set LoginWindow.PasswordLabel " + words[1],
                "call LoginWindow." + words[2]);
            TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.loginFailure);
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        }

        // The failure window's own fields are still empty at this point, so its retry first shows
        // the empty-input message. The filled-in retry after it then returns to the login window
        // with the password carried over.
        TestGame.Run("call LoginFailure.OnClickLogin");
        Assert.Contains("Please enter a user name and a password.", TestGame.Run("show"));
        TestGame.Run("press OK", "set LoginFailure.NameLabel.text " + name, "set LoginFailure.PasswordLabel.text pw-" + name, "call LoginFailure.OnClickLogin");
        WaitForLogin();
        Assert.Equal("pw-" + name, LoginWindow.SP.PasswordLabel.value);
        TestGame.Run("set LoginWindow.ServerChoice LOCAL", "call LoginWindow.OnClickLogin");
        WaitForBase();
        Assert.Equal(id, Player.SP.CurrentPlayerData.Id);
    }

    [Fact]
    public void RefusedVersionOpensTheUpdateWindow()
    {
        TestGame.Boot();
        // The version is set before registering, so the refusal happens at login and the game
        // never leaves scene 0 or starts the loader (LoadPhase stays 0).
        TestGame.Run("set Player.Version 0.9", "set LoginWindow.ServerChoice LOCAL", "set LoginWindow.NameLabel.text " + TestGame.UniqueName("old"),
            "set LoginWindow.PasswordLabel pw", "call LoginWindow.OnClickRegister");
        TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.gameUpdate);
        TestGame.Run("wait 1");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(0, Loader.SP.LoadPhase);
        // Console.Out is swapped for a StringWriter only around the app store click and is
        // restored before the assertion, so the "[OpenURL]" line is captured and later output goes
        // back to the real console.
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        TestGame.Run("call CheckVersionWindow.OnClickOpenAppStore");
        Console.SetOut(console);
        Assert.Contains("[OpenURL] " + Player.SP.GameURL, output.ToString());
    }

    [Fact]
    public void ChangeNameInSettingsChangeNameWindowAndTutorial()
    {
        // The first account is registered so that its name already exists when the second account
        // tries to rename to it.
        string taken = TestGame.UniqueName("taken");
        RegisterAndOpenBase(taken);
        string name = TestGame.UniqueName("name");
        RegisterAndOpenBase(name);
        TestGame.Run("call HUDButtonActions.OnClickOpenSettings", "call SettingsWindow.SetCategory 2");
        Assert.Equal(MenuController.MenuStates.settings, MenuController.SP.GetState());
        Assert.Equal(name, SettingsWindow.SP.UserName.text);
        // Sending the unchanged current name is refused with a message, and no rename happens.
        TestGame.Run("call SettingsWindow.OnClickChangeName");
        Assert.Contains("Please enter another name.", TestGame.Run("show"));
        TestGame.Run("press OK", "set SettingsWindow.UserName.text " + taken, "call SettingsWindow.OnClickChangeName", "wait 1");
        // The server's refusal text carries its error code, and the local name must stay as it
        // was.
        Assert.Contains("This name is already taken. (Error: 60)", TestGame.Run("show"));
        Assert.Equal(name, Player.SP.CurrentPlayerData.Name);
        TestGame.Run("press OK", "set SettingsWindow.UserName.text " + name + "a", "call SettingsWindow.OnClickChangeName", "wait 1");
        var shown = TestGame.Run("show");
        Assert.Contains("Your name was changed.", shown);
        // The first successful rename also solves a story quest, and its popup shows in the same
        // output.
        Assert.Contains("QuestInfo=Quest solved!", shown); // the story quest "change your name"
        Assert.Equal(name + "a", Player.SP.CurrentPlayerData.Name);

        // After the quest reward, ChangeNameWindow and then TutorialChangeName each rename the
        // player, so all three rename paths must update CurrentPlayerData.Name.
        TestGame.Run("press OK", "call QuestFinishedPopup.OnClickGetReward", "wait 1", "call HUDButtonActions.OnClickOpenSettings",
            "set ChangeNameWindow.PlayerName.text " + name + "b", "call ChangeNameWindow.OnClickChangeName", "wait 1", "press OK");
        Assert.Equal(MenuController.MenuStates.inGame, MenuController.SP.GetState());
        Assert.Equal(name + "b", Player.SP.CurrentPlayerData.Name);
        TestGame.Run("set TutorialChangeName.PlayerName.text " + name + "c", "call TutorialChangeName.OnClickChangeName", "wait 1");
        Assert.Equal(name + "c", Player.SP.CurrentPlayerData.Name);
    }

    [Fact]
    public void SetPasswordSwitchToAnotherAccountAndBackToTheDevice()
    {
        string other = TestGame.UniqueName("other");
        RegisterAndOpenBase(other);
        string name = TestGame.UniqueName("acct");
        RegisterAndOpenBase(name);
        TestGame.Run("call HUDButtonActions.OnClickOpenSettings", "call SettingsWindow.SetCategory 2", "call SettingsWindow.OnClickChangePassword");
        Assert.Contains("Please enter a password.", TestGame.Run("show"));
        // An empty password is refused first; a filled one is saved and confirmed.
        TestGame.Run("press OK", "set SettingsWindow.Password new-pw", "call SettingsWindow.OnClickChangePassword", "wait 1");
        Assert.Contains("Your account data was saved.", TestGame.Run("show"));

        // The old password no longer opens this account; a wrong one does not open the other.
        TestGame.Run("press OK", "call SettingsWindow.SetCategory 3");
        // Each entry is "user password": this account with its replaced password, then the other
        // account with a wrong one. Both must give the same refusal.
        foreach (var account in new[] { name + " pw-" + name, other + " wrong" })
        {
            TestGame.Run("set SettingsWindow.AccountChangeUserName.text " + account.Split(' ')[0], "set SettingsWindow.AccountChangePassword " + account.Split(' ')[1],
                "call SettingsWindow.OnClickCheckAccount", "wait 1");
            Assert.Contains("Incorrect user name or password.", TestGame.Run("show"));
            TestGame.Run("press OK");
        }

        // The user name field still holds the other account's name from the last loop pass, so
        // only its correct password is set here.
        TestGame.Run("set SettingsWindow.AccountChangePassword pw-" + other, "call SettingsWindow.OnClickCheckAccount");
        WaitForLogin();
        Assert.Equal(other, LoginWindow.SP.NameLabel.text);
        TestGame.Run("set LoginWindow.ServerChoice LOCAL", "call LoginWindow.OnClickLogin");
        WaitForBase();
        Assert.Equal(other, Player.SP.CurrentPlayerData.Name);

        // Switching back to the device account leaves the name field empty, and a LOCAL login then
        // yields a guest account again.
        TestGame.Run("call HUDButtonActions.OnClickOpenSettings", "call SettingsWindow.OnClickChangeToDeviceAccount");
        WaitForLogin();
        Assert.Equal(string.Empty, LoginWindow.SP.NameLabel.text);
        TestGame.Run("set LoginWindow.ServerChoice LOCAL", "call LoginWindow.OnClickLogin");
        WaitForBase();
        Assert.StartsWith("Guest", Player.SP.CurrentPlayerData.Name);
    }

    [Fact]
    public void SaveOptionsAndChooseAnAvatar()
    {
        RegisterAndOpenBase(TestGame.UniqueName("opt"));
        var settings = SettingsWindow.SP;
        TestGame.Run("call HUDButtonActions.OnClickOpenSettings");
        // These are the defaults for a new player: every switch on except DisableHelp, and the
        // first avatar.
        Assert.True(settings.FriendshipInvites.value && settings.MessagesFromAll.value && settings.Sound.value && settings.Music.value && !settings.DisableHelp.value);
        Assert.Equal("Avatar_1", settings.Avatar.spriteName);
        // One next-avatar click moves Avatar_1 to Avatar_2, and saving sends the five switches and
        // the avatar together.
        TestGame.Run("set SettingsWindow.FriendshipInvites 0", "set SettingsWindow.MessagesFromAll 0", "set SettingsWindow.Sound 0", "set SettingsWindow.Music 0",
            "set SettingsWindow.DisableHelp 1", "call SettingsWindow.OnClickSetNextAvatar", "call SettingsWindow.OnClickSaveSettings", "wait 1");
        var data = Player.SP.CurrentPlayerData;
        Assert.Equal(MenuController.MenuStates.inGame, MenuController.SP.GetState());
        Assert.False(data.Settings.AllowFriendInvites || data.Settings.AllowMessagesFromAll || data.Settings.SoundVolume || data.Settings.MusicVolume || data.Settings.ShowHelp);
        Assert.False(Assets.SoundController.SP.BackgroundMusicPlayer.enabled);
        Assert.Equal(2, data.Avatar);

        // Back on, and the next avatar (3) is still locked: it is not sent.
        TestGame.Run("call HUDButtonActions.OnClickOpenSettings");
        Assert.False(settings.Music.value || settings.FriendshipInvites.value);
        Assert.Equal("Avatar_2", settings.Avatar.spriteName);
        // A second next-avatar click would reach avatar 3, which is locked, so the saved avatar
        // stays 2.
        TestGame.Run("set SettingsWindow.FriendshipInvites 1", "set SettingsWindow.MessagesFromAll 1", "set SettingsWindow.Sound 1", "set SettingsWindow.Music 1",
            "set SettingsWindow.DisableHelp 0", "call SettingsWindow.OnClickSetNextAvatar", "call SettingsWindow.OnClickSaveSettings", "wait 1");
        data = Player.SP.CurrentPlayerData;
        Assert.True(data.Settings.AllowFriendInvites && data.Settings.AllowMessagesFromAll && data.Settings.SoundVolume && data.Settings.MusicVolume && data.Settings.ShowHelp);
        Assert.True(Assets.SoundController.SP.BackgroundMusicPlayer.enabled);
        Assert.Equal(2, data.Avatar);
    }

    [Fact]
    public void TickEveryMinuteAndFightCounterRefresh()
    {
        RegisterAndOpenBase(TestGame.UniqueName("tick"));
        Func<string> hud = () => TestGame.Run("show");
        Assets.TimerController.ResetTickTimer(); // static: earlier boots in this process have counted on it
        var data = Player.SP.CurrentPlayerData;
        // Coins are changed only locally, so the value shown afterwards reveals whether the tick's
        // server reply has replaced it.
        data.Coins = 1; // as if the server had changed meanwhile
        Player.SP.CurrentPlayerData = data;
        // After 58 waited the minute has not passed and the local 1 still shows; the next 3 cross
        // it (61), so the tick is sent and its reply brings 500 back.
        TestGame.Run("call NetworkFunctionsPlayer.PlayerHUD", "wait 58");
        Assert.Contains("Coins=1;", hud());
        TestGame.Run("wait 3");
        Assert.Contains("action=tick", NetworkController.SP.LastRequest);
        Assert.Contains("Coins=500;", hud());

        // A used fight comes back when its timer ends: Player/getData refreshes the counter.
        data = Player.SP.CurrentPlayerData;
        // Four of five fights are used, with the timer ending 2 later, so the 3-step wait lets it
        // run out; getData then refreshes the counter to 5 / 5.
        data.FightsInfo.CurrentFights = 4;
        data.FightsInfo.Endtime = Assets.TimerController.GetTimestamp() + 2;
        Player.SP.CurrentPlayerData = data;
        Player.SP.FightTimeEvent.RemainingTime = 2;
        TestGame.Run("call NetworkFunctionsPlayer.PlayerHUD");
        Assert.Contains("FightCounter=4 / 5", hud());
        TestGame.Run("wait 3");
        Assert.Contains("action=getData", NetworkController.SP.LastRequest);
        Assert.Contains("FightCounter=5 / 5", hud());
    }

    [Fact]
    public void ResumeFromBackgroundClosesTheWindowAndTicks()
    {
        RegisterAndOpenBase(TestGame.UniqueName("bg"));
        // Tapping the building cell opens its overview, which the resume must close.
        TestGame.Run("tap 26.5 10.5", "wait 1");
        Assert.Equal(MenuController.MenuStates.buildingOverview, MenuController.SP.GetState());
        var data = Player.SP.CurrentPlayerData;
        data.Coins = 1; // as if the server had changed meanwhile
        Player.SP.CurrentPlayerData = data;
        // The pause command with a wait stands for leaving and resuming the app, and it must close
        // the window and send a tick that also asks for buildings.
        TestGame.Run("pause 1", "wait 1");
        Assert.Equal(MenuController.MenuStates.advertisment, MenuController.SP.GetState()); // the window closed; the tick brought the session's first ad
        Assert.Contains("action=tick&buildings=True", NetworkController.SP.LastRequest);
        Assert.Equal(500, Player.SP.CurrentPlayerData.Coins);
    }

    [Fact]
    public void ErrorsShowTheirPopupReportAndRestart()
    {
        RegisterAndOpenBase(TestGame.UniqueName("err"));
        // A logged error must be reported to the server, shown as a popup, and stop time
        // (timeScale 0) until Restart returns it to 1.
        Debug.LogError("test failure");
        TestGame.Run("wait 1");
        Assert.Contains("action=logError", NetworkController.SP.LastRequest);
        Assert.Contains("Error: [Unity Error] test failure", TestGame.Run("show"));
        Assert.Equal(0, Time.timeScale);
        TestGame.Run("press Restart");
        WaitForLogin();
        Assert.Equal(1, Time.timeScale);

        // The server no longer knows the session: the not-logged-in popup, then nothing more is sent until the restart.
        TestGame.Run("set LoginWindow.ServerChoice LOCAL", "call LoginWindow.OnClickLogin");
        WaitForBase();
        var data = Player.SP.CurrentPlayerData;
        // The session id is replaced only locally, so the server no longer knows the session on
        // the next request.
        data.SessionId = "forgotten";
        Player.SP.CurrentPlayerData = data;
        TestGame.Run("call NetworkFunctionsPlayer.GetPlayerDataRequest", "wait 1");
        Assert.Contains("You are not logged in.", TestGame.Run("show"));
        Assert.True(Player.SP.CurrentPlayerData.IsLoggedOut);
        // Once IsLoggedOut is set, a further request is not queued at all, and the queue length
        // stays 0 until the restart.
        TestGame.Run("call NetworkFunctionsPlayer.GetPlayerDataRequest");
        Assert.Equal(0, NetworkController.SP.GetRequestQueueLength());
        TestGame.Run("press Restart");
        WaitForLogin();
    }

    /// <summary>Waits until a restart has brought back scene 0 with the login window.</summary>
    static void WaitForLogin()
    {
        // The null check comes before GetState because during a restart MenuController.SP can be
        // missing, and the && order keeps it from being dereferenced.
        TestGame.WaitFor(() => SceneManager.GetActiveScene().buildIndex == 0 && MenuController.SP != null && MenuController.SP.GetState() == MenuController.MenuStates.login);
    }

    /// <summary>Waits until the loading chain has reached scene 1 and the Loader has built the base.</summary>
    static void WaitForBase()
    {
        // The Loader disabling itself marks that the base is built, and the null check covers
        // frames before scene 1 has created it.
        TestGame.WaitFor(() => SceneManager.GetActiveScene().buildIndex == 1 && Loader.SP != null && !Loader.SP.enabled);
    }
}
