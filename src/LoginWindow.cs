/*
 * Collects login or registration input, the chosen server and three toggles, then passes them to
 * the player and network singletons. A login or register click switches the menu to in-game and
 * stores or clears credentials. It then sets Register, marks the player as live only for server
 * index 1, configures the server URL and requests translations for the system language. The server
 * index is shared state written only by OnValueChange and is 0 until a choice is made. SP refers
 * to the first instance that wakes.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Help to handle user access
/// </summary>
public class LoginWindow : MonoBehaviour
{
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public static LoginWindow SP;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UIToggle DebugCookie;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UIToggle DeviceId;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UIToggle SupportLogin;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UILabel NameLabel;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public GameObject NameObject;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UIInput PasswordLabel;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public GameObject PasswordObject;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public GameObject RegisterBTN;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UIPopupList ServerChoice;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UILabel ServerChoiceLabel;

    /// <summary>
    /// Set by OnValueChange to 0 for DEV, 1 for LIVE and 2 for LOCAL; an unrecognised choice leaves
    /// the previous value in place.
    /// </summary>
    private int server;

    /// <summary>
    /// Used for register - yes or no
    /// </summary>
    public bool Register { get; set; }

    /// <summary>
    /// Click event for login button
    /// </summary>
    public void OnClickLogin()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);

        // Captured before the branch below can overwrite Player.SP.UserName, so the later
        // comparison sees the name from before this click.
        string previousUserName = Player.SP.UserName;

        // Without device ID, the typed name and password are stored and handed to the player; with
        // it, both the stored and the in-memory credentials are cleared.
        if (!DeviceId.value)
        {
            PlayerPrefs.SetString(
                PlayerPrefStorage.SP.PlayerPrefsPrefix + "Username", NameLabel.text);
            PlayerPrefStorage.SP.SaveData("Password", PasswordLabel.value);
            Player.SP.UserName = NameLabel.text;
            Player.SP.Password = PasswordLabel.value;
        }
        else
        {
            PlayerPrefs.DeleteKey(PlayerPrefStorage.SP.PlayerPrefsPrefix + "Username");
            PlayerPrefs.DeleteKey(PlayerPrefStorage.SP.PlayerPrefsPrefix + "Password");
            Player.SP.UserName = string.Empty;
            Player.SP.Password = string.Empty;
        }

        // The label is compared even when device ID is on and its input is hidden. For example, if
        // the previous name was "a" and the label reads "b", the Shop, AppRating and ShowHelp keys
        // are deleted.
        if (!NameLabel.text.Equals(previousUserName))
        {
            PlayerPrefs.DeleteKey(PlayerPrefStorage.SP.PlayerPrefsPrefix + "Shop");
            PlayerPrefs.DeleteKey(PlayerPrefStorage.SP.PlayerPrefsPrefix + "AppRating");
            PlayerPrefs.DeleteKey(PlayerPrefStorage.SP.PlayerPrefsPrefix + "ShowHelp");
        }

        Register = false;

        // Only index 1 counts as live; DEV and LOCAL both set IsLiveServer to false.
        if (this.server == 1)
        {
            Player.SP.IsLiveServer = true;
        }
        else
        {
            Player.SP.IsLiveServer = false;
        }

        // The URL is configured from the server index and both toggles before the translation
        // request. That request sends the enum name of the system language, such as "English".
        NetworkController.SP.SetServerURL(this.server, DebugCookie.value, SupportLogin.value);
        NetworkFunctionsPlayer.SP.TranslationRequest(Application.systemLanguage.ToString());
    }

    /// <summary>
    /// Click event for register button
    /// </summary>
    public void OnClickRegister()
    {
        // Follows the same flow as login, but it always stores the typed credentials regardless of
        // device ID, always deletes the three keys and sets Register to true.
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
        PlayerPrefs.SetString(
            PlayerPrefStorage.SP.PlayerPrefsPrefix + "Username", NameLabel.text);
        PlayerPrefStorage.SP.SaveData("Password", PasswordLabel.value);
        Player.SP.UserName = NameLabel.text;
        Player.SP.Password = PasswordLabel.value;

        PlayerPrefs.DeleteKey(PlayerPrefStorage.SP.PlayerPrefsPrefix + "Shop");
        PlayerPrefs.DeleteKey(PlayerPrefStorage.SP.PlayerPrefsPrefix + "AppRating");
        PlayerPrefs.DeleteKey(PlayerPrefStorage.SP.PlayerPrefsPrefix + "ShowHelp");

        Register = true;

        if (this.server == 1)
        {
            Player.SP.IsLiveServer = true;
        }
        else
        {
            Player.SP.IsLiveServer = false;
        }

        NetworkController.SP.SetServerURL(this.server, DebugCookie.value, SupportLogin.value);
        NetworkFunctionsPlayer.SP.TranslationRequest(Application.systemLanguage.ToString());
    }

    /// <summary>
    /// Click event for server change
    /// </summary>
    public void OnValueChange()
    {
        // Maps the popup value to both the server index and its label; any other value changes
        // neither.
        switch (ServerChoice.value)
        {
            case "DEV":
                this.server = 0;
                ServerChoiceLabel.text = "Dev Server";
                break;
            case "LIVE":
                this.server = 1;
                ServerChoiceLabel.text = "Live Server";
                break;
            case "LOCAL":
                this.server = 2;
                ServerChoiceLabel.text = "Local Server";
                break;
        }
    }

    /// <summary>
    /// Set last user data
    /// </summary>
    /// <param name="user">User Name</param>
    /// <param name="pass">Password</param>
    public void SetUserPrefs(string user, string pass)
    {
        // Writes directly into the controls, so the next login or register click reads these
        // values unless the user edits them.
        NameLabel.text = user;
        PasswordLabel.value = pass;
    }

    /// <summary>
    /// Click event for device ID
    /// </summary>
    public void ToogleDeviceId()
    {
        // Hiding the controls does not clear their text, so the name label still takes part in the
        // name comparison during login.
        if (DeviceId.value)
        {
            RegisterBTN.SetActive(false);
            NameObject.SetActive(false);
            PasswordObject.SetActive(false);
        }
        else
        {
            RegisterBTN.SetActive(true);
            NameObject.SetActive(true);
            PasswordObject.SetActive(true);
        }
    }

    private void Awake()
    {
        // A second instance does not replace SP, but it still resets its own toggles below.
        if (SP == null)
        {
            SP = this;
        }

        // All three toggles start off whatever the scene sets, so login stores the typed
        // credentials and SetServerURL receives false for both flags until the user changes them.
        DebugCookie.value = false;
        DeviceId.value = false;
        SupportLogin.value = false;
    }
}
