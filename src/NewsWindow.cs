using System;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Controls the NewsWindow.
/// </summary>
public class NewsWindow : MonoBehaviour
{
    /// <summary>
    /// Singleton pattern.
    /// To access this script you only write:
    /// NewsWindow.SP.FunctionName();
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static NewsWindow SP;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Description;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UITexture PaymentPicture;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UITexture NormalPicture;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject PaymentNews;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject NormalNews;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Default;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Title;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ButtonText;

    /// <summary>
    /// Initializes NewsWindow.
    /// </summary>	
    public void Init()
    {
        // Only the first news entry is shown; with none, the game view and start popup open
        // instead.
        if (News.SP.GameNews.Count > 0)
        {
            this.UpdateNews();
        }
        else
        {
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);

            // open start pop up
            MenuController.SP.OpenStartPopUp();
        }
    }

    /// <summary>
    /// Called by OnClick event in unity editor.
    /// </summary>
    public void OnClickConfirmNews()
    {
        // Both buttons report the first entry's id; true on confirm and false on close is the only
        // difference.
        NetworkFunctionsNews.SP.SetReadStatusRequest(News.SP.GameNews[0].Id, true);
    }

    /// <summary>
    /// Called by OnClick event in unity editor.
    /// </summary>
    public void OnClickCloseNews()
    {
        NetworkFunctionsNews.SP.SetReadStatusRequest(News.SP.GameNews[0].Id, false);
    }

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }

    /// <summary>
    /// NewsWindow is initialized, so next news could be shown.
    /// </summary>
    private void UpdateNews()
    {
        // title
        this.Title.text = News.SP.GameNews[0].Title;

        // description
        this.Description.text = News.SP.GameNews[0].Description;
        
        // picture
        this.PaymentPicture.mainTexture = News.SP.GameNews[0].Picture;

        // All three layouts are hidden first so exactly one is enabled below.
        this.Default.SetActive(false);
        this.NormalNews.SetActive(false);
        this.PaymentNews.SetActive(false);

        // The payment type (the menu state its button opens) means a payment notice with a shop
        // button; any other type gets an OK button.
        if (News.SP.GameNews[0].Type == (int)MenuController.MenuStates.payment)
        {
            this.PaymentNews.SetActive(true);
            this.ButtonText.text = Translation.SP.GetTranslation("BUTTON_SHOP");

            // update picture
            this.PaymentPicture.mainTexture = News.SP.GameNews[0].Picture;
        }
        else
        {
            this.ButtonText.text = Translation.SP.GetTranslation("BUTTON_OK");

            // check normal picture
            if (News.SP.GameNews[0].PictureURL.Length > 0)
            {
                this.NormalNews.SetActive(true);

                // update picture                
                this.NormalPicture.mainTexture = News.SP.GameNews[0].Picture;
            }
            else
            {
                this.Default.SetActive(true);
            }
        }
    }
}
