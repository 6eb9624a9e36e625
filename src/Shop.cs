/*
 * Holds shop catalog data that other code fills in. Building, resource and shield offers sit in
 * int-keyed dictionaries, avatar offers sit in a list, and unlocked items sit in a map from int to
 * a list of ints. Awake only creates these collections empty and sets NextWallPrice to 0, so reads
 * made before loading find nothing instead of hitting null.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class Shop : MonoBehaviour
{
	[SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static Shop SP;

	public List<Shop.ShopAvatarData> ShopAvatarEntries { get; set; }

	public Dictionary<int, Shop.ShopBuildingData> ShopBuildingEntries { get; set; }

	public Dictionary<int, Shop.ShopResourcesData> ShopResourceEntries { get; set; }

	public Dictionary<int, Shop.ShopShieldData> ShopShieldEntries { get; set; }

	public Dictionary<int, List<int>> UnlockedItems { get; set; }

	public int NextWallPrice { get; set; }

	/// <summary>
	/// The first instance becomes SP, but every instance creates its own empty collections.
	/// </summary>
	private void Awake()
	{
		if (Shop.SP == null)
		{
			Shop.SP = this;
		}
		this.ShopBuildingEntries = new Dictionary<int, Shop.ShopBuildingData>();
		this.ShopResourceEntries = new Dictionary<int, Shop.ShopResourcesData>();
		this.ShopShieldEntries = new Dictionary<int, Shop.ShopShieldData>();
		this.ShopAvatarEntries = new List<Shop.ShopAvatarData>();
		this.UnlockedItems = new Dictionary<int, List<int>>();
		this.NextWallPrice = 0;
	}

	/// <summary>
	/// ShopBuildingData entries carry one of these values in their Category field.
	/// </summary>
	public enum ShopBuildingCategory
	{
		unitProduction,
		resources,
		production,
		defense,
		special
	}

	public struct ShopAvatarData
	{
		public int CostsCoins;
		public int Id;
		public bool Unlocked;
	}

	/// <summary>
	/// Input lists the resource costs as ResourceCheck.ResourceCostsData entries, and Defense holds
	/// a Building.DefenseData value.
	/// </summary>
	public struct ShopBuildingData
	{
		public Building.DefenseData Defense;
		public int Hitpoints;
		public bool AttackTypeAir;
		public bool AttackTypeGround;
		public List<ResourceCheck.ResourceCostsData> Input;
		public Shop.ShopBuildingCategory Category;
		public int CurrentAmount;
		public int Duration;
		public int Health;
		public int Height;
		public int Id;
		public int MaxAmount;
		public int Model;
		public string Name;
		public int PriceCoins;
		public int PriceResourcesLocked;
		public int RequiredLevel;
		public int RequiredWorkers;
		public GameResources.Resources Resources;
		public int Type;
		public int ResourceID;
		public int Width;
		public bool IsNotAllowedInSector;
		public bool MaximumOverAllIsReached;
		public bool MaximumInSectorIsReached;
		public int NextLevelUnlock;
	}

	/// <summary>
	/// Resources is a single GameResources.RessourceTyp, unlike ShopBuildingData, which holds a
	/// GameResources.Resources value.
	/// </summary>
	public struct ShopResourcesData
	{
		public int Amount;
		public int Discount;
		public int Id;
		public int PriceCoins;
		public GameResources.RessourceTyp Resources;
	}

	public struct ShopShieldData
	{
		public int Discount;
		public int Duration;
		public int Id;
		public string Name;
		public int PriceCoins;
	}
}
