/*
 * Handles the login button using name and password labels. When both hold at least one character,
 * it switches the menu to the in-game state and stores the name in PlayerPrefs under the shared
 * prefix. It stores the password through PlayerPrefStorage and then calls Restarter to change the
 * account. Otherwise it shows a translated warning popup and plays the error sound.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

/// <summary>
/// Help to handle user access
/// </summary>
public class LoginFailure : MonoBehaviour
{
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UILabel NameLabel;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UILabel PasswordLabel;

    /// <summary>
    /// Click event for login button
    /// </summary>
    public void OnClickLogin()
    {
        // Only length is checked, so a label holding just spaces still counts as filled in.
        if (PasswordLabel.text.Length > 0 && NameLabel.text.Length > 0)
        {
            // The menu switches before the credentials are saved and before ChangeAccount runs.
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
            PlayerPrefs.SetString(
                PlayerPrefStorage.SP.PlayerPrefsPrefix + "Username", NameLabel.text);
            PlayerPrefStorage.SP.SaveData("Password", PasswordLabel.text);
            Restarter.SP.ChangeAccount();
        }
        else
        {
            PopupManager.NewPopup(
                Translation.SP.GetTranslation("SET_CORRECT_USERDATA"),
                Translation.SP.GetTranslation("WARNING"),
                Translation.SP.GetTranslation("BUTTON_OK"));
            SoundController.SP.PlaySound(SoundController.Clips.Error);
        }
    }
}
