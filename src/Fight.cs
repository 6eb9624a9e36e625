using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Fight
/// </summary>
public class Fight : MonoBehaviour
{
    #pragma warning disable SA1401 // Fields must be private
    /// <summary>
    /// The attribute only silences the analyzer rule for the public static field below it.
    /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static Fight SP;
    #pragma warning restore SA1401 // Fields must be private

    /// <summary>
    /// Gets or sets how many units are active
    /// </summary>
    public int CurrentActiveUnits { get; set; }

    /// <summary>
    /// Gets or sets the choosen enemy to fight against
    /// </summary>
    public EnemyData CurrentEnemy { get; set; }

    /// <summary>
    /// Gets or sets a list of possible enemies
    /// </summary>
    public Dictionary<string, EnemyData> EnemyChoice { get; set; }

    /// <summary>
    /// Gets or sets a list of enemy id's
    /// </summary>
    public List<string> EnemyList { get; set; }

    /// <summary>
    /// Gets or sets the information of buildings after the fight
    /// </summary>
    public List<string> FightBuildings { get; set; }

    /// <summary>
    /// Gets or sets all variables that are important for the ongoing fight
    /// </summary>
    public CurrentFightingData FightInformation { get; set; }

    /// <summary>
    /// Gets or sets all variables that are important for the rewards
    /// </summary>
    public List<DetailFightRewardData> FightRewards { get; set; }

    /// <summary>
    /// Gets or sets a list of all walls after the fight
    /// </summary>
    public List<string> FightWalls { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether a friendly baste test fight is requested
    /// </summary>
    public bool IsBaseTest { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether units are already set to fight
    /// </summary>
    public bool SetUnits { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether is started
    /// </summary>
    public bool StartFight { get; set; }


    /// <summary>
    /// Initializes variables of the class
    /// </summary>
    private void Awake()
    {
        // Only the first instance becomes SP. The fields below are reset on every instance.
        if (SP == null)
        {
            SP = this;
        }

        // FightingData and EnemyData are structs, so default zeroes their numbers and leaves their
        // lists and strings null. FightBuildings and FightWalls are not created here and stay null
        // until they are assigned.
        this.FightInformation = default(CurrentFightingData);
        this.CurrentEnemy = default(EnemyData);
        this.EnemyChoice = new Dictionary<string, EnemyData>();
        this.FightRewards = new List<DetailFightRewardData>();
        this.EnemyList = new List<string>();
    }

    /// <summary>
    /// Refresh the shield time in seconds of all possible enemies
    /// </summary>
    private void Update()
    {
        // EnemyList supplies the iteration order and the keys. Every id in it must exist in
        // EnemyChoice, or the indexer throws KeyNotFoundException.
        for (int i = 0; i < this.EnemyList.Count; i++)
        {
            // Enemies whose shield is already zero are skipped, so no write-back happens for them.
            if (this.EnemyChoice[this.EnemyList[i]].Shield > 0)
            {
                // EnemyData is a struct, so the indexer returns a copy. The copy is changed and
                // then stored back, because changing the returned value alone would be lost.
                EnemyData ed = this.EnemyChoice[this.EnemyList[i]];
                // Shield counts down in seconds of frame time.
                ed.Shield -= Time.deltaTime;

                // The value is clamped so the shield never goes negative. For example, 0.01 minus
                // a frame time of 0.016 gives 0, not -0.006.
                if (ed.Shield <= 0)
                {
                    ed.Shield = 0;
                }

                // The write-back replaces the dictionary entry. This is the only place the
                // countdown is stored.
                this.EnemyChoice[this.EnemyList[i]] = ed;
            }
        }
    }

    /// <summary>
    /// Current fighting data
    /// </summary>
    public struct CurrentFightingData
    {
        /// <summary>
        /// Indicating if there is an ongoing fight
        /// </summary>
        public bool Active;

        /// <summary>
        /// Indicating if there are host buildings alive
        /// </summary>
        public bool BuildingsAlive;

        /// <summary>
        /// Indicating if a boost fell
        /// </summary>
        public bool BoostLoot;

        /// <summary>
        /// Indicating if the fight is over
        /// </summary>
        public bool Finished;
        /// <summary>
        /// This field has no doc comment; its name is left as it stands.
        /// </summary>
        public bool IsContdown;

        /// <summary>
        /// Indicating if friendly fight
        /// </summary>
        public bool IsFriendFight;

        /// <summary>
        /// Gets or sets the resource amount that was won
        /// </summary>
        public List<ResourceCheck.ResourceCostsData> ResourceReward;

        /// <summary>
        /// Amount of units set for fight
        /// </summary>
        public int SetUnits;

        /// <summary>
        /// Gets or sets the duration of a fight
        /// </summary>
        public float Timeout;

        /// <summary>
        /// Amount of units that are still alive
        /// </summary>
        public int UnitsAlive;

        /// <summary>
        /// Indicating if the fight is won
        /// </summary>
        public bool Won;
    }

    /// <summary>
    /// Reward data of a fight
    /// </summary>
    public struct DetailFightRewardData
    {
        /// <summary>
        /// Gets or sets the id of a fight
        /// </summary>
        public string Id;

        /// <summary>
        /// Gets or sets the damage percentage
        /// </summary>
        public int Damge;

        /// <summary>
        /// Gets or sets the amount of gained fame/won trophies
        /// </summary>
        public int Fame;

        /// <summary>
        /// Gets or sets a value indicating whether the headquarter is destroyed
        /// </summary>
        public bool HeadquarterDestroyed;

        /// <summary>
        /// Gets or sets the lost resources
        /// </summary>
        public List<ResourceCheck.ResourceCostsData> LostResources;
        
        /// <summary>
        /// Gets or sets the name of the fight enemy
        /// </summary>
        public string Name;

        /// <summary>
        /// Gets or sets the duration of the shield
        /// </summary>
        public int ShieldDuration;

        /// <summary>
        /// Gets or sets if the player won the fight
        /// </summary>
        public bool Won;
    }

    /// <summary>
    /// Information a fight enemy
    /// </summary>
    public struct EnemyData
    {
        /// <summary>
        /// Gets or sets the user avatar id
        /// </summary>
        public int AvatarId;

        /// <summary>
        /// Gets or sets the rating
        /// </summary>
        public int Fame;

        /// <summary>
        /// Gets or sets the amount of fame/trophies points that can be lost in case of a victory
        /// </summary>
        public int FameLoose;

        /// <summary>
        /// Gets or sets the amount of fame/trophies points that are gained in case of a victory
        /// </summary>
        public int FameWin;

        /// <summary>
        /// Gets or sets the defeat fight rewards
        /// </summary>
        public List<ResourceCheck.ResourceCostsData> FightRewards;

        /// <summary>
        /// Gets or sets the home sector id
        /// </summary>
        public string HomeSector;

        /// <summary>
        /// Gets or sets the user id
        /// </summary>
        public string Id;

        /// <summary>
        /// Gets or sets the league the player is in
        /// </summary>
        public int League;

        /// <summary>
        /// Gets or sets the experience level
        /// </summary>
        public int Level;

        /// <summary>
        /// Gets or sets the username of the enemy
        /// </summary>
        public string Name;

        /// <summary>
        /// Gets or sets the duration of an attack shield
        /// </summary>
        public float Shield;

        /// <summary>
        /// Gets or sets the experience points
        /// </summary>
        public int Xp;
    }
}
