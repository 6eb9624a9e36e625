using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class HelpWindow : MonoBehaviour
{
    #region FIELDS

    /// <summary>
    /// Gets the singleton instance of this class.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static HelpWindow SP;

    /// <summary>
    /// The actual amount help label.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel HelpAmount;

    /// <summary>
    /// The help headline label.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel HelpHeadline;

    /// <summary>
    /// The help text.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel HelpText;

    /// <summary>
    /// The help disable toggle value.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIToggle DisableHelp;

    private int helpIndex;
    private List<Help.HelpData> availableHelp = new List<Help.HelpData>();

    #endregion

    #region METHODS

    /// <summary>
    /// Initializes the help window.
    /// </summary>
    public void Init()
    {
        // Rebuilt on every opening, so tips follow the player's current level.
        availableHelp = new List<Help.HelpData>();  
        for (int i = 0; i < Help.SP.HelpConfig.Count; i++)
        {
            if (Player.SP.CurrentPlayerData.PlayerLevel.Level >= Help.SP.HelpConfig[i].MinLevel)
            {
                // A tip applies when MinLevel <= level <= MaxLevel, both ends inclusive; a
                // MaxLevel of -1 means no upper bound.
                if (Player.SP.CurrentPlayerData.PlayerLevel.Level <= Help.SP.HelpConfig[i].MaxLevel || Help.SP.HelpConfig[i].MaxLevel == -1)
                {
                    availableHelp.Add(Help.SP.HelpConfig[i]);
                }
            }
        }

        // Starts on a random tip. The upper bound is exclusive, so an empty list gives 0, which
        // SetHelpData shows as "no help".
        this.helpIndex = UnityEngine.Random.Range(0, availableHelp.Count);
        this.SetHelpData();
    }

    /// <summary>
    /// On click event for close window button.
    /// </summary>
    public void OnClickCloseWindow()
    {
        // Turning help off is stored in the player data and in PlayerPrefs under the prefixed
        // "ShowHelp" key, so it lasts after a restart.
        if (this.DisableHelp.value)
        {
            // The player data is copied out, changed and written back, because the setting only
            // takes effect once the property is set again.
            Player.PlayerData playerData = Player.SP.CurrentPlayerData;
            playerData.Settings.ShowHelp = false;
            Player.SP.CurrentPlayerData = playerData;
            PlayerPrefs.SetInt(PlayerPrefStorage.SP.PlayerPrefsPrefix + "ShowHelp", 0);
        }

        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
        FightEndWindow.SP.GoHome();
    }

    /// <summary>
    /// On click event for next help entry button.
    /// </summary>
    public void OnClickSetNextHelpEntry()
    {
        // Wraps around to the first tip after the last; with 3 tips the index goes 2 then 0.
        if (this.helpIndex + 1 < availableHelp.Count)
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
    /// On click event for previous help entry button.
    /// </summary>
    public void OnClickSetPreviousHelpEntry()
    {
        // Wraps around to the last tip before the first. With an empty list the index becomes -1,
        // which SetHelpData shows as "no help".
        if (this.helpIndex - 1 > -1)
        {
            this.helpIndex--;
        }
        else
        {
            this.helpIndex = availableHelp.Count - 1;
        }

        this.SetHelpData();
    }

    /// <summary>
    /// Awakes this instance.
    /// </summary>
    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }

    /// <summary>
    /// Sets the help data.
    /// </summary>
    private void SetHelpData()
    {
        // Guards against an empty list or an index out of range and shows the "no help" text and 0
        // / 0 instead.
        if (this.helpIndex > -1 && this.helpIndex < availableHelp.Count)
        {            
            this.HelpHeadline.text = Translation.SP.GetTranslation("HELP_NUMBER") + " " + availableHelp[this.helpIndex].Id;
            this.HelpText.text = availableHelp[this.helpIndex].Text;
            // Shown counting from one: index 0 of 5 tips reads "1 / 5".
            this.HelpAmount.text = (this.helpIndex + 1) + " / " + availableHelp.Count;
        }
        else
        {
            this.HelpHeadline.text = string.Empty;
            this.HelpText.text = Translation.SP.GetTranslation("NO_HELP_AVAILABALE");
            this.HelpAmount.text = "0 / 0";
        }
    }

    #endregion
}
