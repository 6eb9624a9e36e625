/*
 * Saves and restores Shop.SP.UnlockedItems, a map from category to item ids, as a JSON array of
 * objects under the "Shop" key of PlayerPrefStorage. GetShopUnlockItemsData replaces the in-memory
 * map with the stored data, and SetShopUnlockItemsData writes the whole map back.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using UnityEngine;

public class UnlockedItemsController : MonoBehaviour
{
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static UnlockedItemsController SP;
		
    public void GetShopUnlockItemsData()
    {
		// Clears the map first, so an empty stored value leaves no unlocked items.
		Shop.SP.UnlockedItems.Clear();
		if (PlayerPrefStorage.SP.GetData("Shop").Length > 0)
		{
			JsonArray jsonUnlockedItems = Json.Decode(PlayerPrefStorage.SP.GetData("Shop")).ToArray();
			for (int i = 0; i < jsonUnlockedItems.Count; i++)
			{
				JsonObject dataItem = (JsonObject)jsonUnlockedItems[i];
				if (!Shop.SP.UnlockedItems.ContainsKey((int)dataItem.GetInt("category")))
				{
					Shop.SP.UnlockedItems.Add((int)dataItem.GetInt("category"), new List<int>());
				}
				// Duplicate ids within a category are kept, not merged.
				Shop.SP.UnlockedItems[(int)dataItem.GetInt("category")].Add((int)dataItem.GetInt("id"));
			}
		}
    }

    public void SetShopUnlockItemsData()
    {
		JsonArray saveData = new JsonArray();
		// Flattens the map into one object per id. For example, {1: [5, 7]} becomes
		// [{"category":1,"id":5},{"category":1,"id":7}].
		foreach (KeyValuePair<int, List<int>> unlockedItems in Shop.SP.UnlockedItems)
		{
			for (int i = 0; i < unlockedItems.Value.Count; i++)
			{
				JsonObject dataItem = new JsonObject();
				dataItem.Add("category", unlockedItems.Key);
				dataItem.Add("id", unlockedItems.Value[i]);
				saveData.Add(dataItem);
			}
		}
        PlayerPrefStorage.SP.SaveData("Shop", Json.Encode(saveData));
    }	

    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }
}
