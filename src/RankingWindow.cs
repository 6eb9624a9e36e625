/*
 * Runs a three-tab ranking window: tab 0 shows achievements, tab 1 the level ranking and tab 2 the
 * league ranking. SetCategory switches tabs, removes the old rows, shows the loading cover and
 * sends that tab's request. SetAchievements, SetLevelRanking and SetLeagueRanking then build rows
 * from Achievements.SP and Ranking.SP and hide the cover. The paging, first-page, own-rank and
 * search actions reuse this sequence: hide content, show the cover, send a request. All of them
 * share tabId, rankingItems and markedPlayerID.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary> Ranking window for showing level and league ranking. </summary>
public class RankingWindow : MonoBehaviour
{
    /// <summary>
    /// Awake sets this to the first instance that wakes; later instances leave it unchanged.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public static RankingWindow SP;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public GameObject Achievement;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public GameObject AchievementContent;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public Transform AchievementGrid;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public GameObject Grid;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public GameObject HeaderAnimation;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public UILabel Headline;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public Transform LeagueGrid;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public UILabel LeaguePages;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public GameObject LeagueRankingContent;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public GameObject LeagueRankingEntry;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public Transform LevelGrid;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public UILabel LevelPages;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public GameObject LevelRankingContent;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public GameObject LevelRankingEntry;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public GameObject MenuTabs;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public GameObject Scrollbar;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public GameObject Scrollview;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public UISprite TabAchievment;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public UISprite TabLeague;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public UISprite TabRanking;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] public GameObject LoadingBG;

    /// <summary>
    /// 0 means achievements, 1 the level ranking and 2 the league ranking. Init sets it to -1 so
    /// that the next SetCategory call always counts as a change.
    /// </summary>
    private int tabId;
    /// <summary>
    /// The three Set methods add every row they build here, so DeleteEntries can remove all of them
    /// whichever tab created them.
    /// </summary>
    private List<GameObject> rankingItems = new List<GameObject>();
    /// <summary>
    /// Id of the row to highlight. SetCategory resets it to the current player's Id, and
    /// SetMarkedPlayerId can replace it before rows are built.
    /// </summary>
    private string markedPlayerID = string.Empty;

    /// <summary>
    /// Destroys every stored row and empties the list. Unity's Destroy takes effect at the end of
    /// the frame, but the list is cleared at once, so the next build starts from an empty list.
    /// </summary>
    public void DeleteEntries()
    {
        for (int i = 0; i < this.rankingItems.Count; i++)
        {
            Destroy(this.rankingItems[i]);
        }

        this.rankingItems.Clear();
    }

    /// <summary>
    /// Page count for the current tab. On tab 0 it is the achievement count divided by 6 and
    /// rounded up, so 13 achievements give 3 and 12 give 2. Tabs 1 and 2 return the MaxPages held
    /// by Ranking.SP, and any other value, including -1, returns 1.
    /// </summary>
    public int GetMaxPage()
    {
        switch (this.tabId)
        {
            case 0:
                return Mathf.CeilToInt(Achievements.SP.PlayerAchievements.Count / 6f);
            case 1:
                return Ranking.SP.LevelRanking.MaxPages;
            case 2:
                return Ranking.SP.LeagueRanking.MaxPages;
            default:
                return 1;
        }
    }

    /// <summary>
    /// Uses the achievement count whatever the current tab is, with the same rounding as
    /// GetMaxPage; 0 achievements give 0.
    /// </summary>
    public int GetPageCounter()
    {
        return Mathf.CeilToInt(Achievements.SP.PlayerAchievements.Count / 6f);
    }

    /// <summary>
    /// Order matters here. Center-on-child is switched off until SetupScrollbar turns it back on,
    /// and old rows are destroyed first. tabId is then set to -1, so SetCategory reloads even when
    /// category equals the tab shown last time.
    /// </summary>
    public void Init(int category)
    {
        this.LoadingBG.SetActive(true);
        this.Grid.GetComponent<UICenterOnChild>().enabled = false;
        this.HeaderAnimation.GetComponent<WindowHeader>().Start();
        this.DeleteEntries();
        this.tabId = -1;
        this.SetCategory(category);
        this.MenuTabs.GetComponent<MenuTabs>().Start();
    }

    public void OnClickCloseWindow()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }

    public void OnClickSearchPlayer()
    {
        // The search parameters are set before the menu switch, so the search window already holds
        // them when it opens.
        SearchWindow.SP.SetSearchParameters((int)SearchWindow.SearchStates.serachRanking);
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.searchPlayer);
    }

    /// <summary>
    /// Asks for page 0 with an empty name. Only tabs 1 and 2 send a request.
    /// </summary>
    public void OnClickShowFirstPage()
    {
        this.LoadingBG.SetActive(true);
        this.LevelRankingContent.SetActive(false);
        this.LeagueRankingContent.SetActive(false);
        switch (this.tabId)
        {
            case 1:
                NetworkFunctionsRanking.SP.GetLevelRankingRequest(0, string.Empty);
                break;
            case 2:
                NetworkFunctionsRanking.SP.GetLeagueRankingRequest(0, string.Empty);
                break;
        }
    }

    /// <summary>
    /// Works like OnClickShowFirstPage, but passes -1 together with the current player's name
    /// instead of page 0.
    /// </summary>
    public void OnClickShowPlayerRank()
    {
        this.LoadingBG.SetActive(true);
        this.LevelRankingContent.SetActive(false);
        this.LeagueRankingContent.SetActive(false);
        switch (this.tabId)
        {
            case 1:
                NetworkFunctionsRanking.SP.GetLevelRankingRequest(-1, Player.SP.CurrentPlayerData.Name);
                break;
            case 2:
                NetworkFunctionsRanking.SP.GetLeagueRankingRequest(-1, Player.SP.CurrentPlayerData.Name);
                break;
        }
    }

    /// <summary>
    /// An empty name sends no request and leaves the current view as it is. The achievements tab
    /// is ignored.
    /// </summary>
    public void SearchPlayer(string playerName)
    {
        if (playerName.Length == 0)
        {
            return;
        }

        this.LoadingBG.SetActive(true);
        this.LevelRankingContent.SetActive(false);
        this.LeagueRankingContent.SetActive(false);
        switch (this.tabId)
        {
            case 1:
                if (playerName.Length > 0)
                {
                    NetworkFunctionsRanking.SP.GetLevelRankingRequest(-1, playerName);
                }

                break;
            case 2:
                if (playerName.Length > 0)
                {
                    NetworkFunctionsRanking.SP.GetLeagueRankingRequest(-1, playerName);
                }

                break;
        }
    }

    /// <summary>
    /// Builds one row for each entry of Achievements.SP.PlayerAchievements under AchievementGrid.
    /// It does not clear old rows itself; SetCategory has already removed them when switching to
    /// tab 0.
    /// </summary>
    public void SetAchievements()
    {
        foreach (KeyValuePair<int, Achievements.AchievementData> achievementItem in Achievements.SP.PlayerAchievements)
        {
            // Each copy is parented to the grid, then given unit scale and zero local position, so
            // the grid alone decides where it sits.
            GameObject newAchievementManager = Instantiate(this.Achievement, new Vector3(), new Quaternion()) as GameObject;
            newAchievementManager.transform.parent = this.AchievementGrid;
            newAchievementManager.transform.localScale = new Vector3(1f, 1f, 1f);
            newAchievementManager.transform.localPosition = new Vector3();

            // Only the first reward is shown; an achievement with no rewards gets type -1 and
            // amount 0.
            if (achievementItem.Value.Reward.Count > 0)
            {
                newAchievementManager.GetComponent<AchievementManager>()
                    .SetAchievementData(
                        achievementItem.Value.CurrentAmount,
                        achievementItem.Value.NextAmount,
                        achievementItem.Value.Step,
                        achievementItem.Value.Icon,
                        achievementItem.Value.Reward[0].Type,
                        achievementItem.Value.Reward[0].Amount);
            }
            else
            {
                newAchievementManager.GetComponent<AchievementManager>()
                    .SetAchievementData(
                        achievementItem.Value.CurrentAmount,
                        achievementItem.Value.NextAmount,
                        achievementItem.Value.Step,
                        achievementItem.Value.Icon,
                        -1,
                        0);
            }

            // The row is named by the negated achievement Id, so Id 7 becomes "-7".
            newAchievementManager.name = (-achievementItem.Value.Id).ToString();
            // Achievement rows go into the same list as ranking rows, so DeleteEntries removes
            // them on the next tab switch.
            this.rankingItems.Add(newAchievementManager);
        }

        this.AchievementGrid.GetComponent<UIGrid>().repositionNow = true;

        // The coroutine completes the scroll setup a few frames later, while the cover is hidden
        // and the content shown right away.
        this.StartCoroutine(this.SetupScrollbar());
        this.LoadingBG.SetActive(false);
        this.AchievementContent.SetActive(true);
    }

    /// <summary>
    /// Does nothing when this tab is already active. Otherwise it hides all three content views and
    /// the scrollbar, shows the cover, drops old rows and resets the highlight to the current
    /// player. It then sets the headline and marks the chosen tab sprite "tab_s" and the others
    /// "tab_n" before sending the request. A tab outside 0 to 2 still clears the view but sends
    /// nothing.
    /// </summary>
    public void SetCategory(int tab)
    {
        if (this.tabId != tab)
        {
            this.LoadingBG.SetActive(true);
            this.AchievementContent.SetActive(false);
            this.LevelRankingContent.SetActive(false);
            this.LeagueRankingContent.SetActive(false);
            this.Scrollbar.gameObject.SetActive(false);
            this.DeleteEntries();
            this.tabId = tab;
            this.markedPlayerID = Player.SP.CurrentPlayerData.Id;

            switch (this.tabId)
            {
                case 0:
                    this.Headline.text = Translation.SP.GetTranslation("HEADLINE_RANKING_ACHIEVMENTS");
                    this.TabAchievment.spriteName = "tab_s";
                    this.TabRanking.spriteName = "tab_n";
                    this.TabLeague.spriteName = "tab_n";
                    NetworkFunctionsRanking.SP.GetAchievmentsRequest();
                    break;
                case 1:
                    this.Headline.text = Translation.SP.GetTranslation("HEADLINE_RANKING_LEVEL");
                    this.TabAchievment.spriteName = "tab_n";
                    this.TabRanking.spriteName = "tab_s";
                    this.TabLeague.spriteName = "tab_n";
                    NetworkFunctionsRanking.SP.GetLevelRankingRequest(0, string.Empty);
                    break;
                case 2:
                    this.Headline.text = Translation.SP.GetTranslation("HEADLINE_RANKING_LEAGUE");
                    this.TabAchievment.spriteName = "tab_n";
                    this.TabRanking.spriteName = "tab_n";
                    this.TabLeague.spriteName = "tab_s";
                    NetworkFunctionsRanking.SP.GetLeagueRankingRequest(0, string.Empty);
                    break;
            }
        }
    }

    /// <summary>
    /// Only rows built after this call use the new id; the next tab switch resets it to the current
    /// player.
    /// </summary>
    public void SetMarkedPlayerId(string id)
    {
        this.markedPlayerID = id;
    }

    /// <summary>
    /// Rebuilds the league rows from Ranking.SP.LeagueRanking.Ranking, which must already hold the
    /// page to show.
    /// </summary>
    public void SetLeagueRanking()
    {
        this.DeleteEntries();

        for (int i = 0; i < Ranking.SP.LeagueRanking.Ranking.Count; i++)
        {
            GameObject newLeagueRankingEntry = Instantiate(this.LeagueRankingEntry, new Vector3(), new Quaternion()) as GameObject;
            newLeagueRankingEntry.transform.parent = this.LeagueGrid;
            newLeagueRankingEntry.transform.localScale = new Vector3(1f, 1f, 1f);
            newLeagueRankingEntry.transform.localPosition = new Vector3();
            string bg = string.Empty;
            // Rows alternate: even indexes 0, 2 and 4 get "tab", odd ones get no background name.
            if (i % 2 == 0)
            {
                bg = "tab";
            }

            // A marked row keeps its parity. On an even row it becomes "tab_selected" and on an
            // odd row "nicht_tab_selected", so a marked player at index 3 gets
            // "nicht_tab_selected".
            if (Ranking.SP.LeagueRanking.Ranking[i].Id == this.markedPlayerID)
            {
                if (bg.Length > 0)
                {
                    bg = "tab_selected";
                }
                else
                {
                    bg = "nicht_tab_selected";
                }
            }

            // The last argument is 1 for league rows and 2 in SetLevelRanking.
            newLeagueRankingEntry.GetComponent<RankingManager>().SetRankingData(Ranking.SP.LeagueRanking.Ranking[i], bg, 1);
            newLeagueRankingEntry.name = Ranking.SP.LeagueRanking.Ranking[i].Rank.ToString();
            this.rankingItems.Add(newLeagueRankingEntry);
            this.LeagueGrid.GetComponent<UIGrid>().repositionNow = true;
        }

        // CurrentPage counts from zero, so page 0 of 4 reads "1 / 4".
        this.LeaguePages.text = (Ranking.SP.LeagueRanking.CurrentPage + 1) + " / " + Ranking.SP.LeagueRanking.MaxPages;

        this.LoadingBG.SetActive(false);
        this.LeagueRankingContent.SetActive(true);
    }

    /// <summary>
    /// Mirrors SetLeagueRanking, using Ranking.SP.LevelRanking, LevelGrid and LevelPages and
    /// passing 2 as the last argument.
    /// </summary>
    public void SetLevelRanking()
    {
        this.DeleteEntries();

        for (int i = 0; i < Ranking.SP.LevelRanking.Ranking.Count; i++)
        {
            GameObject newLevelRankingEntry = Instantiate(this.LevelRankingEntry, new Vector3(), new Quaternion()) as GameObject;
            newLevelRankingEntry.transform.parent = this.LevelGrid;
            newLevelRankingEntry.transform.localScale = new Vector3(1f, 1f, 1f);
            newLevelRankingEntry.transform.localPosition = new Vector3();
            string bg = string.Empty;
            if (i % 2 == 0)
            {
                bg = "tab";
            }

            if (Ranking.SP.LevelRanking.Ranking[i].Id == this.markedPlayerID)
            {
                if (bg.Length > 0)
                {
                    bg = "tab_selected";
                }
                else
                {
                    bg = "nicht_tab_selected";
                }
            }

            newLevelRankingEntry.GetComponent<RankingManager>().SetRankingData(Ranking.SP.LevelRanking.Ranking[i], bg, 2);
            newLevelRankingEntry.name = Ranking.SP.LevelRanking.Ranking[i].Rank.ToString();
            this.rankingItems.Add(newLevelRankingEntry);
            this.LevelGrid.GetComponent<UIGrid>().repositionNow = true;
        }

        this.LevelPages.text = (Ranking.SP.LevelRanking.CurrentPage + 1) + " / " + Ranking.SP.LevelRanking.MaxPages;

        this.LoadingBG.SetActive(false);
        this.LevelRankingContent.SetActive(true);
    }

    /// <summary>
    /// Moves the current ranking tab by step pages. The target CurrentPage + step must lie between
    /// 0 and MaxPages - 1. With CurrentPage 0 and MaxPages 5, step -1 gives -1 and is ignored,
    /// while step 1 requests page 1 and labels it "2 / 5". On tab 0 or with an out-of-range target
    /// nothing changes.
    /// </summary>
    public void SetPageCounter(int step)
    {
        switch (this.tabId)
        {
            case 1:
                if ((Ranking.SP.LevelRanking.CurrentPage + step) > -1)
                {
                    if ((Ranking.SP.LevelRanking.CurrentPage + step) < Ranking.SP.LevelRanking.MaxPages)
                    {
                        this.LoadingBG.SetActive(true);
                        this.LevelRankingContent.SetActive(false);
                        this.LeagueRankingContent.SetActive(false);
                        int requestedPage = Ranking.SP.LevelRanking.CurrentPage + step;
                        NetworkFunctionsRanking.SP.GetLevelRankingRequest(requestedPage, string.Empty);
                        // The label shows the requested page before any response comes back.
                        this.LevelPages.text = (requestedPage + 1) + " / " + Ranking.SP.LevelRanking.MaxPages;
                    }
                }

                break;
            case 2:
                if ((Ranking.SP.LeagueRanking.CurrentPage + step) > -1)
                {
                    if ((Ranking.SP.LeagueRanking.CurrentPage + step) < Ranking.SP.LeagueRanking.MaxPages)
                    {
                        this.LoadingBG.SetActive(true);
                        this.LevelRankingContent.SetActive(false);
                        this.LeagueRankingContent.SetActive(false);
                        int requestedPage = Ranking.SP.LeagueRanking.CurrentPage + step;
                        NetworkFunctionsRanking.SP.GetLeagueRankingRequest(requestedPage, string.Empty);
                        // Same labelling as the level branch, applied to the league page label.
                        this.LeaguePages.text = (requestedPage + 1) + " / " + Ranking.SP.LeagueRanking.MaxPages;
                    }
                }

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

    /// <summary>
    /// Waits for the end of three frames before touching the scroll view. It then sets position 210
    /// and clip offset -210 together, shows and refreshes the scrollbar, and turns center-on-child
    /// back on after Init switched it off. Of the methods here, only SetAchievements starts it.
    /// </summary>
    private IEnumerator SetupScrollbar()
    {
        for (int i = 0; i < 3; i++)
        {
            yield return new WaitForEndOfFrame();
        }

        this.Scrollview.transform.localPosition = new Vector3(210f, 0, 0);
        this.Scrollview.GetComponent<UIPanel>().clipOffset = new Vector2(-210f, 0);
        this.Scrollbar.gameObject.SetActive(true);
        this.Scrollview.GetComponent<UIScrollView>().UpdateScrollbars();
        this.Grid.GetComponent<UICenterOnChild>().enabled = true;
    }
}
