/*
 * Drives a tabbed settings window with four panels: game settings, account details, switching to
 * another account, and a paged help viewer. SetCategory is the single switch between panels: it
 * hides all four, resets the help page, marks one tab sprite as selected and fills the chosen
 * panel from Player.SP data. Button handlers check the input fields, then either pass the values
 * to NetworkFunctionsPlayer requests or show a translated warning popup with an error sound.
 * Account switching clears stored PlayerPrefs keys under the shared prefix and then calls
 * Restarter.SP.ChangeAccount. Avatar and help browsing keep their position in private index fields
 * that wrap around at both ends.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

public class SettingsWindow : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static SettingsWindow SP;
    
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject AccountChangeContent;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIInput AccountChangePassword;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel AccountChangeUserName;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject AccountContent;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Avatar;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIToggle FriendshipInvites;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject HeaderAnimation;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel HelpAmount;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject HelpContent;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel HelpHeadline;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel HelpText;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject MenuTabs;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIToggle MessagesFromAll;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIToggle Music;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIInput Password;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject SettingsContent;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIToggle Sound;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabAccount;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabAccountChange;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabHelp;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabSettings;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel UserId;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel UserName;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Version;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIToggle DisableHelp;

    /// <summary>
    /// Avatar number shown in the settings panel, counted from 1 up to the number of shop avatar
    /// entries. It is loaded from the player data and changed by the arrow buttons.
    /// </summary>
    private int avatarIndex = 0;

    /// <summary>
    /// Last value passed to SetCategory; the values 1 to 4 each select a panel.
    /// </summary>
    private int category = 0;

    /// <summary>
    /// Zero-based position in Help.SP.HelpConfig; reset to 0 on every SetCategory call.
    /// </summary>
    private int helpIndex = 0;

    public int GetCategory()
    {
        return this.category;
    }

    /// <summary>
    /// Restarts the header animation and the menu tabs by calling their Start methods directly,
    /// then opens the settings panel, so the window always begins on category 1 after Init.
    /// </summary>
    public void Init()
    {
        this.HeaderAnimation.GetComponent<WindowHeader>().Start();
        this.MenuTabs.GetComponent<MenuTabs>().Start();
        this.SetCategory(1);
    }
    
    /// <summary>
    /// SetAccountData fills the name label with the current name, so leaving it unchanged hits the
    /// warning branch instead of sending a request.
    /// </summary>
    public void OnClickChangeName()
    {
        if (!(this.UserName.text.Equals(Player.SP.CurrentPlayerData.Name)))
        {
            NetworkFunctionsPlayer.SP.ChangePlayerNameRequest(this.UserName.text);
        }
        else
        {
            PopupManager.NewPopup(Translation.SP.GetTranslation("ENTER_OTHER_NAME"), Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
            SoundController.SP.PlaySound(SoundController.Clips.Error);
        }
    }

    /// <summary>
    /// Only an empty password is rejected; any non-empty value is sent as it is.
    /// </summary>
    public void OnClickChangePassword()
    {
        if (this.Password.value.Length > 0)
        {
            NetworkFunctionsPlayer.SP.SetPlayerPasswordRequest(this.Password.value);
        }
        else
        {
            PopupManager.NewPopup(Translation.SP.GetTranslation("SET_PASSWORD"), Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
            SoundController.SP.PlaySound(SoundController.Clips.Error);
        }
    }
    
    /// <summary>
    /// Removes the stored username and password along with the shop, rating and help keys, so the
    /// account change starts without saved credentials.
    /// </summary>
    public void OnClickChangeToDeviceAccount()
    {
        PlayerPrefs.DeleteKey(PlayerPrefStorage.SP.PlayerPrefsPrefix + "Username");
        PlayerPrefs.DeleteKey(PlayerPrefStorage.SP.PlayerPrefsPrefix + "Password");
        PlayerPrefs.DeleteKey(PlayerPrefStorage.SP.PlayerPrefsPrefix + "Shop");
        PlayerPrefs.DeleteKey(PlayerPrefStorage.SP.PlayerPrefsPrefix + "AppRating");
        PlayerPrefs.DeleteKey(PlayerPrefStorage.SP.PlayerPrefsPrefix + "ShowHelp");

        Restarter.SP.ChangeAccount();
    }

    /// <summary>
    /// Both the user name and the password must be non-empty before the check request is sent.
    /// </summary>
    public void OnClickCheckAccount()
    {
        if (this.AccountChangePassword.value.Length > 0 && this.AccountChangeUserName.text.Length > 0)
        {
            NetworkFunctionsPlayer.SP.CheckAccountRequest(this.AccountChangeUserName.text, this.AccountChangePassword.value);
        }
        else
        {
            PopupManager.NewPopup(Translation.SP.GetTranslation("SET_CORRECT_USERDATA"), Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
            SoundController.SP.PlaySound(SoundController.Clips.Error);
        }
    }
    
    /// <summary>
    /// Stores the entered credentials before restarting. The username goes straight into
    /// PlayerPrefs under the prefix, while the password goes through PlayerPrefStorage.SaveData.
    /// Unlike OnClickChangeToDeviceAccount, this method keeps those two keys and clears only the
    /// shop, rating and help keys.
    /// </summary>
    public void ChangeToExistingAccount()
    {
        PlayerPrefs.SetString(PlayerPrefStorage.SP.PlayerPrefsPrefix + "Username", this.AccountChangeUserName.text);
        PlayerPrefStorage.SP.SaveData("Password", this.AccountChangePassword.value);

        PlayerPrefs.DeleteKey(PlayerPrefStorage.SP.PlayerPrefsPrefix + "Shop");
        PlayerPrefs.DeleteKey(PlayerPrefStorage.SP.PlayerPrefsPrefix + "AppRating");
        PlayerPrefs.DeleteKey(PlayerPrefStorage.SP.PlayerPrefsPrefix + "ShowHelp");

        Restarter.SP.ChangeAccount();
    }
    
    public void OnClickCloseWindow()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }
    
    /// <summary>
    /// Turns the toggles into request values: friend invites are 1 when checked, and each volume is
    /// 1f or 0f, so no level in between is ever sent. The window switches back to the in-game state
    /// before any request is issued.
    /// </summary>
    public void OnClickSaveSettings()
    {
        int newAllowFriendInvites = 0;
        if (this.FriendshipInvites.value)
        {
            newAllowFriendInvites = 1;
        }

        int newAllowMessagesFromAll = 1;
        if (this.MessagesFromAll.value)
        {
            newAllowMessagesFromAll = 0;
        }

        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);

        float newSoundVolume = 0f;
        if (this.Sound.value)
        {
            newSoundVolume = 1f;
        }

        float newMusicVolume = 0f;
        if (this.Music.value)
        {
            newMusicVolume = 1f;
        }

        // The help flag is kept only in PlayerPrefs and is not part of SettingsRequest; a checked
        // DisableHelp stores 0.
        if (this.DisableHelp.value)
        {
            PlayerPrefs.SetInt(PlayerPrefStorage.SP.PlayerPrefsPrefix + "ShowHelp", 0);
        }
        else
        {
            PlayerPrefs.SetInt(PlayerPrefStorage.SP.PlayerPrefsPrefix + "ShowHelp", 1);
        }

        NetworkFunctionsPlayer.SP.SettingsRequest(newAllowFriendInvites, newAllowMessagesFromAll, newSoundVolume, newMusicVolume);
        // The avatar is sent only when it differs from the saved one and its shop entry is
        // unlocked; a locked choice is dropped with no message. Avatar numbers start at 1 and the
        // list index at 0, so avatar 3 is checked against ShopAvatarEntries[2].
        if (this.avatarIndex != Player.SP.CurrentPlayerData.Avatar)
        {
            if (Shop.SP.ShopAvatarEntries[this.avatarIndex - 1].Unlocked)
            {
                NetworkFunctionsPlayer.SP.AvatarRequest(this.avatarIndex);
            }
        }
    }
    
    /// <summary>
    /// Steps forward through avatars 1 to the entry count and wraps; with 5 entries, avatar 5 moves
    /// to 1.
    /// </summary>
    public void OnClickSetNextAvatar()
    {
        if (this.avatarIndex + 1 <= Shop.SP.ShopAvatarEntries.Count)
        {
            this.avatarIndex++;
            this.Avatar.spriteName = "Avatar_" + this.avatarIndex;
        }
        else
        {
            this.avatarIndex = 1;
            this.Avatar.spriteName = "Avatar_" + this.avatarIndex;
        }
    }
    
    /// <summary>
    /// Wraps from the last help entry to the first. With an empty HelpConfig the index stays 0,
    /// which SetHelpData treats as out of range, so it shows the no-help text.
    /// </summary>
    public void OnClickSetNextHelpEntry()
    {
        if (this.helpIndex + 1 < Help.SP.HelpConfig.Count)
        {
            this.helpIndex++;
        }
        else
        {
            this.helpIndex = 0;
        }

        this.SetHelpData();
    }
    
    /// <summary>
    /// Steps backward and wraps: from avatar 1 it goes to the entry count, so 1 becomes 5 when
    /// there are 5 entries.
    /// </summary>
    public void OnClickSetPreviousAvatar()
    {
        if (this.avatarIndex - 1 > 0)
        {
            this.avatarIndex--;
        }
        else
        {
            this.avatarIndex = Shop.SP.ShopAvatarEntries.Count;
        }
        
        this.Avatar.spriteName = "Avatar_" + this.avatarIndex;
    }
    
    /// <summary>
    /// From index 0 it wraps to Count - 1. With no help entries that gives -1, which SetHelpData
    /// also shows as the no-help case.
    /// </summary>
    public void OnClickSetPreviousHelpEntry()
    {
        if (this.helpIndex - 1 > -1)
        {
            this.helpIndex--;
        }
        else
        {
            this.helpIndex = Help.SP.HelpConfig.Count - 1;
        }

        this.SetHelpData();
    }
    
    /// <summary>
    /// Hides every panel first, so only the selected one ends up active. A value outside 1 to 4
    /// leaves all four panels hidden and the tab sprites as they were.
    /// </summary>
    public void SetCategory(int category)
    {
        this.category = category;
        this.SettingsContent.SetActive(false);
        this.AccountContent.SetActive(false);
        this.AccountChangeContent.SetActive(false);
        this.HelpContent.SetActive(false);

        this.helpIndex = 0;

        switch (this.category)
        {
            // In each case the selected tab gets tab_s and the other three get tab_n, and then the
            // matching panel is filled and shown.
            case 1:
                this.TabSettings.spriteName = "tab_s";
                this.TabAccount.spriteName = "tab_n";
                this.TabAccountChange.spriteName = "tab_n";
                this.TabHelp.spriteName = "tab_n";
                this.SetSettingsData();
                break;
            case 2:
                this.TabSettings.spriteName = "tab_n";
                this.TabAccount.spriteName = "tab_s";
                this.TabAccountChange.spriteName = "tab_n";
                this.TabHelp.spriteName = "tab_n";
                this.SetAccountData();
                break;
            case 3:
                this.TabSettings.spriteName = "tab_n";
                this.TabAccount.spriteName = "tab_n";
                this.TabAccountChange.spriteName = "tab_s";
                this.TabHelp.spriteName = "tab_n";
                this.SetAccountChangeData();
                break;
            case 4:
                this.TabSettings.spriteName = "tab_n";
                this.TabAccount.spriteName = "tab_n";
                this.TabAccountChange.spriteName = "tab_n";
                this.TabHelp.spriteName = "tab_s";
                this.SetHelpData();
                break;
        }
    }

    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }
    
    private void SetAccountChangeData()
    {
        this.AccountChangeContent.SetActive(true);
    }
    
    /// <summary>
    /// Shows the player's name and PaymentId. OnClickChangeName later compares this name label
    /// against the stored name.
    /// </summary>
    private void SetAccountData()
    {
        this.UserName.text = Player.SP.CurrentPlayerData.Name;
        this.UserId.text = Player.SP.CurrentPlayerData.PaymentId.ToString();
        this.AccountContent.SetActive(true);
    }
    
    private void SetHelpData()
    {
        this.HelpContent.SetActive(true);

        // The counter is shown 1-based: index 2 of seven entries reads 3 / 7.
        if (this.helpIndex > -1 && this.helpIndex < Help.SP.HelpConfig.Count)
        {
            this.HelpHeadline.text = Translation.SP.GetTranslation("HELP_NUMBER") + " " + Help.SP.HelpConfig[this.helpIndex].Id;
            this.HelpText.text = Help.SP.HelpConfig[this.helpIndex].Text;
            this.HelpAmount.text = (this.helpIndex + 1) + " / " + Help.SP.HelpConfig.Count;
        }
        else
        {
            // An out-of-range index, including the empty-config case, clears the headline, shows
            // the translated no-help text and sets the counter to 0 / 0.
            this.HelpHeadline.text = string.Empty;
            this.HelpText.text = Translation.SP.GetTranslation("NO_HELP_AVAILABALE");
            this.HelpAmount.text = "0 / 0";
        }
    }
    
    /// <summary>
    /// Copies the saved settings into the toggles. DisableHelp is the inverse of ShowHelp, which
    /// matches how OnClickSaveSettings writes the ShowHelp key.
    /// </summary>
    private void SetSettingsData()
    {
        this.Version.text = Player.SP.Version.ToString();
        this.MessagesFromAll.value = Player.SP.CurrentPlayerData.Settings.AllowMessagesFromAll;
        this.FriendshipInvites.value = Player.SP.CurrentPlayerData.Settings.AllowFriendInvites;
        this.Music.value = Player.SP.CurrentPlayerData.Settings.MusicVolume;
        this.Sound.value = Player.SP.CurrentPlayerData.Settings.SoundVolume;
        this.DisableHelp.value = !Player.SP.CurrentPlayerData.Settings.ShowHelp;

        // An avatar of 0 is shown and indexed as avatar 1, so browsing starts from avatar 1 rather
        // than 0.
        if (Player.SP.CurrentPlayerData.Avatar == 0)
        {
            this.Avatar.spriteName = "Avatar_1";
            this.avatarIndex = 1;
        }
        else
        {
            this.Avatar.spriteName = "Avatar_" + Player.SP.CurrentPlayerData.Avatar;
            this.avatarIndex = Player.SP.CurrentPlayerData.Avatar;
        }
        
        this.SettingsContent.SetActive(true);
    }
}
