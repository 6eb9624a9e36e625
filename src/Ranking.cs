using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class for the ranking of different leagues and levels.
/// </summary>
///

public class Ranking : MonoBehaviour
{
    #region Structs

    /// <summary>
    /// Ranking data.
    /// </summary>
    public struct RankingData
    {
        /// <summary>
        /// Current page.
        /// </summary>
        public int CurrentPage;
        /// <summary>
        /// Total pages.
        /// </summary>
        public int MaxPages;
        /// <summary>
        /// The list of ranking entries.
        /// </summary>
        public List<RankingEntryData> Ranking;
    }

    /// <summary>
    /// Ranking entry data.
    /// </summary>
    public struct RankingEntryData
    {
        /// <summary>
        /// Flag for: is this player not a friend and not on same sector.
        /// </summary>
        public bool AddFriend;
        /// <summary>
        /// The avatar id of the player.
        /// </summary>
        public int Avatar;
        /// <summary>
        /// How many defends the player has won.
        /// </summary>
        public int DefendFights;
        /// <summary>
        /// The fame points the player has.
        /// </summary>
        public int Fame;
        /// <summary>
        /// Points, the player loos in a fight.
        /// </summary>
        public int FameLoose;
        /// <summary>
        /// Points, the player win in a fight.
        /// </summary>
        public int FameWin;
        /// <summary>
        /// The rewards on fight.
        /// </summary>
        public List<ResourceCheck.ResourceCostsData> FightRewards;
        /// <summary>
        /// The home sector.
        /// </summary>
        public string HomeSector;
        /// <summary>
        /// The player id.
        /// </summary>
        public string Id;
        /// <summary>
        /// Players league.
        /// </summary>
        public int League;
        /// <summary>
        /// Players level.
        /// </summary>
        public int Level;
        /// <summary>
        /// The name of the player.
        /// </summary>
        public string PlayerName;
        /// <summary>
        /// His rank.
        /// </summary>
        public int Rank;
        /// <summary>
        /// Ranking score.
        /// </summary>
        public int Score;
        /// <summary>
        /// Flag for: player can send him a message or not.
        /// </summary>
        public bool SendMessage;
        /// <summary>
        /// Is shield activated?
        /// </summary>
        public float Shield;
        /// <summary>
        /// The total amount of won fights.
        /// </summary>
        public int WonFights;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Dict for league ranking for caching.
    /// </summary>
    public RankingData LeagueRanking { get; set; }

    /// <summary>
    /// Value of remaining seconds of shield for the player.
    /// </summary>
    public List<int> LeagueRankingShield { get; set; }

    /// <summary>
    /// Dict for level ranking for caching.
    /// </summary>
    public RankingData LevelRanking { get; set; }

    /// <summary>
    /// Value of remaining seconds of shield for the player.
    /// </summary>
    public List<int> LevelRankingShields { get; set; }

    /// <summary>
    /// Singleton of Ranking class.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static Ranking SP;

	#endregion

	#region Functions

	/// <summary>
	/// Sets the instance of the Singleton.
	/// </summary>
	private void Awake()
	{
        // The first instance becomes SP; later instances still create their own data.
        if (SP == null)
        {
            SP = this;
        }

        // A default RankingData has a null Ranking list; Update reads Ranking.Count only when a
        // shield index list has entries.
        LevelRanking = new RankingData();
        LeagueRanking = new RankingData();
        // These hold positions in the matching Ranking list for entries that have a shield to
        // count down.
        LevelRankingShields = new List<int>();
        LeagueRankingShield = new List<int>();
	}

    /// <summary>
    /// Update the class itself every frame.
    /// </summary>
    private void Update()
    {
        // The level and league lists are handled the same way; each index is checked against the
        // current list length, because the ranking page can be replaced with a shorter one.
        for (int i = 0; i < LevelRankingShields.Count; ++i)
        {
            if (LevelRankingShields[i] < LevelRanking.Ranking.Count)
            {
                if (LevelRanking.Ranking[LevelRankingShields[i]].Shield > 0)
                {
                    // RankingEntryData is a struct; the changed copy is written back into the list
                    // at the same index.
                    RankingEntryData edit = LevelRanking.Ranking[LevelRankingShields[i]];
                    edit.Shield -= Time.deltaTime;
                    // Clamped at 0, so the shield never shows negative seconds and stops being
                    // counted once it runs out.
                    if (edit.Shield <= 0)
                    {
                        edit.Shield = 0;
                    }

                    LevelRanking.Ranking[LevelRankingShields[i]] = edit;
                }
            }
        }

        // Same countdown for the league ranking, using its own index list.
        for (int i = 0; i < LeagueRankingShield.Count; ++i)
        {
            if (LeagueRankingShield[i] < LeagueRanking.Ranking.Count)
            {
                if (LeagueRanking.Ranking[LeagueRankingShield[i]].Shield > 0)
                {
                    RankingEntryData edit = LeagueRanking.Ranking[LeagueRankingShield[i]];
                    edit.Shield -= Time.deltaTime;
                    if (edit.Shield <= 0)
                    {
                        edit.Shield = 0;
                    }

                    LeagueRanking.Ranking[LeagueRankingShield[i]] = edit;
                }
            }
        }
    }
    #endregion
}
