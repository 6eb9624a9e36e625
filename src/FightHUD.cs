/*
 * Drives the in-fight HUD: it switches between the PVE and PVP widget sets, keeps the destruction
 * progress bar and three skull icons up to date, shows reward resources, and forwards button
 * clicks to the fight network calls. Which mode is active is chosen in several methods by whether
 * the current sector's OwnerId is empty, which selects the PVE widgets. Init must run before each
 * fight, because it resets the one-shot skull flags, the headquarters latch and the auto-start
 * flag that SetSkulls and Update rely on. SetReward(list) builds the reward objects that
 * SetReward(float) and ChangeResourceRewardBackground later change by index. Update counts down
 * the PVP timers each frame, or counts up elapsed time during a base test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

/// <summary>
/// The FightHUD.
/// </summary>
public class FightHUD : MonoBehaviour
{
    /// <summary>
    /// The singleton instance for this class.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static FightHUD SP;

    /// <summary>
    /// All Buttons for Pve Fight (UI)
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject FightButton;

    /// <summary>
    /// Init writes the enemy's fame loss here with a leading minus sign; it is only filled in the
    /// PVP branch.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel FightFameLoose;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel FightFameWin;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel FightTime;

    /// <summary>
    /// Update writes the remaining countdown seconds here, followed by the translated skip-cooldown
    /// text, while a PVP countdown is running.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel FightWarmupTime;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite League;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject LeagueInfo;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel MaximumFightUnits;

    /// <summary>
    /// Popup that SetUnitPlacementError positions over the failed placement spot and animates;
    /// DeactivateInfoDisplayHitPoints hides it again.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject InfoDisplayUnitPlacementError;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel InfoDisplayUnitPlacementErrorText;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite InfoDisplayUnitPlacementErrorIcon;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Name;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject PveFightAbortButton;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ChangeFightingTypeButton1;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ChangeFightingTypeButton2;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite SpellButtonBG;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite UnitButtonBG;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject PveFightEndButton;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject PveInfo;

    /// <summary>
    /// Init sets MaxValue to 100 so that SetSkulls can write percentages straight into
    /// CurrentValue.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISimpleBar PVEProgress;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel PVEProgressPercent;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite PVESkull1;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite PVESkull2;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite PVESkull3;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject PvpFightEndButton;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject PvpInfo;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISimpleBar PVPProgress;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel PVPProgressPercent;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite PVPSkull1;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite PVPSkull2;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite PVPSkull3;

    /// <summary>
    /// Prefab for one reward entry; SetResourceReward and the other reward methods expect it to
    /// carry ResourceChildren and UISprite components.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject RessourcePrefab;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIGrid RessourceRewardGrid;

    /// <summary>
    /// Only shown by Init during a non-tutorial PVP countdown, and hidden again once the fight is
    /// aborted.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject SkipCooldownButton;

    /// <summary>
    /// Timer background, active only for PVP fights.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject TimeBG;

    /// <summary>
    /// Seconds elapsed in a base test; Init zeroes it and Update adds Time.deltaTime each frame.
    /// </summary>
    private float baseTestTime;

    /// <summary>
    /// Latches to true the first time SetSkulls reports a destroyed headquarters and stays true
    /// until Init clears it.
    /// </summary>
    private bool headquarterWasDestroyed;

    /// <summary>
    /// Reward objects spawned under RessourceRewardGrid, kept in the same order as resourceReward
    /// so that index i in one list matches index i in the other.
    /// </summary>
    private List<GameObject> resources = new List<GameObject>();

    /// <summary>
    /// Private copy of the last reward list passed to SetReward(list); it stays null until that
    /// method has been called.
    /// </summary>
    private List<ResourceCheck.ResourceCostsData> resourceReward;

    /// <summary>
    /// One-shot flag so that reaching 100% awards a skull only once per fight.
    /// </summary>
    private bool set100Precent;

    /// <summary>
    /// One-shot flag so that passing the 75% threshold awards a skull only once per fight.
    /// </summary>
    private bool set75Precent;

    /// <summary>
    /// One-shot flag so that the headquarters destruction awards a skull only once per fight.
    /// </summary>
    private bool setHeadquarter;

    /// <summary>
    /// The three skull flags fill in order 1, 2, 3; each trigger in SetSkulls outlines the first
    /// skull that is still unset.
    /// </summary>
    private bool skull1;

    private bool skull2;

    private bool skull3;

    /// <summary>
    /// Lets Update send StartPVPRequest only once when the countdown runs out; Init sets it back to
    /// true.
    /// </summary>
    private bool startFight = true;
 
    /// <summary>
    /// Changes the resource reward background to gold.
    /// </summary>
    public void ChangeResourceRewardBackground()
    {
        // Switches every spawned reward entry to the gold background that SetResourceReward also
        // uses for boosted loot.
        for (int i = 0; i < this.resources.Count; i++)
        {
            this.resources[i].GetComponent<UISprite>().spriteName = "hg_belohnung_gold";
        }
    }

    /// <summary>
    /// Shows the placement error popup at a world position; type 1 means the unit limit was reached
    /// and type 2 means no units are available. For any other type the sound and the popup still
    /// appear, but the text and icon keep whatever they held before.
    /// </summary>
    public void SetUnitPlacementError(Vector3 position, int type)
    {
        // Restarting both tweens from the start replays the slide and fade, even if the popup is
        // still showing from an earlier error.
        this.InfoDisplayUnitPlacementError.GetComponentInChildren<TweenPosition>().ResetToBeginning();
        this.InfoDisplayUnitPlacementError.GetComponentInChildren<TweenPosition>().PlayForward();

        this.InfoDisplayUnitPlacementError.GetComponentInChildren<TweenAlpha>().ResetToBeginning();
        this.InfoDisplayUnitPlacementError.GetComponentInChildren<TweenAlpha>().PlayForward();

        // The world position is projected to screen space through the main camera and then back
        // into the UI camera's world space, so the popup appears over the spot in the 3D scene.
        Vector2 screenPoint = Camera.main.WorldToScreenPoint(position);
        this.InfoDisplayUnitPlacementError.transform.position = UICamera.currentCamera.ScreenToWorldPoint(screenPoint);
        this.InfoDisplayUnitPlacementError.gameObject.SetActive(true);
        SoundController.SP.PlaySound(SoundController.Clips.Error);

        switch (type)
        {
            case 1:
                this.InfoDisplayUnitPlacementErrorText.text = Translation.SP.GetTranslation("MAX_UNITS_IN_FIGHT");
                this.InfoDisplayUnitPlacementErrorIcon.spriteName = "icon_einheiten";
                // The unit counter label also plays its scale tween, which draws attention to the
                // limit that was hit.
                this.MaximumFightUnits.gameObject.GetComponentInChildren<TweenScale>().ResetToBeginning();
                this.MaximumFightUnits.gameObject.GetComponentInChildren<TweenScale>().PlayForward();
                break;
            case 2:
                this.InfoDisplayUnitPlacementErrorText.text = Translation.SP.GetTranslation("NO_UNITS_AVAILABLE");
                // The icon is cleared for this case.
                this.InfoDisplayUnitPlacementErrorIcon.spriteName = string.Empty;
                break;
        }
    }
    
    /// <summary>
    /// Deactivates the information display hit points.
    /// </summary>
    public void DeactivateInfoDisplayHitPoints()
    {
        // Only hides the placement error popup; nothing else is reset.
        this.InfoDisplayUnitPlacementError.SetActive(false);
    }

    /// <summary>
    /// Finishes the fight.
    /// </summary>
    public void FinishFight()
    {
        // No new finish request is started while another network request is still pending.
        if (NetworkController.SP.RequestInProgress == false)
        {
            // Fight must still be active, in the inGame menu, with no popup open; Active is cleared
            // before the request so a second call does nothing.
            if (Fight.SP.FightInformation.Active && MenuController.SP.GetState() == MenuController.MenuStates.inGame && PopupManager.Instance.ActivePopups.Count == 0)
            {
                // The fight data is read into a local, Active is cleared on it, and the value is
                // assigned back to Fight.SP.FightInformation before the request is sent.
                Fight.CurrentFightingData fightInformation = Fight.SP.FightInformation;
                fightInformation.Active = false;
                Fight.SP.FightInformation = fightInformation;
                NetworkFunctionsFightingUnits.SP.FinishFightRequest();
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether the headquarter was destroyed.
    /// </summary>
    /// <returns>The headquarter was destroyed.</returns>
    public bool GetHeadquarterDestroyed()
    {
        // Stays true once any SetSkulls call reported a destroyed headquarters, until the next
        // Init.
        return this.headquarterWasDestroyed;
    }

    /// <summary>
    /// Gets the resource reward.
    /// </summary>
    /// <returns>The resource reward.</returns>
    public List<ResourceCheck.ResourceCostsData> GetResourceReward()
    {
        // Returns the internal list itself, not a copy, and returns null before the first
        // SetReward(list) call.
        return this.resourceReward;
    }

    /// <summary>
    /// Called when [click abort fight].
    /// </summary>
    public void OnClickAbortFight()
    {
        // Aborting only goes through for a fight that is active and not yet finished; otherwise
        // the click does nothing.
        if (Fight.SP.FightInformation.Active)
        {
            if (Fight.SP.FightInformation.Finished == false)
            {
                NetworkFunctionsFightingUnits.SP.AbortFightRequest();
                // The skip-cooldown button is hidden right away because the countdown it would
                // skip is being aborted.
                this.SkipCooldownButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Called when [click set units].
    /// </summary>
    public void OnClickSetUnits()
    {
        // Only runs outside the tutorial, in the inGame menu, with no popup open, and only when no
        // unit items are currently shown, so clicking the unit tab again while it is already open
        // does nothing.
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && MenuController.SP.GetState() == MenuController.MenuStates.inGame && PopupManager.Instance.ActivePopups.Count == 0 && UnitHUD.SP.UnitItems.Count == 0)
        {
            // Highlights the unit tab; the spell tab gets its normal sprite when spells exist and
            // its inactive sprite when none do.
            UnitButtonBG.spriteName = "b_normal_gold";

            if (FightingSpells.SP.FightingSpellsInformation.Count > 0)
            {
                SpellButtonBG.spriteName = "b_small_n";
            }
            else
            {
                SpellButtonBG.spriteName = "b_small_i";
            }

            // Resets the spell controller's selection, removes the spell cards and builds the unit
            // cards, so only one card set is on screen at a time.
            FightingSpellController.SP.Type = 0;
            SpellHUD.SP.DestroySpellObjects();
            UnitHUD.SP.SetUnitButtons();
        }
    }

    /// <summary>
    /// Called when [click set spells].
    /// </summary>
    public void OnClickSetSpells()
    {
        // Mirrors OnClickSetUnits, but also requires at least one fighting spell, so the spell tab
        // cannot be opened when there are none.
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && MenuController.SP.GetState() == MenuController.MenuStates.inGame && PopupManager.Instance.ActivePopups.Count == 0 && SpellHUD.SP.SpellItems.Count == 0 
            && FightingSpells.SP.FightingSpellsInformation.Count > 0)
        {
            UnitButtonBG.spriteName = "b_small_n";

            if (FightingSpells.SP.FightingSpellsInformation.Count > 0)
            {
                SpellButtonBG.spriteName = "b_normal_gold";
            }

            // Resets the unit controller's selection and swaps the unit cards for spell cards.
            FightingCharacterController.SP.Type = 0;
            UnitHUD.SP.DestroyUnitObjects();
            SpellHUD.SP.SetSpellButtons();
        }
    }

    /// <summary>
    /// Called when [click end fight].
    /// </summary>
    public void OnClickEventStartFightAction()
    {
        // Ignored while a PVP countdown is running, outside inGame, or while any popup is open.
        if (!Fight.SP.FightInformation.IsContdown && MenuController.SP.GetState() == MenuController.MenuStates.inGame && PopupManager.Instance.ActivePopups.Count == 0)
        {
            if (Fight.SP.FightInformation.IsFriendFight)
            {
                // A friend fight is stopped at once, without a confirmation popup.
                NetworkFunctionsFightingUnits.SP.StopFriendFight();
            }
            else if (Fight.SP.FightInformation.Active)
            {
                // FightUpdate is sent before the confirmation popup is shown. The popup's OK
                // button names FinishFight by string together with this component, so renaming
                // that method would also mean changing the string here.
                NetworkFunctionsFightingUnits.SP.FightUpdate();
                PopupManager.NewPopup(
                                Translation.SP.GetTranslation("FINISH_FIGHT_CONFIRM"),
                                Translation.SP.GetTranslation("FINISH_FIGHT_CONFIRM_HEADLINE"),
                                new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "FinishFight"));
            }
            else
            {
                // When the fight is no longer active, the card objects are cleared and the player
                // is taken back to the home sector overview.
                SpellHUD.SP.DestroySpellObjects();
                UnitHUD.SP.DestroyUnitObjects();
                NetworkFunctionsMap.SP.SectorOverviewRequest(Player.SP.CurrentPlayerData.HomeSector);
            }
        }
    }

    /// <summary>
    /// Called when [click start fight].
    /// </summary>
    public void OnClickEventStartPVPFight()
    {
        // The start request is only sent while no other request is pending, during a countdown,
        // and in the inGame menu; this is the manual version of the automatic start in Update.
        if (NetworkController.SP.RequestInProgress == false)
        {
            if (Fight.SP.FightInformation.IsContdown && MenuController.SP.GetState() == MenuController.MenuStates.inGame)
            {
                NetworkFunctionsFightingUnits.SP.StartPVPRequest();
            }
        }
    }

    /// <summary>
    /// Sets the reward.
    /// </summary>
    /// <param name="percent">Ratio of min and max</param>
    public void SetReward(float percent)
    {
        // Requires SetReward(list) to have run first, because it walks resourceReward and reads
        // resources at the same index. Each amount is scaled by percent and rounded up; for
        // example, an amount of 101 at 0.5 gives 50.5, which becomes 51. The result is shown with
        // group separators from the player's culture, and the progress bar shows it against the
        // full amount.
        for (int i = 0; i < this.resourceReward.Count; i++)
        {
            this.resources[i].GetComponent<ResourceChildren>().SetResourceAmountAsString(Color.white, Mathf.CeilToInt(this.resourceReward[i].Amount * percent).ToString("n0", Player.SP.Culture_Info));
            this.resources[i].GetComponent<ResourceChildren>().SetProgressBar(Mathf.CeilToInt(this.resourceReward[i].Amount * percent), this.resourceReward[i].Amount);
        }
    }

    /// <summary>
    /// Sets the ressource reward.
    /// </summary>
    /// <param name="resourceReward">Reward</param>
    public void SetReward(List<ResourceCheck.ResourceCostsData> resourceReward)
    {
        // Entries from a previous reward are destroyed first, so the grid never holds two sets.
        if (this.resources.Count > 0)
        {
            this.resources.ForEach(delegate(GameObject obj)
            {
                Destroy(obj);
            });
            this.resources.Clear();
        }

        // The rewards are copied into a new list, so later changes to the caller's list do not
        // change this list.
        this.resourceReward = new List<ResourceCheck.ResourceCostsData>();
        this.resourceReward.AddRange(resourceReward);

        // In PVE every entry starts at its full amount. In PVP every entry starts at 0 and is
        // later filled in by SetReward(float).
        if (Sector.SP.CurrentSector.OwnerId.Equals(string.Empty))
        {
            for (int i = 0; i < this.resourceReward.Count; i++)
            {
                // The icon sprite name is built from the resource enum's integer value.
                this.SetResourceReward(this.resourceReward[i].Resource, this.resourceReward[i].Amount, "ressourceIcon_" + (int)this.resourceReward[i].Resource);
            }
        }
        else
        {
            for (int i = 0; i < this.resourceReward.Count; i++)
            {
                this.SetResourceReward(this.resourceReward[i].Resource, 0, "ressourceIcon_" + (int)this.resourceReward[i].Resource);
            }
        }

        // Asks the grid to lay out the new children again.
        this.RessourceRewardGrid.repositionNow = true;
    }

    /// <summary>
    /// Sets the skulls.
    /// </summary>
    /// <param name="headquarterIsDestroyed">Headquarter was destroyed</param>
    public void SetSkulls(bool headquarterIsDestroyed)
    {
        // This is the share of buildings in VictorySectorBuildings, and the bars show 100 minus it
        // after truncating to an integer. For example, 1 of 3 gives 33.33, truncated to 33, so the
        // bar shows 67%.
        float progressBarValue = ((float)Building.SP.VictorySectorBuildings.Count / (float)Building.SP.BuildingCount) * 100f;

        if (Sector.SP.CurrentSector.OwnerId.Equals(string.Empty))
        {
            this.PVEProgressPercent.text = (100 - (int)progressBarValue) + "%";
            this.PVEProgress.CurrentValue = 100 - (int)progressBarValue;

            // The PVE threshold is strictly above 75, while the PVP branch below uses 75 or more.
            // For example, 3 of 12 gives 25 and a display of 75, which earns a skull in PVP but
            // not in PVE.
            if (!this.set75Precent && 100 - (int)progressBarValue > 75)
            {
                this.set75Precent = true;

                if (!this.skull1)
                {
                    this.PVESkull1.spriteName = "icn_totenkopf_outline";
                    this.skull1 = true;
                }
                else if (!this.skull2)
                {
                    this.PVESkull2.spriteName = "icn_totenkopf_outline";
                    this.skull2 = true;
                }
                else if (!this.skull3)
                {
                    this.PVESkull3.spriteName = "icn_totenkopf_outline";
                    this.skull3 = true;
                }
            }

            // If a single call jumps straight to 100, both this check and the 75 check fire, and
            // two skulls are outlined at once.
            if (!this.set100Precent && 100 - (int)progressBarValue == 100)
            {
                this.set100Precent = true;

                if (!this.skull1)
                {
                    this.PVESkull1.spriteName = "icn_totenkopf_outline";
                    this.skull1 = true;
                }
                else if (!this.skull2)
                {
                    this.PVESkull2.spriteName = "icn_totenkopf_outline";
                    this.skull2 = true;
                }
                else if (!this.skull3)
                {
                    this.PVESkull3.spriteName = "icn_totenkopf_outline";
                    this.skull3 = true;
                }
            }
        }
        else
        {
            // Same progress and skull logic as the PVE branch, but it writes to the PVP widgets.
            this.PVPProgressPercent.text = (100 - (int)progressBarValue) + "%";
            this.PVPProgress.CurrentValue = 100 - (int)progressBarValue;

            if (!this.set75Precent && 100 - (int)progressBarValue >= 75)
            {
                this.set75Precent = true;

                if (!this.skull1)
                {
                    this.PVPSkull1.spriteName = "icn_totenkopf_outline";
                    this.skull1 = true;
                }
                else if (!this.skull2)
                {
                    this.PVPSkull2.spriteName = "icn_totenkopf_outline";
                    this.skull2 = true;
                }
                else if (!this.skull3)
                {
                    this.PVPSkull3.spriteName = "icn_totenkopf_outline";
                    this.skull3 = true;
                }
            }

            if (!this.set100Precent && 100 - (int)progressBarValue == 100)
            {
                this.set100Precent = true;

                if (!this.skull1)
                {
                    this.PVPSkull1.spriteName = "icn_totenkopf_outline";
                    this.skull1 = true;
                }
                else if (!this.skull2)
                {
                    this.PVPSkull2.spriteName = "icn_totenkopf_outline";
                    this.skull2 = true;
                }
                else if (!this.skull3)
                {
                    this.PVPSkull3.spriteName = "icn_totenkopf_outline";
                    this.skull3 = true;
                }
            }

            //friendFight
            if(progressBarValue == 0)
            {
                if (Fight.SP.FightInformation.IsFriendFight)
                {
                    NetworkFunctionsFightingUnits.SP.StopFriendFight();
                }
            }
        }

        // Latches the flag, so a later call with false cannot clear it.
        if (!this.headquarterWasDestroyed)
        {
            this.headquarterWasDestroyed = headquarterIsDestroyed;
        }

        // The headquarters is the third skull trigger. It takes the next free skull, so the order
        // of the icons depends on which trigger fires first.
        if (!this.setHeadquarter && headquarterIsDestroyed)
        {
            this.setHeadquarter = true;

            if (Sector.SP.CurrentSector.OwnerId.Equals(string.Empty))
            {
                if (!this.skull1)
                {
                    this.PVESkull1.spriteName = "icn_totenkopf_outline";
                    this.skull1 = true;
                }
                else if (!this.skull2)
                {
                    this.PVESkull2.spriteName = "icn_totenkopf_outline";
                    this.skull2 = true;
                }
                else if (!this.skull3)
                {
                    this.PVESkull3.spriteName = "icn_totenkopf_outline";
                    this.skull3 = true;
                }
            }
            else
            {
                if (!this.skull1)
                {
                    this.PVPSkull1.spriteName = "icn_totenkopf_outline";
                    this.skull1 = true;
                }
                else if (!this.skull2)
                {
                    this.PVPSkull2.spriteName = "icn_totenkopf_outline";
                    this.skull2 = true;
                }
                else if (!this.skull3)
                {
                    this.PVPSkull3.spriteName = "icn_totenkopf_outline";
                    this.skull3 = true;
                }
            }
        }
    }

    /// <summary>
    /// Updates the maximum fighting units label.
    /// </summary>
    public void UpdateMaximumFightingUnits()
    {
        // set 6 units for tutorial
        if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial && Player.SP.CurrentPlayerData.Tutorial.TutorialStep < 0)
        {
            // For example, 3 active units out of a maximum of 10 gives "3 /10"; at negative
            // tutorial steps the limit is shown as a fixed 6.
            this.MaximumFightUnits.text = Fight.SP.CurrentActiveUnits + " / 6";
        }
        else
        {
            this.MaximumFightUnits.text = Fight.SP.CurrentActiveUnits + " /" + Player.SP.CurrentPlayerData.FightsInfo.MaximumActiveUnits;
        }
    }

    /// <summary>
    /// Inits the fight hud.
    /// </summary>
    public void Init()
    {
        // Shows the PVE panel without the timer or abort button, and resets its bar and skulls.
        if (Sector.SP.CurrentSector.OwnerId.Equals(string.Empty))
        {
            this.PvpInfo.SetActive(false);
            this.PveInfo.SetActive(true);

            this.TimeBG.SetActive(false);

            this.PvpFightEndButton.SetActive(false);
            this.PveFightAbortButton.SetActive(false);
            this.PveFightEndButton.SetActive(true);
            this.PVEProgressPercent.text = "0%";
            this.PVEProgress.CurrentValue = 0;
            this.PVEProgress.MaxValue = 100;
            this.SkipCooldownButton.SetActive(false);
            this.PVESkull1.spriteName = "icn_totenkopf";
            this.PVESkull2.spriteName = "icn_totenkopf";
            this.PVESkull3.spriteName = "icn_totenkopf";
        }
        else
        {
            // In PVP, the panel is filled with the current enemy's name, league icon and fame
            // values. The timer text is cleared here and then written by Update.
            this.PvpInfo.SetActive(true);
            this.PveInfo.SetActive(false);

            this.TimeBG.SetActive(true);

            this.PvpFightEndButton.SetActive(true);
            this.PveFightEndButton.SetActive(false);
            this.PVPProgressPercent.text = "0%";
            this.PVPProgress.CurrentValue = 0;
            this.PVPProgress.MaxValue = 100;

            this.Name.text = Fight.SP.CurrentEnemy.Name;
            this.League.spriteName = "League_Icon_" + Fight.SP.CurrentEnemy.League;
            this.FightTime.text = string.Empty;
            this.FightFameWin.text = "+" + Fight.SP.CurrentEnemy.FameWin;
            this.FightFameLoose.text = "-" + Fight.SP.CurrentEnemy.FameLoose;
            this.PVPSkull1.spriteName = "icn_totenkopf";
            this.PVPSkull2.spriteName = "icn_totenkopf";
            this.PVPSkull3.spriteName = "icn_totenkopf";

            // During the countdown, the fight button is hidden and the unit scroll view is locked;
            // skip and abort are offered only outside the tutorial.
            if (Fight.SP.FightInformation.IsContdown)
            {
                this.FightButton.SetActive(false);

                if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
                {
                    this.SkipCooldownButton.SetActive(true);
                    this.PveFightAbortButton.SetActive(true);
                }
                else
                {
                    this.SkipCooldownButton.SetActive(false);
                    this.PveFightAbortButton.SetActive(false);
                }

                UnitHUD.SP.UnitScrollview.GetComponent<UIScrollView>().enabled = false;
            }
            else
            {
                if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
                {
                    this.FightButton.SetActive(true);
                }
                else
                {
                    this.FightButton.SetActive(false);
                }

                this.SkipCooldownButton.SetActive(false);
                this.PveFightAbortButton.SetActive(false);
                UnitHUD.SP.UnitScrollview.GetComponent<UIScrollView>().enabled = true;
            }
        }

        // A base test shows the player's own name, hides the league info, and restarts the
        // counting timer that Update advances.
        if (Fight.SP.IsBaseTest)
        {
            this.baseTestTime = 0;
            this.FightTime.text = "-";
            this.Name.text = Player.SP.CurrentPlayerData.Name;
            this.LeagueInfo.SetActive(false);
        }
        else
        {
            this.LeagueInfo.SetActive(true);
        }

        // set 6 units for tutorial
        if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial && Player.SP.CurrentPlayerData.Tutorial.TutorialStep < 0)
        {
            this.MaximumFightUnits.text = Fight.SP.CurrentActiveUnits + " / 6";
        }
        else
        {
            this.MaximumFightUnits.text = Fight.SP.CurrentActiveUnits + " /" + Player.SP.CurrentPlayerData.FightsInfo.MaximumActiveUnits;
        }
        
        // Clears every one-shot flag used by SetSkulls and Update; leaving these set would stop
        // skulls or the auto-start from happening in the next fight.
        this.skull1 = false;
        this.skull2 = false;
        this.skull3 = false;
        this.set75Precent = false;
        this.set100Precent = false;
        this.setHeadquarter = false;
        this.startFight = true;
        this.headquarterWasDestroyed = false;

        UnitHUD.SP.ResetCardChoice();
        SpellHUD.SP.ResetCardChoice();

        // The unit tab is opened by default, matching the tab sprites set just below.
        UnitHUD.SP.SetUnitButtons();

        this.FightTime.gameObject.SetActive(Player.SP.CurrentPlayerData.Tutorial.IsTutorial == false);
        this.ChangeFightingTypeButton1.SetActive(true);
        this.ChangeFightingTypeButton2.SetActive(true);
        UnitButtonBG.spriteName = "b_normal_gold";
        SpellButtonBG.spriteName = "b_small_i";

        if (FightingSpells.SP.FightingSpellsInformation.Count > 0)
        {
            SpellButtonBG.spriteName = "b_small_n";
        }

        // The storage animation counter on BuildingController is reset at the start of each fight.
        BuildingController.SP.StorageAnimationCounter = 0;
    }

    private void Awake()
    {
        // The first instance to wake becomes SP, and later instances do not replace it.
        if (SP == null)
        {
            SP = this;
        }
    }

    private void Update()
    {
        // Outside a base test, timers are only updated for PVP sectors, where the sector's OwnerId
        // is not empty.
        if (!Fight.SP.IsBaseTest)
        {
            if (!Sector.SP.CurrentSector.OwnerId.Equals(string.Empty))
            {
                if (Fight.SP.FightInformation.Timeout > 0)
                {
                    if (Fight.SP.FightInformation.IsContdown)
                    {
                        // The countdown shows whole seconds, truncated; a timeout of 4.9 shows as
                        // 4s.
                        this.FightWarmupTime.text = (int)Fight.SP.FightInformation.Timeout + "s\n" + Translation.SP.GetTranslation("SKIP_COOLDOWN"); 
                    }
                    else
                    {
                        this.FightTime.text = TimeAddon.ConvertSecondsToTimeString((int)Fight.SP.FightInformation.Timeout, TimeAddon.TimeFormatOptions.MinutesSeconds);
                    }
                }
                else
                {
                    if (Fight.SP.FightInformation.IsContdown)
                    {
                        // When the countdown reaches 0, StartPVPRequest is sent once; startFight
                        // stops it from being sent again on every later frame.
                        if (this.startFight)
                        {
                            this.startFight = false;
                            NetworkFunctionsFightingUnits.SP.StartPVPRequest();
                        }
                    }
                }
            }
        }
        else
        {
            // A base test counts up from 0 instead of down, formatted as minutes and seconds.
            this.baseTestTime += Time.deltaTime;
            this.FightTime.text = TimeAddon.ConvertSecondsToTimeString((int)this.baseTestTime, TimeAddon.TimeFormatOptions.MinutesSeconds);
        }
    }

    private void SetResourceReward(GameResources.RessourceTyp id, int amount, string icon)
    {
        GameObject child;
        // Setting the parent after instantiating keeps the world transform, so the local scale is
        // set back to 1 to match the grid.
        child = Instantiate(this.RessourcePrefab, default(Vector3), default(Quaternion)) as GameObject;
        child.transform.parent = this.RessourceRewardGrid.transform;
        child.transform.localScale = new Vector3(1, 1, 1);

        child.GetComponent<ResourceChildren>().SetResourceData(id, amount, icon);
        child.GetComponent<ResourceChildren>().SetResourceAmountAsString(Color.white, amount.ToString("n0", Player.SP.Culture_Info));
        // The name takes its index from the count before the Add below, so the first entry is
        // named ressource_0.
        child.name = "ressource_" + this.resources.Count;

        // Boosted loot gets the gold background right away, the same sprite that
        // ChangeResourceRewardBackground applies later.
        if (Fight.SP.FightInformation.BoostLoot)
        {
            child.GetComponent<UISprite>().spriteName = "hg_belohnung_gold";
        }

        this.resources.Add(child);
    }
}
