#pragma warning disable 1591

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using UnityEngine;

/// <summary>
/// Reward Item Manager for the fight reward window
/// </summary>
public class FightRewardItemManager : MonoBehaviour
{
    /// <summary>Label for the lost amount</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Amount;

    /// <summary>Sprite of the resource to be lost</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Resource;

    /// <summary>
    /// Sets the window data.
    /// </summary>
    /// <param Name="resource">Resource to set.</param>
    /// <param Name="amount">Amount of the resource.</param>
    public void SetData(GameResources.RessourceTyp resource, int amount)
    {
        // The amount is always shown as a loss, with a leading minus and red text, so callers pass
        // a positive number.
        this.Amount.text = "-" + amount.ToString("n0", Player.SP.Culture_Info);
        this.Amount.color = Color.red;
        // The sprite name uses the enum's integer value, so reordering RessourceTyp changes which
        // icon is shown.
        this.Resource.spriteName = "ressourceIcon_" + (int)resource;
    }
}

/// <summary>
/// Fight Reward window used after an attack has been fought
/// </summary>
public class FightRewardWindow : MonoBehaviour
{
    /// <summary>Singelton for easy access</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static FightRewardWindow SP;

    /// <summary>Arrow left window gui object</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ArrowLeft;

    /// <summary>Arrow right window gui object</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ArrowRight;

    /// <summary>Character loose window gui object containing an image to show if the fight is lost</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject CharacterLoose;

    /// <summary>Character win window gui object containing an image to show if the fight is won</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject CharacterWin;

    /// <summary>Label showing the percent of damaged delivered</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel DamagePerecent;

    /// <summary>Label showing the amount of fame won, came lost</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel FameAmount;

    /// <summary>Game object containing the very fight info (skulls)</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject FightDetailContent;

    /// <summary>Label of the fight info section</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel FightInfo;

    /// <summary>Game object containg the resource info section, winn or loose</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ResourceObject;

    /// <summary>Game object containg one resource item, only visible when a resource is won or lost</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject RewardBG;

    /// <summary>Grid containg resource items</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform RewardGrid;

    /// <summary>Game object containing the shield window item</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ShieldObject;

    /// <summary>Shield time label</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ShieldTime;

    /// <summary>Skull object for no destroyed</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Skull1;

    /// <summary>Skull object for all destroyed</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Skull2;

    /// <summary>Game object to enable if headquarter was destroyed too</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Skull3;

    /// <summary>Game object containing the window back ground, for animation</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject WindowBG;

    /// <summary>Current fight index to show reward data for</summary>
    private int index;

    /// <summary>Time passed since the window was opened without visible fight details</summary>
    private float activeContentTime = 0f;

    /// <summary>List of generated reward item to destroy before regeneration</summary>
    private List<GameObject> rewardItems = new List<GameObject>();

    /// <summary>Inits the window data</summary>
    public void Init()
    {
        // show window
        this.WindowBG.GetComponent<PopUpAnimation>().StartAnimation();

        // hide content
        this.FightDetailContent.SetActive(false);

        // reset content timer
        this.activeContentTime = 0f;

        // destroy old reward items
        for (int i = 0; i < this.rewardItems.Count; i++)
        {
            // Rewards are rebuilt on every Init, including arrow navigation, so earlier rows must
            // go or they would pile up in the grid.
            UnityEngine.Object.Destroy(this.rewardItems[i]);
        }

        this.rewardItems.Clear();

        // result info text
        string resultInfoText = string.Empty;

        // if won show fame amount, lost show lost fame amount
        if (Fight.SP.FightRewards[this.index].Won)
        {
            // result info text
            resultInfoText = Translation.SP.GetTranslation("FIGHT_REWARD_INFO_WON");

            // show won fame
            this.FameAmount.text = "+" + Fight.SP.FightRewards[this.index].Fame;
            // A win prefixes "+" by hand. A loss prints Fame as is, so that branch assumes the
            // stored value already carries its sign.
            this.FameAmount.color = Color.green;

            // character image
            this.CharacterWin.SetActive(true);
            this.CharacterLoose.SetActive(false);
        }
        else
        {
            // result info text
            resultInfoText = Translation.SP.GetTranslation("FIGHT_REWARD_INFO_LOST");

            // show lost fame
            this.FameAmount.text = Fight.SP.FightRewards[this.index].Fame.ToString();
            this.FameAmount.color = Color.red;

            // character image
            this.CharacterWin.SetActive(false);
            this.CharacterLoose.SetActive(true);
        }

        // info text for battle
        resultInfoText = resultInfoText.Replace("##Name##", Fight.SP.FightRewards[this.index].Name);

        // The translated text must contain "##Name##" for the opponent name to appear; without the
        // token the text is shown unchanged.
        this.FightInfo.text = resultInfoText;

        // if shield, player got a shield, show shield and time
        if (Fight.SP.FightRewards[this.index].ShieldDuration > 0)
        {
            this.ShieldObject.SetActive(true);
            // Shows the player's current remaining shield, not this reward's ShieldDuration, so
            // every fight page with a shield shows the same live time.
            this.ShieldTime.text = TimeAddon.ConvertSecondsToTimeString(
                (int)Player.SP.ShieldTimeEvent.RemainingTime,
                TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
        }
        else
        {
            this.ShieldObject.SetActive(false);
        }

        // if player lost resources, show resource item
        if (Fight.SP.FightRewards[this.index].LostResources.Count > 0)
        {
            // reset rows
            this.ResourceObject.SetActive(true);

            for (int i = 0; i < Fight.SP.FightRewards[this.index].LostResources.Count; i++)
            {
                // The row is built from the RewardBG template and parented to the grid, with scale
                // reset to 1 so it keeps its intended size under the parent.
                GameObject rewardObject = Instantiate(this.RewardBG, new Vector3(), new Quaternion()) as GameObject;
                rewardObject.transform.parent = this.RewardGrid;
                rewardObject.transform.localScale = new Vector3(1, 1, 1);
                rewardObject.name = "slot_" + i;

                // set data
                rewardObject.GetComponent<FightRewardItemManager>().SetData(Fight.SP.FightRewards[this.index].LostResources[i].Resource, Fight.SP.FightRewards[this.index].LostResources[i].Amount);

                // add to list
                this.rewardItems.Add(rewardObject);
            }

            // UIGrid lays out the new children on its next update; without this the rows would
            // overlap at the origin.
            this.RewardGrid.GetComponent<UIGrid>().repositionNow = true;
        }
        else
        {
            this.ResourceObject.SetActive(false);
        }

        this.Skull1.SetActive(false);
        this.Skull2.SetActive(false);
        this.Skull3.SetActive(false);
        // The skulls are cleared first because Init is reused when paging, and an earlier fight
        // may have turned them on.
        this.DamagePerecent.text = Fight.SP.FightRewards[this.index].Damge + "%";

        // set skulls up to 75% - no destroyed, 100% - all destryoed, headquarter destryoed
        if (Fight.SP.FightRewards[this.index].Damge >= 75)
        {
            // At 100% damage both Skull1 and Skull2 show, since 100 also passes the 75 check.
            this.Skull1.SetActive(true);
        }

        if (Fight.SP.FightRewards[this.index].Damge == 100)
        {
            this.Skull2.SetActive(true);
        }

        if (Fight.SP.FightRewards[this.index].HeadquarterDestroyed)
        {
            this.Skull3.SetActive(true);
        }

        // if there are more than one fight reward entry, show arrows to switch between windows
        if (this.index + 1 < Fight.SP.FightRewards.Count)
        {
            this.ArrowRight.SetActive(true);
        }
        else
        {
            this.ArrowRight.SetActive(false);
        }

        // Written as index - 1 > -1, this means index > 0, so the left arrow shows on every page
        // but the first.
        if (this.index - 1 > -1)
        {
            this.ArrowLeft.SetActive(true);
        }
        else
        {
            this.ArrowLeft.SetActive(false);
        }
    }

    /// <summary>OnClick event for the close button</summary>
    public void OnClickCloseWindow()
    {
        // send reward received to the server
        NetworkFunctionsFightingUnits.SP.SetFightRewardReceived();

        // The list is cleared only after the server is told the rewards were received, and index
        // is reset so the next batch opens on its first page.
        Fight.SP.FightRewards.Clear();
        this.index = 0;

        // switch to in game menu
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);

        // open start popup (found on the map)
        MenuController.SP.OpenStartPopUp();
    }

    /// <summary>OnClick event for the next fight button</summary>
    public void OnClickGetNextFightInfo()
    {
        if (this.index + 1 < Fight.SP.FightRewards.Count)
        {
            this.index++;

            this.Init();
        }
    }

    /// <summary>OnClick event for the previous fight button</summary>
    public void OnClickGetPreviousFightInfo()
    {
        // Both paging methods check bounds themselves, so a click on a hidden arrow cannot move
        // index out of range.
        if (this.index - 1 > -1)
        {
            this.index--;

            this.Init();
        }
    }

    /// <summary>When animation is finihsed. Show fight info</summary>
    public void OnFinish()
    {
        // Called when the pop-up animation finishes; Update shows the same content after 3 seconds
        // in case this callback never fires.
        this.FightDetailContent.SetActive(true);
    }

    /// <summary>
    /// Awakte is called on initialization.
    /// </summary>
    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }

    /// <summary>
    /// Update is called once frame per frame.
    /// </summary>
    private void Update()
    {
        if (MenuController.SP.GetState() == MenuController.MenuStates.fightReward)
        {
            // This checks the player's live shield, not the shown reward's, so the label keeps
            // ticking even while ShieldObject is hidden.
            if (Player.SP.CurrentPlayerData.ShieldDuration > 0)
            {
                // update shield time
                this.ShieldTime.text = TimeAddon.ConvertSecondsToTimeString(
                    (int)Player.SP.ShieldTimeEvent.RemainingTime,
                    TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
            }

            // show fight info after 3 seconds
            if (!this.FightDetailContent.activeSelf)
            {
                this.activeContentTime += Time.deltaTime;

                // Time builds up only while the content is hidden and is reset by Init, so each
                // page reopen restarts the 3-second wait.
                if (this.activeContentTime > 3.0f)
                {
                    this.FightDetailContent.SetActive(true);
                }
            }
        }
    }
}
