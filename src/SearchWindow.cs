#pragma warning disable SA1309
#pragma warning disable SA1401
using UnityEngine;

/// <summary>
/// The gui for the player search.
/// </summary>
public class SearchWindow : MonoBehaviour
{
    /// <summary>
    /// Singleton instance.
    /// </summary>
    public static SearchWindow SP;

    /// <summary>
    /// The name of the player.
    /// </summary>
    public UILabel PlayerName;

    /// <summary>
    /// The player search.
    /// </summary>
    public GameObject PlayerSearch;

    /// <summary>
    /// The friend search.
    /// </summary>
    public GameObject FriendSearch;

    /// <summary>
    /// The search state.
    /// </summary>
    private int searchState = 0;

    /// <summary>
    /// The search states that callers pass to SetSearchParameters.
    /// </summary>
    public enum SearchStates
    {
        buddyInvite = 1,
        search = 2,
        serachRanking = 3
    }

    /// <summary>
    /// Sets the search parameters.
    /// </summary>
    /// <param name="state">The state.</param>
    public void SetSearchParameters(int state)
    {
        // The state is a SearchStates value cast to int and picks both the visible
        // panel and what the search button does.
        this.searchState = state;

        // Only the buddyInvite state shows the friend search panel; every other state shows the
        // player search panel.
        if (this.searchState == (int)SearchStates.buddyInvite)
        {
            this.PlayerSearch.SetActive(false);
            this.FriendSearch.SetActive(true);
        }
        else
        {
            this.PlayerSearch.SetActive(true);
            this.FriendSearch.SetActive(false);
        }
    }

    /// <summary>
    /// Raises the buton close window event.
    /// </summary>
    public void OnClickCloseWindow()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }

    /// <summary>
    /// Find a player by name.
    /// </summary>
    public void OnClickFindPlayer()
    {
        // Searching one's own exact name shows a warning and sends nothing; the comparison is case
        // sensitive.
        if (this.PlayerName.text.Equals(Player.SP.CurrentPlayerData.Name))
        {
            PopupManager.NewPopup(Translation.SP.GetTranslation("OWN_PLAYER_NAME"), Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
        }
        else
        {
            // States other than the three listed leave the window open and do nothing.
            switch (this.searchState)
            {
                case (int)SearchStates.buddyInvite:
                    // The search is sent and the menu closed; the results appear once the network
                    // reply fills PlayerSearch.
                    NetworkFunctionsFriends.SP.SearchPersonRequest(this.PlayerName.text);
                    MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
                    break;
                case (int)SearchStates.search:
                    EnemyChoiceWindow.SP.InitChoice(this.PlayerName.text);
                    MenuController.SP.SwitchMenuState(MenuController.MenuStates.pvpChoice);
                    break;
                case (int)SearchStates.serachRanking:
                    // The menu is switched to ranking before the search, so the ranking window is
                    // open when SearchPlayer runs.
                    MenuController.SP.SwitchMenuState(MenuController.MenuStates.ranking);
                    RankingWindow.SP.SearchPlayer(this.PlayerName.text);
                    break;
            }
        }
    }

    /// <summary>
    /// Raises the buton init suggestion friends event.
    /// </summary>
    public void OnClickSuggestionFriends()
    {
        FriendSuggestion.SP.Init();
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }
}
