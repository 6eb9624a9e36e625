/*
 * Lets the player turn part of one stored resource into XP. Init binds the window to a resource
 * and resets the slider. Dragging the trade bar recomputes the amount and the XP preview, and the
 * trade button sends that amount to the shop's exchange request. Texts come from translation
 * templates whose ##Amount##, ##Resource## and ##XpAmount## placeholders are filled with values
 * formatted in the player's culture. Awake publishes the instance through SP, which other windows
 * use to call Init.
 */
#pragma warning disable 1591

using System.Diagnostics.CodeAnalysis;
using UnityEngine;

[SuppressMessage("StyleCop.CSharp.MaintainabilityRules",
    "SA1401:FieldsMustBePrivate",
    Justification = "Reviewed.")]

public class ResourceTrade : MonoBehaviour
    {
        //Properties
        #region Instance

        /// <summary>
        /// the static ResourceTrade instance
        /// </summary>
        public static ResourceTrade SP;
        #endregion

        #region IconSummary
        public UISprite ResourceIcon;
        #endregion

        #region StorageSummary
        public UILabel ResourceStorageAmount;
        #endregion

        #region TradeSummary
        public UISprite TradeBar;
        public UILabel TradeHeadline;
        public UILabel TradeInfo;
        #endregion

        //Local Values
        private int currentTradeCount;
        /// <summary>
        /// XP preview for currentTradeCount, recomputed on each drag and used here only for
        /// display.
        /// </summary>
        private int currrentXP;
        /// <summary>
        /// Key into Storage.SP.StorageResources, set by Init and read by every other method, so
        /// Init must run before the bar is dragged or a trade is sent.
        /// </summary>
        private GameResources.RessourceTyp resourceId;
        private string labelText = string.Empty;

        //Functions
        #region ClickAction
        /// <summary>
        /// Inits this ResourceTrade with the specified resource.
        /// </summary>
        /// <param name="id">The resource.</param>
        public void Init(GameResources.RessourceTyp id)
        {
            resourceId = id;
            currentTradeCount = 0;
            // Resetting the bar together with the count keeps the slider and the stored count in
            // step, so a reopened window starts from zero.
            TradeBar.GetComponent<UIProgressBar>().value = 0f;
            UpdateInfo();
        }

        /// <summary>
        /// Raises the click trade event.
        /// </summary>
        public void OnClickTrade()
        {
            // The click is ignored while another network request runs, so a second exchange is not
            // sent before the first one answers.
            if (!NetworkController.SP.RequestInProgress)
            {
                if (currentTradeCount > 0)
                {
                    NetworkFunctionsShop.SP.ExchangeResourcesRequest((int)resourceId, currentTradeCount);
                }
                else
                {
                    // With a zero amount there is nothing to trade, so the button closes the
                    // window instead.
                    OnClickCloseWindow();
                }
            }
        }

        /// <summary>
        /// Raises the click close window event.
        /// </summary>
        public void OnClickCloseWindow()
        {
            // The storage overview rebuilds its rows before the menu switches back.
            StorageOverview.SP.Init();
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
        }
        #endregion

        #region ProgressBar
        /// <summary>
        /// Processes progress bar dragging event
        /// </summary>
        public void OnDragChanceTradeParameters()
        {
            //Calculate percent
            float percent = TradeBar.GetComponent<UIProgressBar>().value * 100;
            // The bar value (0 to 1) becomes a share of the stored amount, rounded to whole units;
            // e.g. 0.25 with 1,000 stored gives 25 percent, so 250 units, and a full bar trades
            // everything.
            currentTradeCount = Mathf.RoundToInt((percent * Storage.SP.StorageResources[resourceId].Amount) / 100);
            // XP is rounded down, so fractions are dropped; with an Exchange of 0.5, both 250 and
            // 251 units give 125 XP.
            currrentXP = Mathf.FloorToInt(currentTradeCount * Storage.SP.StorageResources[resourceId].Exchange);

            //Print it
            labelText = Translation.SP.GetTranslation("TRADE_INFORMATION");
            labelText = labelText.Replace("##Amount##", currentTradeCount.ToString("n0", Player.SP.Culture_Info));
            labelText = labelText.Replace("##Resource##", Translation.SP.GetTranslation("RESOURCE_" + (int)resourceId));
            labelText = labelText.Replace("##XpAmount##", currrentXP.ToString("n0", Player.SP.Culture_Info));
            TradeInfo.text = labelText;
        }
        #endregion

        /// <summary>
        /// Updates the information.
        /// </summary>
        public void UpdateInfo()
        {
            //Icon
            ResourceIcon.spriteName = "ressourceIcon_" + (int)resourceId;
            //Storage
            labelText = Translation.SP.GetTranslation("TRADE_STORAGE_HEADLINE");
            labelText = labelText.Replace("##Resource##", Translation.SP.GetTranslation("RESOURCE_" + (int)resourceId));
            TradeHeadline.text = labelText;
            labelText = Translation.SP.GetTranslation("TRADE_STORAGE");
            labelText = labelText.Replace("##Amount##", Storage.SP.StorageResources[resourceId].Amount.ToString("n0", Player.SP.Culture_Info));
            ResourceStorageAmount.text = labelText;

            //Trade
            labelText = Translation.SP.GetTranslation("TRADE_INFORMATION");
            // The preview starts at zero units and zero XP, matching the reset bar.
            labelText = labelText.Replace("##Amount##", "0");
            labelText = labelText.Replace("##Resource##", Translation.SP.GetTranslation("RESOURCE_" + (int)resourceId));
            labelText = labelText.Replace("##XpAmount##", "0");
            TradeInfo.text = labelText;
            TradeBar.GetComponent<UIProgressBar>().value = currentTradeCount / 100;
            currentTradeCount = Mathf.RoundToInt((TradeBar.GetComponent<UIProgressBar>().value * 100 * Storage.SP.StorageResources[resourceId].Amount) / 100);
        }

        /// <summary>
        /// Awake this instance.
        /// </summary>
        private void Awake()
        {
            // Only the first instance to wake becomes SP.
            if (SP == null)
            {
                SP = this;
            }
        }
    }
