using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class for payment packages for real money.
/// </summary>
///

public class PaymentPackages : MonoBehaviour
{
    #region Structs

    /// <summary>
    /// The data structure for payment item definitions
    /// </summary>
    public struct PaymentItemData
    {
        /// <summary>
        /// Amount of items, to get when purchased.
        /// </summary>
        public int Amount;
        /// <summary>
        /// Id of the item to purchase.
        /// </summary>
        public int Id;
        /// <summary>
        /// Type of the item to purchase.
        /// </summary>
        public PaymentItemType Type;
    }

    /// <summary>
    /// Payment Item Type.
    /// </summary>
    public enum PaymentItemType
    {
        /// <summary>
        /// Type is none.
        /// </summary>
        none,
        /// <summary>
        /// Type is spell.
        /// </summary>
        spell
    }

    /// <summary>
    /// An entry for item which players can buy with real money.
    /// </summary>
    public struct PaymentPackageData
    {
        /// <summary>
        /// The bonus, when bought in higher volume.
        /// </summary>
        public int Bonus;
        /// <summary>
        /// Amounts of Coins the item contains.
        /// </summary>
        public int Coins;
        /// <summary>
        /// URL to the Icon, that should be displayed on the system sided purchase page.
        /// </summary>
        public string Icon;
        /// <summary>
        /// Package internal Identifier, that's given by backend to identify the item and allows localisation of texts and content.
        /// </summary>
        public string Id;
        /// <summary>
        /// Flag to identify as best price.
        /// </summary>
        public bool IsBestPrice;
    }

    /// <summary>
    /// The sale package, that offers to buy things for much less.
    /// </summary>
    public struct StarterPackageData
    {
        /// <summary>
        /// Amount of coins the package contains.
        /// </summary>
        public int Coins;
        /// <summary>
        /// Package internal Identifier, that's given by backend to identify the item and allows localisation of texts and content.
        /// </summary>
        public string Ident;
        /// <summary>
        /// List of items, the package contains..
        /// </summary>
        public List<StarterPackageItemData> Items;
    }

    /// <summary>
    /// An item that can be bought by the sale package.
    /// </summary>
    public struct StarterPackageItemData
    {
        /// <summary>
        /// The number of items.
        /// </summary>
        public int Amount;
        /// <summary>
        /// Identifier of the unit.
        /// </summary>
        public int Id;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Dictionary with all payment packages.
    /// </summary>
    public Dictionary<string, PaymentPackageData> Packages { get; set; }

    /// <summary>
    /// List of all payment items.
    /// </summary>
    public Dictionary<int, PaymentItemData> PaymentItem { get; set; }

    /// <summary>
    /// The StarterPackage data structure.
    /// </summary>
    public StarterPackageData StarterPackage { get; set; }

    /// <summary>
    /// The store identifier for the sale package.
    /// </summary>
    public string StarterPackageIdent { get; set; }

    /// <summary>
    /// Question if the PaymentItem is a spell.
    /// </summary>
    public bool PaymentItemIsSpell { get; set; }

    /// <summary>
    /// Singleton of PaymentPackages class.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static PaymentPackages SP;

    #endregion

    #region Functions

    /// <summary>
    /// Sets the instance of the Singleton.
    /// </summary>
    private void Awake()
    {
        // The first instance becomes SP; later instances still fill their own fields below.
        if (SP == null)
        {
            SP = this;
        }

        // Both lookups start empty, so store screens find no packages until they are filled.
        this.PaymentItem = new Dictionary<int, PaymentItemData>();
        this.Packages = new Dictionary<string, PaymentPackageData>();
        // A default struct: Coins 0, and a null Ident and Items list until real data is set.
        this.StarterPackage = new StarterPackageData();
        // The store product identifier for the starter package, fixed at start-up.
        StarterPackageIdent = "com.alvario.spacebash.starterpack_02";
    }

    #endregion
}
