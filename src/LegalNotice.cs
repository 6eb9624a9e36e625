using UnityEngine;

public class LegalNotice : MonoBehaviour
{
    #region METHODS

    /// <summary>
    /// User pushed the close window button.
    /// </summary>
    public void OnClickCloseWindow()
    {
        // Closing always returns to the in-game menu, whatever screen opened the notice.
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }

    /// <summary>
    /// On click event for opening data protection URL.
    /// </summary>
    public void OnClickOpenDataProtection()
    {
        // Each link's address comes from the translation table, so every language can point to its
        // own page.
        Application.OpenURL(Translation.SP.GetTranslation("URL_DATA_PROTECTION"));
    }

    /// <summary>
    /// On click event for opening the general standart terms URL.
    /// </summary>
    public void OnClickOpenGeneralStandartTerms()
    {
        Application.OpenURL(Translation.SP.GetTranslation("URL_GENERAL_STANDART_TERMS"));
    }
    
    /// <summary>
    /// On click event for opening legal notice URL.
    /// </summary>
    public void OnClickOpenLegalNotice()
    {
        Application.OpenURL(Translation.SP.GetTranslation("URL_LEGAL_NOTICE"));
    }

    /// <summary>
    /// On click event for opening support URL.
    /// </summary>
    public void OnClickOpenSupport()
    {
        Application.OpenURL(Translation.SP.GetTranslation("URL_SUPPORT"));
    }

    #endregion
}
