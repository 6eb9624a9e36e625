/*
 * Checks whether the player can pay a cost in coins and stored resources, and prices resources in
 * coins. Both CheckResources overloads compare each requested amount with current holdings, set
 * ResourceCheckFailed when any is short and record the missing amount per type in PopUpInfo, so a
 * caller can refuse the action and also show what is lacking. Coins come from the player data and
 * every other type from the storage's per-type Amount. GetResourceCoinsPrice turns an amount into
 * coins from per-type factors held by the storage.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

public class ResourceCheck : MonoBehaviour {
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static ResourceCheck SP;

	/// <summary>
	/// One cost line for the list overload: a resource type and how many units it needs.
	/// </summary>
	public struct ResourceCostsData{
		
		public GameResources.RessourceTyp Resource;
		public int Amount;
	}
	
	/// <summary>
	/// Only the fields checked below are tested, so a resource type not listed here is never
	/// checked by this overload. Equal amounts pass, because only a strictly greater need counts as
	/// short. Example: a cost of 50 coins with 30 held gives ResourceCheckFailed true and
	/// PopUpInfo[coins] = 20, while a resource that is fully covered adds no entry.
	/// </summary>
	public ResourceCheckData CheckResources(int coins, GameResources.Resources resources)
	{
		ResourceCheckData resourceCheckData;
		resourceCheckData = new ResourceCheckData();
		resourceCheckData.ResourceCheckFailed = false;
		
		// Always created, so an empty dictionary rather than null means nothing is missing.
		resourceCheckData.PopUpInfo = new Dictionary<GameResources.RessourceTyp, int>();
		
		
		// A coin shortfall is stored under the coins key, which is not a stored resource type.
		if (coins > Player.SP.CurrentPlayerData.Coins){
			resourceCheckData.ResourceCheckFailed = true;
			int amount = coins - Player.SP.CurrentPlayerData.Coins;
			resourceCheckData.PopUpInfo.Add(GameResources.RessourceTyp.coins,amount);
		}
		
		// Each block follows one pattern: compare the need with the stored Amount and record the
		// difference, which is always positive here.
		if (resources.Hydrogen > Storage.SP.StorageResources[GameResources.RessourceTyp.hydrogen].Amount){
			resourceCheckData.ResourceCheckFailed = true;
			int amount = resources.Hydrogen - Storage.SP.StorageResources[GameResources.RessourceTyp.hydrogen].Amount;
			resourceCheckData.PopUpInfo.Add(GameResources.RessourceTyp.hydrogen,amount);
		}
		
		if (resources.Oil > Storage.SP.StorageResources[GameResources.RessourceTyp.oil].Amount){
			resourceCheckData.ResourceCheckFailed = true;
			int amount = resources.Oil - Storage.SP.StorageResources[GameResources.RessourceTyp.oil].Amount;
			resourceCheckData.PopUpInfo.Add(GameResources.RessourceTyp.oil,amount);
		}
		
		if (resources.Mineral > Storage.SP.StorageResources[GameResources.RessourceTyp.mineral].Amount){
			resourceCheckData.ResourceCheckFailed = true;
			int amount = resources.Mineral - Storage.SP.StorageResources[GameResources.RessourceTyp.mineral].Amount;
			resourceCheckData.PopUpInfo.Add(GameResources.RessourceTyp.mineral,amount);
		}
		
		if (resources.Water > Storage.SP.StorageResources[GameResources.RessourceTyp.water].Amount){
			resourceCheckData.ResourceCheckFailed = true;
			int amount = resources.Water - Storage.SP.StorageResources[GameResources.RessourceTyp.water].Amount;
			resourceCheckData.PopUpInfo.Add(GameResources.RessourceTyp.water,amount);
		}
		
		if (resources.IronOre > Storage.SP.StorageResources[GameResources.RessourceTyp.ironOre].Amount){
			resourceCheckData.ResourceCheckFailed = true;
			int amount = resources.IronOre - Storage.SP.StorageResources[GameResources.RessourceTyp.ironOre].Amount;
			resourceCheckData.PopUpInfo.Add(GameResources.RessourceTyp.ironOre,amount);
		}
		
		if (resources.Algae > Storage.SP.StorageResources[GameResources.RessourceTyp.algae].Amount){
			resourceCheckData.ResourceCheckFailed = true;
			int amount = resources.Algae - Storage.SP.StorageResources[GameResources.RessourceTyp.algae].Amount;
			resourceCheckData.PopUpInfo.Add(GameResources.RessourceTyp.algae,amount);
		}
		
		if (resources.ProteinPowder > Storage.SP.StorageResources[GameResources.RessourceTyp.proteinPowder].Amount){
			resourceCheckData.ResourceCheckFailed = true;
			int amount = resources.ProteinPowder - Storage.SP.StorageResources[GameResources.RessourceTyp.proteinPowder].Amount;
			resourceCheckData.PopUpInfo.Add(GameResources.RessourceTyp.proteinPowder,amount);
		}
		
		if (resources.Fuel > Storage.SP.StorageResources[GameResources.RessourceTyp.fuel].Amount){
			resourceCheckData.ResourceCheckFailed = true;
			int amount = resources.Fuel - Storage.SP.StorageResources[GameResources.RessourceTyp.fuel].Amount;
			resourceCheckData.PopUpInfo.Add(GameResources.RessourceTyp.fuel,amount);
		}
		
		if (resources.Crystal > Storage.SP.StorageResources[GameResources.RessourceTyp.crystal].Amount){
			resourceCheckData.ResourceCheckFailed = true;
			int amount = resources.Crystal - Storage.SP.StorageResources[GameResources.RessourceTyp.crystal].Amount;
			resourceCheckData.PopUpInfo.Add(GameResources.RessourceTyp.crystal,amount);
		}
		
		if (resources.EnergyDrink > Storage.SP.StorageResources[GameResources.RessourceTyp.energyDrink].Amount){
			resourceCheckData.ResourceCheckFailed = true;
			int amount = resources.EnergyDrink - Storage.SP.StorageResources[GameResources.RessourceTyp.energyDrink].Amount;
			resourceCheckData.PopUpInfo.Add(GameResources.RessourceTyp.energyDrink,amount);
		}
		
		if (resources.Ammo > Storage.SP.StorageResources[GameResources.RessourceTyp.ammo].Amount){
			resourceCheckData.ResourceCheckFailed = true;
			int amount = resources.Ammo - Storage.SP.StorageResources[GameResources.RessourceTyp.ammo].Amount;
			resourceCheckData.PopUpInfo.Add(GameResources.RessourceTyp.ammo,amount);
		}
		
		if (resources.Gas > Storage.SP.StorageResources[GameResources.RessourceTyp.gas].Amount){
			resourceCheckData.ResourceCheckFailed = true;
			int amount = resources.Gas - Storage.SP.StorageResources[GameResources.RessourceTyp.gas].Amount;
			resourceCheckData.PopUpInfo.Add(GameResources.RessourceTyp.gas, amount);
		}
		
		return resourceCheckData;
	}

	/// <summary>
	/// Result of a check; PopUpInfo maps each short type, coins included, to how many units are
	/// missing.
	/// </summary>
	public struct ResourceCheckData{
		
		public bool ResourceCheckFailed;
		public Dictionary<GameResources.RessourceTyp,int> PopUpInfo;
	}

	/// <summary>
	/// Same check driven by a caller's list, so any resource type can be included. Each type should
	/// appear at most once, because if two entries of one type both fall short, Dictionary.Add
	/// throws on the repeated key. Shortfalls are judged per entry and never summed across entries.
	/// </summary>
	public ResourceCheckData CheckResources(int coins, List<ResourceCostsData> resourceCostsData){
		ResourceCheckData resourceCheckData;
		resourceCheckData = new ResourceCheckData();
		resourceCheckData.ResourceCheckFailed = false;
		
		resourceCheckData.PopUpInfo = new Dictionary<GameResources.RessourceTyp, int>();
		
		if (coins > Player.SP.CurrentPlayerData.Coins){
			resourceCheckData.ResourceCheckFailed = true;
			int amount = coins - Player.SP.CurrentPlayerData.Coins;
			resourceCheckData.PopUpInfo.Add(GameResources.RessourceTyp.coins,amount);
		}
		
		for (int i = 0; i < resourceCostsData.Count; i++) {
			
			// Written from the storage side but the same test as the fixed overload: short only
			// when holdings are strictly below the need.
			if (Storage.SP.StorageResources [resourceCostsData [i].Resource].Amount < resourceCostsData [i].Amount) {
				resourceCheckData.ResourceCheckFailed = true;
				int amount = resourceCostsData [i].Amount - Storage.SP.StorageResources [resourceCostsData [i].Resource].Amount;
				resourceCheckData.PopUpInfo.Add (resourceCostsData [i].Resource, amount);
			}
		}
		
		return resourceCheckData;
	}
	
	/// <summary>
	/// Raises amount to the type's locked factor, subtracts its minus factor, rounds up and never
	/// returns less than 1. Example: amount 4, factor 1.5, minus 2 gives 8 - 2 = 6 coins; amount 1
	/// with minus 2 gives -1, which becomes 1.
	/// </summary>
	public int GetResourceCoinsPrice(GameResources.RessourceTyp resource, int amount){
		float lockedRessourcePrice = Mathf.Pow(amount,Storage.SP.ResourceLockedFactor[resource]) - Storage.SP.ResourceLockedMinusFactor[resource];
		return Mathf.Max(1,Mathf.CeilToInt(lockedRessourcePrice));
	}
	
	/// <summary>
	/// Only the first instance to wake claims SP; any later instance still exists but cannot be
	/// reached through SP.
	/// </summary>
	void Awake () {
		if (SP == null)
		{
			SP = this;
		}
	}
}
