/*
 * Fills and handles a popup for removing an obstacle identified by id. Init stores the id and
 * builds the headline and a cost sentence from Obstacle.SP.SectorObstacles; the click handlers
 * reuse that stored id, so Init must run first. Removing closes the popup, checks the costs, and
 * then sends the removal request, offers a coin purchase, or opens the resource-buying popup.
 * OpenPayment is the target of that coin popup's button.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using UnityEngine;
using Assets;

/// <summary>
/// ObstacleRemove class.
/// </summary>
public class ObstacleRemove : MonoBehaviour
{
    /// <summary>
    /// singleton accessor.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static ObstacleRemove SP;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Headline;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Info;

    /// <summary>
    /// Obstacle id set by Init and used as the dictionary key by every later action.
    /// </summary>
    private string currentId;
    /// <summary>
    /// Working string for translated texts before they are placed on labels.
    /// </summary>
    private string text = string.Empty;

    /// <summary>
    /// Init the specified obstacle popup.
    /// </summary>
    /// <param name="obstacleId">The obstacle id.</param>
    public void Init(string obstacleId)
    {
        // set the current obstacle id
        this.currentId = obstacleId;

        // set headline
        this.text = Translation.SP.GetTranslation("OBSTACLE_REMOVE_HEADLINE");
        // The translated headline carries a ##Obstacle## token, which is replaced with the
        // obstacle's name.
        this.text = this.text.Replace("##Obstacle##", Obstacle.SP.SectorObstacles[this.currentId].Name);
        this.Headline.text = this.text;

        // set costs info
        string resources = string.Empty;
        // Joins each cost as an amount plus a resource name translated from the key RESOURCE_ and
        // the enum's integer value. One cost gets no separator, two give "A and B", three give "A,
        // B and C". With three costs, i=0 has i+2 equal to 2, not 3, so it takes a comma; i=1 has
        // i+2 equal to 3, so it takes AND; the last item takes nothing.
        for (int i = 0; i < Obstacle.SP.SectorObstacles[this.currentId].ResourceCosts.Count; i++)
        {
            resources += Obstacle.SP.SectorObstacles[this.currentId].ResourceCosts[i].Amount.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("RESOURCE_" + ((int)Obstacle.SP.SectorObstacles[this.currentId].ResourceCosts[i].Resource));

            if (i + 2 == Obstacle.SP.SectorObstacles[this.currentId].ResourceCosts.Count)
            {
                resources += " " + Translation.SP.GetTranslation("AND") + " ";
            }
            else if (i + 1 < Obstacle.SP.SectorObstacles[this.currentId].ResourceCosts.Count)
            {
                resources += ", ";
            }
        }

        this.text = Translation.SP.GetTranslation("OBSTACLE_REMOVE_INFO");
        // The finished list replaces the ##Resources## token in the info text.
        this.text = this.text.Replace("##Resources##", resources);
        this.Info.text = this.text;
    }

    /// <summary>
    /// Called by OnClick event in unity editor.
    /// </summary>
    public void OnClickClosePopup()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }

    /// <summary>
    /// Called by OnClick event in unity editor.
    /// </summary>
    public void OnClickRemoveObstacle()
    {
        // The popup is closed first, so every outcome below starts from the inGame state. If a
        // request is already in progress, the click only closes the popup.
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);

        if (!NetworkController.SP.RequestInProgress)
        {
            ResourceCheck.ResourceCheckData checkData = ResourceCheck.SP.CheckResources(
                Obstacle.SP.SectorObstacles[this.currentId].CurrencyCosts, 
                Obstacle.SP.SectorObstacles[this.currentId].ResourceCosts);

            // When the check passes, the request is sent with false; RemoveObstacleWithCoins sends
            // the same id with true.
            if (!checkData.ResourceCheckFailed)
            {
                // remove
                NetworkFunctionsObstacle.SP.RemoveObstacleRequest(this.currentId, false);
            }
            else
            {
                // A coin shortfall takes priority: the popup shows the missing amount, its OK
                // button calls OpenPayment on this object by name, and the error sound plays.
                if (checkData.PopUpInfo.ContainsKey(GameResources.RessourceTyp.coins))
                {
                    // open pop up to buy coins
                    this.text = Translation.SP.GetTranslation("ERROR_CODE_87");
                    this.text = this.text.Replace(
                        "##Currency##", 
                        checkData.PopUpInfo[GameResources.RessourceTyp.coins].ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS"));
                    PopupManager.NewPopup(this.text, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));

                    // sound
                    SoundController.SP.PlaySound(SoundController.Clips.Error);
                }
                else
                {
                    // open pop up to buy resource
                    BuyResourcePopUp.SP.Init(checkData.PopUpInfo, Obstacle.SP.SectorObstacles[this.currentId].PriceResourcesLocked, BuyResourcePopUp.ActionStates.removeObstacle);
                    // Otherwise the resource popup gets the missing amounts and the removeObstacle
                    // action, and its menu state replaces the inGame state set above.
                    MenuController.SP.SwitchMenuState(MenuController.MenuStates.buyResource);
                }
            }
        }
    }

    /// <summary>
    /// Opens the payment.
    /// </summary>
    public void OpenPayment()
    {
        PaymentWindow.SP.Init();
    }

    /// <summary>
    /// Opens the resource shop.
    /// </summary>
    public void OpenResourceShop()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.shop);
        ShopWindow.SP.SetShopCategory(1, 0);
    }

    /// <summary>
    /// Remove with Coins.
    /// </summary>
    public void RemoveObstacleWithCoins()
    {
        // buy
        NetworkFunctionsObstacle.SP.RemoveObstacleRequest(this.currentId, true);
    }

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    private void Awake()
    {
        // The first instance to wake becomes SP; later ones leave it unchanged.
        if (SP == null)
        {
            SP = this;
        }
    }
}
