/*
 * Drives a star-rating dialog: Init dims every star and shows the confirm button's inactive
 * sprite, star buttons call SetStarValue through the static SP instance, and both closing paths
 * store an "AppRating" flag in PlayerPrefs, switch to the in-game menu state and go home through
 * FightEndWindow. Awake must have run first, because callers reach this component only through SP.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class AppRating : MonoBehaviour
{
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static AppRating SP;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIToggle Rating;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite[] Stars;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite ConfirmBTN;

    /// <summary>
    /// The chosen star count, where zero means none is picked and confirming then opens no URL.
    /// </summary>
    private int starCount;

    public void Init()
    {
        starCount = 0;
        for (int i = 0; i < Stars.Length; i++)
        {
            Stars[i].spriteName = "Rating_Star_inactive";
        }

        ConfirmBTN.spriteName = "b_normal_i";
    }

    public void OnClickCloseWindow()
    {
        // A checked toggle stores 0 and an unchecked one stores 1 under the prefixed key.
        if (Rating.value)
        {
            PlayerPrefs.SetInt(PlayerPrefStorage.SP.PlayerPrefsPrefix + "AppRating", 0);
        }
        else
        {
            PlayerPrefs.SetInt(PlayerPrefStorage.SP.PlayerPrefsPrefix + "AppRating", 1);
        }

        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
        FightEndWindow.SP.GoHome();
    }

    public void SetStarValue(int starCount)
    {
        this.starCount = starCount;
        for (int i = 0; i < Stars.Length; i++)
        {
            // Stars light from the left: with five sprites, SetStarValue(3) lights indices 0 to 2
            // and dims 3 and 4.
            if (i < this.starCount)
            {
                Stars[i].spriteName = "Rating_Star_active";
            }
            else
            {
                Stars[i].spriteName = "Rating_Star_inactive";
            }
        }

        // A count of zero leaves the button sprite as it was.
        if (this.starCount > 0)
        {
            ConfirmBTN.spriteName = "b_normal_n";
        }
    }

    public void OnClickOpenAppRating()
    {
        if (starCount > 0)
        {
            // Four or more stars open the game URL, and one to three open the translated feedback
            // URL.
            if (starCount > 3)
            {
                Application.OpenURL(Player.SP.GameURL);
            }
            else
            {
                Application.OpenURL(Translation.SP.GetTranslation("FEEDBACK_URL"));
            }
        }

        // Confirming stores 0 whatever the toggle holds.
        PlayerPrefs.SetInt(PlayerPrefStorage.SP.PlayerPrefsPrefix + "AppRating", 0);

        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
        FightEndWindow.SP.GoHome();
    }

    private void Awake()
    {
        // Only the first instance to wake becomes SP.
        if (SP == null)
        {
            SP = this;
        }
    }
}
