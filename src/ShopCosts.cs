/*
 * Shows one resource cost line in the shop; clicking it opens either a matching building's
 * overview or the shop for that resource. SetPriceData must run first, because it stores the
 * resource type that OnClickOpenShop searches for; until then the category is 0.
 */
using UnityEngine;
using System.Diagnostics.CodeAnalysis;

public class ShopCosts : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Price;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Icon;

    private int shopCategory = 0;

    /// <summary>
    /// Does nothing during the tutorial, during an active fight, or in a sector the player does not
    /// own.
    /// </summary>
    public void OnClickOpenShop()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            string buildingKey = string.Empty;

            if (this.shopCategory > -1)
            {
                if (!Fight.SP.FightInformation.Active)
                {
                    if (Sector.SP.CurrentSector.IsOwner)
                    {
                        // Takes the first resource or production building in Normal state whose
                        // storage holds this resource; the loop stops at the first match.
                        foreach (System.Collections.Generic.KeyValuePair<string, Building.BuildingData> entry in Building.SP.SectorBuildings)
                        {
                            if (entry.Value.Type == Building.BuildingTypes.resource || entry.Value.Type == Building.BuildingTypes.production)
                            {
                                if (entry.Value.State == Building.BuildingStates.Normal)
                                {
                                    if (entry.Value.Storage.Resource == (GameResources.RessourceTyp)this.shopCategory)
                                    {
                                        buildingKey = entry.Key;
                                        break;
                                    }
                                }
                            }
                        }

                        // With no matching building, the shop opens on category 1 filtered to this
                        // resource. Otherwise the menu switches first, and then the overview is
                        // initialised with that building.
                        if (buildingKey.Length == 0)
                        {
                            ShopWindow.SP.SetShopCategory(1, this.shopCategory);
                            MenuController.SP.SwitchMenuState(MenuController.MenuStates.shop);
                        }
                        else
                        {
                            MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
                            BuildingOverviewWindow.SP.Init(Building.SP.SectorBuildings[buildingKey].Building);
                        }
                    }
                }
            }
        }
    }
    
    public void SetPriceData(GameResources.RessourceTyp id, int amount, int storageAmount, string iconName)
    {
        this.shopCategory = (int)id;

        // The colour compares the cost with the amount in Storage.SP: red when the cost cannot be
        // paid, green when it can, and white when the resource has no storage entry.
        if (Storage.SP.StorageResources.ContainsKey(id))
        {
            if (amount > Storage.SP.StorageResources[id].Amount)
            {
                this.Price.color = Color.red;
            }
            else
            {
                this.Price.color = Color.green;
            }
        }
        else
        {
            this.Price.color = Color.white;
        }

        // The text shows the storageAmount argument capped at the cost, over the cost. For a cost
        // of 1500, a storage of 2000 gives 1,500 / 1,500 and a storage of 800 gives 800 / 1,500,
        // with separators taken from Player.SP.Culture_Info.
        if (storageAmount > amount)
        {
            this.Price.text = amount.ToString("n0", Player.SP.Culture_Info) + " / " + amount.ToString("n0", Player.SP.Culture_Info);
        }
        else
        {
            this.Price.text = storageAmount.ToString("n0", Player.SP.Culture_Info) + " / " + amount.ToString("n0", Player.SP.Culture_Info);
        }
        
        this.Icon.spriteName = iconName;
    }
}
