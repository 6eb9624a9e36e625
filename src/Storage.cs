/*
 * Keeps storage totals together with per-resource data keyed by GameResources.RessourceTyp. For
 * each resource it holds the stored amount and exchange value, a float factor and an int value.
 * Awake creates the three dictionaries empty, and CurrentAmount and MaxAmount stay 0 until other
 * code sets them.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class Storage : MonoBehaviour 
{
	[SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static Storage SP;

	public int CurrentAmount { get; set; }

	public int MaxAmount { get; set; }

	public Dictionary<GameResources.RessourceTyp, Storage.StorageData> StorageResources { get; set; }

	public Dictionary<GameResources.RessourceTyp, float> ResourceLockedFactor { get; set; }

	public Dictionary<GameResources.RessourceTyp, int> ResourceLockedMinusFactor { get; set; }

	/// <summary>
	/// The first instance becomes SP, but every instance creates its own empty dictionaries.
	/// </summary>
	private void Awake()  
	{
		if (Storage.SP == null)
		{
			Storage.SP = this;
		}
		this.StorageResources = new Dictionary<GameResources.RessourceTyp, Storage.StorageData>();
		this.ResourceLockedFactor = new Dictionary<GameResources.RessourceTyp, float>();
		this.ResourceLockedMinusFactor = new Dictionary<GameResources.RessourceTyp, int>();	
	}

	public struct StorageData
	{
		public int Amount;

		public float Exchange;

		public GameResources.RessourceTyp Id;
	}
}
