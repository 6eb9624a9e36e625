/*
 * Drives the window shown after a fight. SetFightStatePrefs fills it for a win or a loss and
 * resets its counters. Update then counts XP and damage up one step per tick and pauses at each
 * damage threshold so a skull can animate. Tween-finish callbacks, registered by the small helper
 * components, chain back through ScullXpAmountAnimation, ResetAnimations and Skull3Animation to
 * resume counting, and league points count up last. Each OnClickOpenMap click advances one stage:
 * skip to the final numbers, show resource rewards, then leave the fight. On leaving it creates
 * the queue that SetPopUps fills, and each GoHome call shows the next queued window.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using UnityEngine;
using Assets;

public class FightEndWindow : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance's Awake; the tween helper components reach this window through it.
	/// </summary>
	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public static FightEndWindow SP;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject CharacterLoose;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject CharacterWin;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject Checkbox;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject CheckboxTick;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public UILabel DamagePerecent;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject FightFinishContent;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject FightInfo;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public UILabel HeadlineLabel;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject LeagueObject;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public UILabel LeaguePoints;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject RessourcePrefab;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public UIGrid RessourceRewardGrid;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject RewardObject;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject ScullXpAmount;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject ScullXpAmountParent;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject Skull;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject Skull1;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject Skull2;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject Skull3;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject WindowBG;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public UILabel XP;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject XPObject;

	/// <summary>
	/// Damage percent that earns the second skull; when skipping, a percent at or above it gets two
	/// skulls.
	/// </summary>
	private int allDestroyedDamage = 100;

	/// <summary>
	/// Damage percent that earns the first skull; the count pauses for the skull animation when
	/// damage reaches exactly this value.
	/// </summary>
	private int mostDestroyedDamage = 75;

	/// <summary>
	/// Queue of windows to show after the fight. It is created only when the window is left, so
	/// SetPopUps must not run before that; GoHome always takes index 0.
	/// </summary>
	private List<MenuController.MenuStates> popUps;

	/// <summary>
	/// Copy of the rewards passed to SetFightStatePrefs; when it is non-empty, an extra reward
	/// stage comes before leaving.
	/// </summary>
	private List<ResourceCheck.ResourceCostsData> resourceReward = new List<ResourceCheck.ResourceCostsData>();

	/// <summary>
	/// Reward icons spawned into the grid, kept so the next SetFightStatePrefs can destroy them.
	/// </summary>
	private List<GameObject> resources = new List<GameObject>();

	/// <summary>
	/// XP granted for each skull earned.
	/// </summary>
	private int scullXP = 50;

	/// <summary>
	/// League points gained or lost, as passed to SetFightStatePrefs.
	/// </summary>
	private int allLeaguePoints;

	/// <summary>
	/// True once the final numbers are shown, which on a loss is at once. OnClickOpenMap then
	/// advances instead of skipping, and the league count stops.
	/// </summary>
	private bool closeWindow;

	/// <summary>
	/// One timer shared by the XP count, the league count and the pause; each branch resets it to
	/// zero when it fires.
	/// </summary>
	private float counterTime;

	/// <summary>
	/// Damage value shown on screen, counted up toward percent.
	/// </summary>
	private int damage;

	private GameObject experienceAmount;

	private bool isBaseTest;

	/// <summary>
	/// League points shown so far during the count.
	/// </summary>
	private int league;

	/// <summary>
	/// Share of the sector's buildings destroyed, rounded up to a whole percent.
	/// </summary>
	private float percent;

	/// <summary>
	/// While true, each GoHome call shows the next queued window.
	/// </summary>
	private bool showLevelUp;

	/// <summary>
	/// False while resource rewards remain to be shown; the click after the numbers then shows
	/// them.
	/// </summary>
	private bool showReward;

	/// <summary>
	/// Spawned skull instances, parented under the Skull1, Skull2 and Skull3 anchors.
	/// </summary>
	private GameObject skull1;

	private GameObject skull2;

	private GameObject skull3;

	private bool startLeagueCount;

	private bool startXPCount;

	/// <summary>
	/// Spawned tick; null tells ResetAnimations the headquarters tick has not been shown yet.
	/// </summary>
	private GameObject tick;

	/// <summary>
	/// Set by ResetAnimations to pause counting for just over 0.1 seconds before it resumes.
	/// </summary>
	private bool wait;

	/// <summary>
	/// XP shown on screen, counted up by Update and topped up by scullXP for each skull.
	/// </summary>
	private int xp;

	/// <summary>
	/// Each call shows one queued window: it initialises it, switches the menu to it and dequeues
	/// it. Once the queue is empty, the next call clears showLevelUp and requests the home sector.
	/// It does nothing until OnClickOpenMap sets showLevelUp, so it must be called once per queued
	/// window plus once more to get home.
	/// </summary>
	public void GoHome()
	{
		if (this.showLevelUp)
		{
			if (this.popUps.Count == 0)
			{
				this.showLevelUp = false;
				NetworkFunctionsMap.SP.SectorOverviewRequest(Player.SP.CurrentPlayerData.HomeSector);
			}
			else
			{
				// Queued states without a case here are switched to without an Init call.
				switch (this.popUps[0])
				{
					case MenuController.MenuStates.additionalTutorial:
						AdditionalTutorialWindow.SP.Init(Player.SP.CurrentPlayerData.PlayerLevel.Level);
						break;
					case MenuController.MenuStates.appRating:
						AppRating.SP.Init();
						break;
					case MenuController.MenuStates.help:
						HelpWindow.SP.Init();
						break;
case MenuController.MenuStates.achievementReward:
						AchievementReward.SP.Init();
						break;
				}

				MenuController.SP.SwitchMenuState(this.popUps[0]);
				this.popUps.RemoveAt(0);
			}
		}
	}

	/// <summary>
	/// Queues windows in display order, adding none during the tutorial. It then shows the first
	/// one at once if no popup is open; otherwise GoHome must be called later to start the queue.
	/// </summary>
	public void SetPopUps(bool isLevelUp)
	{
		if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
		{
			// The extra tutorial is offered only on reaching level 6.
			if (Player.SP.CurrentPlayerData.PlayerLevel.Level == 6 && isLevelUp)
			{
				this.popUps.Add(MenuController.MenuStates.additionalTutorial);
			}

			// Asks for a rating when the key is missing or stored as 1, since && binds tighter
			// than ||.
			if (!PlayerPrefs.HasKey(PlayerPrefStorage.SP.PlayerPrefsPrefix + "AppRating")
			    || PlayerPrefs.HasKey(PlayerPrefStorage.SP.PlayerPrefsPrefix + "AppRating")
			    && PlayerPrefs.GetInt(PlayerPrefStorage.SP.PlayerPrefsPrefix + "AppRating") == 1)
			{
				// Only for an odd level on a level-up: at level 5, (5 + 1) % 2 == 0 queues it; at
				// level 6 it does not.
				if ((Player.SP.CurrentPlayerData.PlayerLevel.Level + 1) % 2 == 0 && isLevelUp)
				{
					this.popUps.Add(MenuController.MenuStates.appRating);
				}
			}

			if (Player.SP.CurrentPlayerData.Settings.ShowHelp)
			{
				this.popUps.Add(MenuController.MenuStates.help);
			}

		    if (Achievements.SP.CurrentReachedAchievement.Count > 0)
		    {
		        this.popUps.Add(MenuController.MenuStates.achievementReward);
		    }
		}

	    if (PopupManager.Instance.ActivePopups.Count == 0)
	    {
	        GoHome();
	    }
	}

	/// <summary>
	/// Each click advances one stage. While counting (closeWindow false), a click skips to the
	/// final results. The next click shows the reward panel if rewards are pending. The last click
	/// marks the fight finished and leaves.
	/// </summary>
	public void OnClickOpenMap()
	{
		if (this.closeWindow)
		{
			Destroy(this.skull1);
			Destroy(this.skull2);
			Destroy(this.skull3);
			Destroy(this.tick);
			if (this.showReward)
			{
				this.resourceReward.Clear();
				// Read, changed and written back so the change reaches Fight.SP even if
				// FightInformation returns a copy.
				Fight.CurrentFightingData currentInfo = Fight.SP.FightInformation;
				currentInfo.Active = false;
				currentInfo.Finished = true;
				Fight.SP.FightInformation = currentInfo;
				MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
				// The queue is created here, so SetPopUps and GoHome only work after this click.
				this.popUps = new List<MenuController.MenuStates>();
				this.showLevelUp = true;
				// Friend fights skip the player update; GoHome with the still-empty queue requests
				// the home sector at once.
				if (!Fight.SP.FightInformation.IsFriendFight)
				{
					NetworkFunctionsFightingUnits.SP.UpdatePlayerData();
				}
				else
				{
					this.GoHome();
				}
			}
			else
			{
				this.RewardObject.SetActive(true);
				this.FightInfo.SetActive(false);
				if (this.resourceReward.Count > 0)
				{
					this.RewardObject.SetActive(true);

					for (int i = 0; i < this.resourceReward.Count; i++)
					{
						// Icon names come from the resource enum's number, e.g. a resource with
						// value 2 uses ressourceIcon_2.
						this.SetResourceReward(
							this.resourceReward[i].Resource,
							this.resourceReward[i].Amount,
							"ressourceIcon_" + (int)this.resourceReward[i].Resource);
					}

					// Makes the grid lay out the newly added icons.
					this.RessourceRewardGrid.repositionNow = true;
				}
				else
				{
					this.RewardObject.SetActive(false);
				}

				this.showReward = true;
			}
		}
		else
		{
			// Skip path: stops both counters and rebuilds the end state at once. Its skulls are
			// static (scale 1, tween disabled), so the animation chain is not triggered again.
			this.startXPCount = false;
			this.startLeagueCount = false;
			int addXP = 0;
			this.showReward = true;
		    if (this.resourceReward.Count > 0)
		    {
		        this.showReward = false;
		    }
			Destroy(this.skull1);
			Destroy(this.skull2);
			Destroy(this.skull3);
			Destroy(this.tick);

			// Same thresholds as the count: a percent in [75, 100) earns one skull, and 100 or
			// more earns two; a destroyed headquarters adds a third skull and the tick. Final XP
			// is 50 per skull plus the whole percent. For example, 80% with the headquarters
			// destroyed gives 50 + 50 + 80 = 180, matching where the animated count ends.
			if (this.percent >= this.mostDestroyedDamage && this.percent < this.allDestroyedDamage)
			{
				this.skull1 = Instantiate(this.Skull, new Vector3(), new Quaternion()) as GameObject;
				this.skull1.transform.parent = this.Skull1.transform;
				this.skull1.name = "skull_1";
				this.skull1.transform.localPosition = new Vector3();
				this.skull1.transform.localScale = new Vector3(1f, 1f, 1f);
				this.skull1.GetComponent<TweenScale>().enabled = false;
				addXP += this.scullXP;
			}
			else if (this.percent >= this.allDestroyedDamage)
			{
				this.skull1 = Instantiate(this.Skull, new Vector3(), new Quaternion()) as GameObject;
				this.skull1.transform.parent = this.Skull1.transform;
				this.skull1.name = "skull_1";
				this.skull1.transform.localPosition = new Vector3();
				this.skull1.transform.localScale = new Vector3(1f, 1f, 1f);
				this.skull1.GetComponent<TweenScale>().enabled = false;
				addXP += this.scullXP;

				this.skull2 = Instantiate(this.Skull, new Vector3(), new Quaternion()) as GameObject;
				this.skull2.transform.parent = this.Skull2.transform;
				this.skull2.name = "skull_2";
				this.skull2.transform.localPosition = new Vector3();
				this.skull2.transform.localScale = new Vector3(1f, 1f, 1f);
				this.skull2.GetComponent<TweenScale>().enabled = false;
				addXP += this.scullXP;
			}

			if (FightHUD.SP.GetHeadquarterDestroyed())
			{
				this.skull3 = Instantiate(this.Skull, new Vector3(), new Quaternion()) as GameObject;
				this.skull3.transform.parent = this.Skull3.transform;
				this.skull3.name = "skull_3";
				this.skull3.transform.localPosition = new Vector3();
				this.skull3.transform.localScale = new Vector3(1f, 1f, 1f);
				this.skull3.GetComponent<TweenScale>().enabled = false;

				this.tick = Instantiate(this.CheckboxTick, new Vector3(), new Quaternion()) as GameObject;
				this.tick.transform.parent = this.Checkbox.transform;
				this.tick.name = "tick";
				this.tick.transform.localPosition = new Vector3();
				this.tick.transform.localScale = new Vector3(1f, 1f, 1f);
				this.tick.GetComponent<TweenScale>().enabled = false;

				addXP += this.scullXP;
			}

			addXP += (int)this.percent;
			this.XP.text = addXP.ToString();
			this.DamagePerecent.text = this.percent + "%";
			this.LeaguePoints.text = "+" + this.allLeaguePoints;
			this.closeWindow = true;
		}
	}

	/// <summary>
	/// Reveals the results and starts the XP count; Update counts only while the menu is in the
	/// finishFight state.
	/// </summary>
	public void OnFinish()
	{
		this.FightFinishContent.SetActive(true);
		this.startXPCount = true;
	}

	/// <summary>
	/// Runs after each skull's XP label, or directly when XP is hidden. It credits scullXP, then
	/// picks the next step: resume counting if damage is below both 100 and percent; else show the
	/// headquarters tick once; else count league points; else finish.
	/// </summary>
	public void ResetAnimations()
	{
		if (this.experienceAmount != null)
		{
			Destroy(this.experienceAmount);
		}

		this.xp += this.scullXP;
		this.XP.text = this.xp.ToString();

		// Damage below percent here means only the 75 threshold was reached, so counting resumes
		// after a short pause.
		if (this.damage < this.allDestroyedDamage && this.damage < this.percent)
		{
			this.startXPCount = true;
			this.wait = true;
		}
		else if (FightHUD.SP.GetHeadquarterDestroyed() && this.tick == null)
		{
			// If the tick carries TickTweenFinishedFunction, its finished tween starts
			// Skull3Animation, whose skull later leads back here with tick no longer null.
			this.tick = Instantiate(this.CheckboxTick, new Vector3(), new Quaternion()) as GameObject;
			this.tick.transform.parent = this.Checkbox.transform;
			this.tick.name = "tick";
			this.tick.transform.localPosition = new Vector3();
			this.tick.transform.localScale = new Vector3(3f, 3f, 3f);
			this.tick.GetComponent<TweenScale>().enabled = true;
		}
		else if (this.allLeaguePoints > 0)
		{
			this.startLeagueCount = true;
		}
		else
		{
			this.closeWindow = true;
		}
	}

	/// <summary>
	/// Shows a floating label with the skull XP when XP is visible; otherwise it goes straight to
	/// ResetAnimations, which destroys the label.
	/// </summary>
	public void ScullXpAmountAnimation()
	{
		if (this.XPObject.activeSelf)
		{
			this.experienceAmount = Instantiate(this.ScullXpAmount, new Vector3(), new Quaternion()) as GameObject;
			this.experienceAmount.transform.parent = this.ScullXpAmountParent.transform;
			this.experienceAmount.transform.localPosition = new Vector3();
			this.experienceAmount.transform.localScale = new Vector3(3f, 3f, 3f);
			this.experienceAmount.name = "xpAmount";
			this.experienceAmount.GetComponent<UILabel>().text = this.scullXP.ToString();
			this.experienceAmount.GetComponent<TweenScale>().enabled = true;
		}
		else
		{
			this.ResetAnimations();
		}
	}

	/// <summary>
	/// Prepares the window for a new result: it clears fight HUD objects and old reward icons,
	/// computes percent, and resets the counters on a win. A loss sets closeWindow at once, so no
	/// count runs.
	/// </summary>
	public void SetFightStatePrefs(bool isWon, List<ResourceCheck.ResourceCostsData> resourceReward, int league, int xp, bool isBaseTest)
	{
		if (PopupManager.Instance.ActivePopups.Count > 0)
		{
			PopupManager.Instance.ClosePopup();
		}

		this.WindowBG.GetComponent<PopUpAnimation>().StartAnimation();
		this.FightFinishContent.SetActive(false);
		if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
		{
			TutorialController.SP.OpenPopUp(-1);
		}

		this.isBaseTest = isBaseTest;
		if (MenuController.SP.InfoDisplays != null)
		{
			Destroy(MenuController.SP.InfoDisplays);
		}

		SpellHUD.SP.DestroySpellObjects();
		UnitHUD.SP.DestroyUnitObjects();

		this.FightInfo.SetActive(true);
		this.RewardObject.SetActive(false);

		// Percent of buildings destroyed, rounded up: with 3 of 12 left, this gives 100 - 25 = 75.
		this.percent = Mathf.CeilToInt(
			100 - (float)Building.SP.VictorySectorBuildings.Count / (float)Building.SP.BuildingCount * 100);
		this.allLeaguePoints = league;
		if (this.resources.Count > 0)
		{
			this.resources.ForEach(obj =>
				{
					Destroy(obj);
				});
			this.resources.Clear();
		}

		// A fresh list is filled so later Clear calls leave the caller's list untouched.
		this.resourceReward = new List<ResourceCheck.ResourceCostsData>();
		this.showReward = true;
		if (resourceReward.Count > 0)
		{
			this.showReward = false;
			this.resourceReward.AddRange(resourceReward);
		}

		if (isWon)
		{
			// The xp argument only decides whether XP is shown; the displayed XP always counts up
			// from 0.
			this.xp = 0;
			this.damage = 0;
			this.league = 0;
			this.CharacterWin.SetActive(true);
			this.CharacterLoose.SetActive(false);
			this.HeadlineLabel.text = Translation.SP.GetTranslation("FIGHT_WON");
			if (league > 0)
			{
				this.LeagueObject.SetActive(true);
				// Left empty so the league count fills it in.
				this.LeaguePoints.text = string.Empty;
				this.LeaguePoints.color = Color.green;
			}
			else
			{
				this.LeagueObject.SetActive(false);
			}

			if (xp > 0 && !this.isBaseTest)
			{
				this.XPObject.SetActive(true);
			}
			else
			{
				this.XPObject.SetActive(false);
			}

			this.closeWindow = false;
			this.startLeagueCount = false;
			this.counterTime = 0f;
		}
		else
		{
			this.HeadlineLabel.text = Translation.SP.GetTranslation("FIGHT_LOOSE");
			this.closeWindow = true;
			this.CharacterWin.SetActive(false);
			this.CharacterLoose.SetActive(true);
			// A loss shows the final percent directly, without counting.
			this.DamagePerecent.text = (int)percent + "%";
			if (league > 0)
			{
				this.LeaguePoints.text = "-" + this.allLeaguePoints;
				this.LeaguePoints.color = Color.red;
				this.LeagueObject.SetActive(true);
			}
			else
			{
				this.LeagueObject.SetActive(false);
			}

			this.XPObject.SetActive(false);
		}
	}

	/// <summary>
	/// Plays the sound and spawns the third skull large with its tween on; if the skull carries
	/// ScullTweenFinishedFunction, its finish runs ScullXpAmountAnimation like the other skulls.
	/// </summary>
	public void Skull3Animation()
	{
		SoundController.SP.PlaySound(1);
		this.skull3 = Instantiate(this.Skull, new Vector3(), new Quaternion()) as GameObject;
		this.skull3.transform.parent = this.Skull3.transform;
		this.skull3.name = "skull_3";
		this.skull3.transform.localPosition = new Vector3();
		this.skull3.transform.localScale = new Vector3(3f, 3f, 3f);
		this.skull3.GetComponent<TweenScale>().enabled = true;
	}

	/// <summary>
	/// Keeps the first instance as SP; later instances do not replace it.
	/// </summary>
	private void Awake()
	{
		if (SP == null)
		{
			SP = this;
		}
	}

	/// <summary>
	/// Spawns one reward icon in the grid, with the amount formatted with group separators in the
	/// player's culture (12345 becomes 12,345 in English). It records the icon in resources for
	/// later cleanup.
	/// </summary>
	private void SetResourceReward(GameResources.RessourceTyp id, int amount, string icon)
	{
		GameObject resource = Instantiate(
            this.RessourcePrefab,
            new Vector3(),
            new Quaternion()) as GameObject;
		resource.transform.parent = this.RessourceRewardGrid.transform;
		resource.transform.localScale = new Vector3(1f, 1f, 1f);
		resource.GetComponent<ResourceChildren>().SetResourceData(id, amount, icon);
		resource.GetComponent<ResourceChildren>().SetResourceAmountAsString(
			Color.white,
			amount.ToString("n0", Player.SP.Culture_Info));

		// Boosted loot swaps the icon's background sprite.
		if (Fight.SP.FightInformation.BoostLoot)
		{
			resource.GetComponent<UIFilledSprite>().spriteName = "hg_belohnung_gold";
		}

		// Names use the index at spawn time: ressource_0, ressource_1 and so on.
		resource.name = "ressource_" + this.resources.Count;
		this.resources.Add(resource);
	}

	/// <summary>
	/// Animated variant of the first skull: scale 3 with its tween on, unlike the static scale-1
	/// skulls of the skip path.
	/// </summary>
	private void Skull1Animation()
	{
		SoundController.SP.PlaySound(1);
		this.skull1 = Instantiate(this.Skull, new Vector3(), new Quaternion()) as GameObject;
		this.skull1.transform.parent = this.Skull1.transform;
		this.skull1.name = "skull_1";
		this.skull1.transform.localPosition = new Vector3();
		this.skull1.transform.localScale = new Vector3(3f, 3f, 3f);
		this.skull1.GetComponent<TweenScale>().enabled = true;
	}

	private void Skull2Animation()
	{
		SoundController.SP.PlaySound(1);
		this.skull2 = Instantiate(this.Skull, new Vector3(), new Quaternion()) as GameObject;
		this.skull2.transform.parent = this.Skull2.transform;
		this.skull2.name = "skull_2";
		this.skull2.transform.localPosition = new Vector3();
		this.skull2.transform.localScale = new Vector3(3f, 3f, 3f);
		this.skull2.GetComponent<TweenScale>().enabled = true;
	}

	/// <summary>
	/// Runs only in the finishFight menu state. A step fires once counterTime passes 0.015 seconds,
	/// so at 60 fps (about 0.0167 seconds a frame) one step fires per frame.
	/// </summary>
	private void Update()
	{
		if (MenuController.SP.GetState() == MenuController.MenuStates.finishFight)
		{
			if (!this.wait)
			{
				// For example, at 80% with no headquarters: the count reaches 75 (xp 75), the
				// skull adds 50 (125), the count reaches 80 (xp 130), and then the league points
				// count.
				if (this.startXPCount)
				{
					this.counterTime += Time.deltaTime;
					if (this.counterTime > 0.015f)
					{
						// XP rises every step, damage only while it is below percent.
						this.xp++;
						this.XP.text = this.xp.ToString();
						this.counterTime = 0f;

						if (this.damage < this.percent)
						{
							this.damage++;
							this.DamagePerecent.text = this.damage + "%";

							// Thresholds are checked before percent, so a percent of exactly 75 or
							// 100 ends on a skull; the next ResetAnimations then finds damage no
							// longer below percent.
							if (this.damage == this.mostDestroyedDamage)
							{
								this.startXPCount = false;
								this.Skull1Animation();
							}
							else if (this.damage == this.allDestroyedDamage)
							{
								this.startXPCount = false;
								this.Skull2Animation();
							}
							else if (this.damage == this.percent)
							{
								this.startXPCount = false;

								// No skull was earned here, so offset the skull XP ResetAnimations adds.
								this.xp -= this.scullXP;
								this.ResetAnimations();
							}
						}
					}
				}
				else if (this.startLeagueCount && !this.closeWindow)
				{
					this.counterTime += Time.deltaTime;
					if (this.counterTime > 0.015f)
					{
						this.counterTime = 0f;
						this.league++;
						this.LeaguePoints.text = "+" + this.league;
						if (this.league == this.allLeaguePoints)
						{
							this.startLeagueCount = false;
							this.closeWindow = true;
						}
					}
				}
			}
			else
			{
				// Pause branch: counterTime is reset on leaving it, so the next count step starts
				// from zero.
				this.counterTime += Time.deltaTime;
				if (this.counterTime > 0.1f)
				{
					this.counterTime = 0f;
					this.wait = false;
				}
			}
		}
	}
}
