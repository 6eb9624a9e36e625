#pragma warning disable 1591

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using UnityEngine;

/// <summary>
/// Payment item managed for the payment window.
/// </summary>
public class PaymentItem : MonoBehaviour
{
    /// <summary>Label for the amount of coins</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Amount;

    /// <summary>Game object containing the item and its informations</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject BonusItem;

    /// <summary>Label for the item amount</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel BonusItemAmount;

    /// <summary>Sprite for the item icon</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite BonusItemIcon;

    /// <summary>Game object indicating a discount</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Discount;

    /// <summary>Game object indicating the discount amount</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel DiscountAmount;

    /// <summary>Sprite for the item icon</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Icon;

    /// <summary>Label for the name of the package</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel PackageName;

    /// <summary>Label for the price of this package.</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Price;

    /// <summary>Identifier of this package</summary>
    private string ident = string.Empty;

    /// <summary>
    /// Buys a package.
    /// </summary>
    public void BuyPackage()
    {
        // No purchase is started in the editor or against a non-live server; a warning pop-up is
        // shown instead.
        if (Application.isEditor || Player.SP.IsLiveServer == false)
        {
            PopupManager.NewPopup("Kein Payment auf dem DEV Server", Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
            return;
        }

        // ident not empty
        if (this.ident.Length > 0)
        {
            // ident stays empty until SetData runs, so an uninitialised item ignores the click.
            PaymentController.SP.Purchase(this.ident);
        }
    }

    /// <summary>
    /// Sets the window data.
    /// </summary>
    /// <param Name="index">Index of the given item. 0 number of store contents-1 .</param>
    /// <param Name="paymentItemId">PaymentItem id.</param>
    public void SetData(int index, int paymentItemId)
    {
        // store info
        this.ident = PaymentController.SP.StoreController.products.all[index].definition.id;
        // index refers to the store's product array, not to the sorted order on screen.
        this.PackageName.text = PaymentController.SP.StoreController.products.all[index].metadata.localizedTitle;

        // amount
        this.Amount.text = (PaymentPackages.SP.Packages[this.ident].Coins + PaymentPackages.SP.Packages[this.ident].Bonus).ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS");

        // price
        this.Price.text = PaymentController.SP.StoreController.products.all[index].metadata.localizedPrice.ToString("f2") + " " + PaymentController.SP.StoreController.products.all[index].metadata.isoCurrencyCode + "*";

        // icon
        this.Icon.spriteName = "payment_" + PaymentPackages.SP.Packages[this.ident].Icon;

        // calc discount in percent
        int discountAmount = Mathf.CeilToInt(((float)PaymentPackages.SP.Packages[this.ident].Bonus / (float)PaymentPackages.SP.Packages[this.ident].Coins) * 100);

        if (discountAmount > 0)
        {
            this.DiscountAmount.text = discountAmount.ToString("n0", Player.SP.Culture_Info) + "%";
            this.Discount.SetActive(true);
        }
        else
        {
            this.Discount.SetActive(false);
        }

        // if bonus item available than change layout
        if (PaymentPackages.SP.PaymentItem[paymentItemId].Amount > 0)
        {
            // With a bonus item the coin amount moves up from -75 to -55 to make room for the
            // bonus row.
            this.Amount.gameObject.transform.localPosition = new Vector3(0, -55, 0);
            this.BonusItem.SetActive(true);

            // bonus item type
            switch (PaymentPackages.SP.PaymentItem[paymentItemId].Type)
            {
                // Only spells are handled; other types show the bonus row with whatever text and
                // icon were left from before.
                case PaymentPackages.PaymentItemType.spell:
                    this.BonusItemAmount.text = "+" + PaymentPackages.SP.PaymentItem[paymentItemId].Amount.ToString("n0", Player.SP.Culture_Info) + "x " + Translation.SP.GetTranslation("SPELL_" + PaymentPackages.SP.PaymentItem[paymentItemId].Id);
                    this.BonusItemIcon.spriteName = "Spell_" + PaymentPackages.SP.PaymentItem[paymentItemId].Id;
                    break;
            }
        }
        else
        {
            this.Amount.gameObject.transform.localPosition = new Vector3(0, -75, 0);
            this.BonusItem.SetActive(false);
        }
    }
}

/// <summary>
/// Payment window.
/// </summary>
public class PaymentWindow : MonoBehaviour
{
    /// <summary>Singleton for easy access</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static PaymentWindow SP;

    /// <summary>Game object for payment pakcages containing a payment item component and necessary infos</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Package;

    /// <summary>Grid containing the payment packages</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform PackageGrid;

    /// <summary>Scrollbar to indicate the scroll position</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Scrollbar;

    /// <summary>Scroll view containing the packages and gui scripts</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Scrollview;

    /// <summary>Game object containing the window back ground, for animation</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject WindowBG;

    /// <summary>Game object containing the loading animation</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Loader;

    /// <summary>Game object for the enclosing content</summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Content;

    /// <summary>List of generated payment items to destroy before regeneration</summary>
    private List<GameObject> paymentItems = new List<GameObject>();

    /// <summary>
    /// PaymentData class
    /// </summary>
    public class PaymentData
    {
        /// <summary>
        /// Gets or sets the Amount
        /// </summary>
        public int Amount { get; set; }

        /// <summary>
        /// Gets or sets the Id
        /// </summary>
        public int Id { get; set; }
    }

    /// <summary>
    /// Inits the window.
    /// </summary>
    public void Init()
    {
        // show loading
        this.Loader.SetActive(true);
        // Content stays hidden behind the loader until UpdateContent has built the package list.
        this.Content.SetActive(false);

        // show window
        this.WindowBG.GetComponent<PopUpAnimation>().StartAnimation();

        // set menu state
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.payment);

        // generate content
        this.UpdateContent();
    }

    /// <summary>
    /// OnClick event for the close Window button.
    /// </summary>
    public void OnClickCloseWindow()
    {
        PaymentController.SP.Close();

        // switch to in game menu
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }

    /// <summary>
    /// Updates the window content.
    /// Creates package for every IAP package available.
    /// </summary>
    public void UpdateContent()
    {
        // hide scrollbar
        this.Scrollbar.gameObject.SetActive(false);

        // destroy old items
        for (int i = 0; i < this.paymentItems.Count; i++)
        {
            // Destroy runs at the end of the frame, so the old objects still sit under the grid
            // when the new ones are added; the later reposition sorts out the layout.
            Destroy(this.paymentItems[i]);
        }

        // clear list
        this.paymentItems.Clear();

        // list for store product ids
        List<PaymentData> producs = new List<PaymentData>();

        // collect products with their amount of coins
        for (int j = 0; j < PaymentController.SP.StoreController.products.all.Length; j++)
        {
            // don't use starter pack
            if (PaymentController.SP.StoreController.products.all[j].definition.id == PaymentPackages.SP.StarterPackageIdent)
            {
                // The starter pack is left out of this list, so positions after it are fewer than
                // the store's product count.
                continue;
            }

            PaymentData item = new PaymentData();
            item.Id = j;
            // Throws KeyNotFoundException if a store product id has no entry in Packages.
            item.Amount = PaymentPackages.SP.Packages[PaymentController.SP.StoreController.products.all[j].definition.id].Coins;

            // add
            producs.Add(item);
        }

        // sort according to the amount of coins
        producs.Sort(new CoinsComparer());

        // After the sort, j = 0 is the largest package, and it receives PaymentItem index Count -
        // 1; the smallest receives index 0.
        for (int j = 0; j < producs.Count; j++)
        {
            // instantiate game object
            GameObject packageObject = Instantiate(this.Package, new Vector3(), new Quaternion()) as GameObject;
            packageObject.transform.parent = this.PackageGrid;
            packageObject.transform.localScale = new Vector3(1, 1, 1);
            packageObject.name = "package_" + producs[j].Id;

            // set data
            packageObject.GetComponent<PaymentItem>().SetData(producs[j].Id, producs.Count - 1 - j);

            // add to list
            this.paymentItems.Add(packageObject);
        }

        // reposition grid
        this.PackageGrid.GetComponent<UIGrid>().repositionNow = true;

        // update scrollbar
        this.StartCoroutine(this.SetupScrollbar());

        // The check means the loader is hidden only on the first build; later calls leave the
        // visible content as it is.
        if (!this.Content.activeSelf)
        {
            this.Content.SetActive(true);
            this.Loader.SetActive(false);
        }
    }

    /// <summary>
    /// Awakes this instance.
    /// </summary>
    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }

    /// <summary>
    /// CoinsComparer Class for sorting by highets amount of coins
    /// </summary>
    private class CoinsComparer : IComparer<PaymentData>
    {
        /// <summary>
        /// Compare the given data.
        /// </summary>
        /// <param Name="a">Dataset a.</param>
        /// <param Name="b">Dataset b.</param>
        /// <returns>Compare result.</returns>
        public int Compare(PaymentData a, PaymentData b)
        {
            if (a == null)
            {
                // A null is treated as greater, so it sorts ahead of real data in this descending
                // order.
                return -1;
            }

            if (b == null)
            {
                return 1;
            }

            // Inverted results give a descending order: the most coins come first. Ties keep no
            // fixed order, because List.Sort is not stable.
            if (a.Amount > b.Amount)
            { 
                return -1; 
            }

            if (a.Amount < b.Amount)
            {
                return 1;
            }

            return 0;
        }
    }

    /// <summary>
    /// Delayed scrollbar setup for answer delay.
    /// </summary>
    /// <returns>IEnumerator class.</returns>
    private IEnumerator SetupScrollbar()
    {
        // wait 3 frames
        int i = 0;
        // Waits three frames so UIGrid has repositioned the new packages before the scrollbar
        // reads their bounds.
        while (i < 3)
        {
            yield return new WaitForEndOfFrame();
            i++;
        }

        // set scrollview position, to show scrollbar
        this.Scrollview.transform.localPosition = new Vector3(-235, this.Scrollview.transform.localPosition.y, this.Scrollview.transform.localPosition.z);
        // The panel is shifted by -235 and the clip offset by +235, so the visible area stays
        // where it is while the scroll view is reset.
        this.Scrollview.GetComponent<UIPanel>().clipOffset = new Vector2(235, this.Scrollview.GetComponent<UIPanel>().clipOffset.y);

        // show scrollbar
        Scrollbar.gameObject.SetActive(true);
        this.Scrollview.GetComponent<UIScrollView>().UpdateScrollbars();
    }
}
