using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using UnityEngine;

/// <summary>
/// Handles all the fighting spells network communication.
/// </summary>
public class NetworkFunctionsFightingSpells : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static NetworkFunctionsFightingSpells SP;

    private int buySpellAmount;

    private int buySpellType;

    /// <summary>
    /// Gets or sets the spells the enemy is going to fight with.
    /// Type and level of the spells are the key and value.
    /// </summary>
    public Dictionary<int, int> CurrentPlacedSpells { get; set; }

    /// <summary>
    /// Handles the buy of a package of a certain fighting spell.
    /// </summary>
    /// <param name="type">The type of the spell to be bought.</param>
    /// <param name="package">The package id.</param>
    /// <param name="amount">The amount of spells in the package.</param>
    public void BuySpellPackageRequest(int type, int package, int amount)
    {
        // The callback reads these fields rather than the response, so a second buy sent before
        // the first answer overwrites them and the first callback credits the later type and
        // amount.
        this.buySpellType = type;
        this.buySpellAmount = amount;

        ParameterCollection pm = new ParameterCollection();
        pm.Add("module", "Fight");
        pm.Add("action", "buySpellPackage");
        pm.Add("configId", type);
        pm.Add("packageId", package);
        NetworkController.SP.AddRequest(pm, this.BuySpellCallback, false, false);
    }

    /// <summary>
    /// Converts the gamedata from a JSON object to a dictionary.
    /// </summary>
    /// <param name="array">The JSON object received from the server.</param>
    /// <returns>A dictionary containing the fighting spell values.</returns>
    public Dictionary<int, FightingSpells.FightingSpellsData> UpdateFightingSpellsData(JsonArray array)
    {
        Dictionary<int, FightingSpells.FightingSpellsData> updatedGameData = new Dictionary<int, FightingSpells.FightingSpellsData>();
        for (int i = 0; i < array.Count; i++)
        {
            JsonObject temp = (JsonObject)array[i];
            FightingSpells.FightingSpellsData updatedSpellData = new FightingSpells.FightingSpellsData
            {
                Type = temp.GetInt("configId").Value,
                AttackType = (FightingUnits.AttackTypes)temp.GetInt("type").Value,
                Number = temp.GetInt("amount").Value,
                Name = temp.GetString("name"),
                BuildingLevel = temp.GetInt("buildingLevel").Value,
                Level = temp.GetInt("productionLevel").Value,
                PrimaryTargets = (Building.BuildingTypes)temp.GetObject("target").GetInt("primary").Value,
                SecundaryTargets = (Building.BuildingTypes)temp.GetObject("target").GetInt("secondary").Value,
                Action = (FightingSpells.ActionTypes)temp.GetInt("spellType").Value,
                Damage = temp.GetInt("damage").Value,
                Heal = (float)temp.GetDouble("heal").Value,
                Haste = (float)temp.GetDouble("haste").Value,
                Gold = (float)temp.GetDouble("gold").Value,
                Resurrect = temp.GetInt("resurrect").Value,
                SpellDuration = temp.GetInt("spellDuration").Value,
                AttackSpeed = temp.GetInt("attackSpeed").Value,
                ActionRange = temp.GetInt("attackRange").Value,
                AttackScope = temp.GetInt("attackScope").Value,
                BuildDuration = temp.GetInt("duration").Value,
                SettlerAmount = temp.GetInt("settlerCost").Value,
                UpgradeStep = temp.GetInt("upgrade").Value
            };

            if (temp.ContainsKey("resources"))
            {
                // Resources stays unset when the key is absent, while packages are always created
                // below.
                updatedSpellData.Resources = new List<ResourceCheck.ResourceCostsData>();
                JsonArray resources = temp.GetArray("resources");
                for (int i2 = 0; i2 < resources.Count; i2++)
                {
                    JsonObject tempRes = (JsonObject)resources[i2];
                    ResourceCheck.ResourceCostsData resCost = new ResourceCheck.ResourceCostsData
                    {
                        Resource = (GameResources.RessourceTyp)tempRes.GetInt("resource").Value,
                        Amount = tempRes.GetInt("amount").Value
                    };
                    updatedSpellData.Resources.Add(resCost);
                }
            }

            if (temp.ContainsKey("costs"))
            {
                // Coins stays at its default when "costs" is missing.
                updatedSpellData.Coins = temp.GetObject("costs").GetInt("coins").Value;
            }

            // The package dictionary is always created, so a spell with no "spellPackages" key
            // gets an empty dictionary rather than null.
            updatedSpellData.SpellPackages = new Dictionary<int, FightingUnits.PackageData>();
            if (temp.ContainsKey("spellPackages"))
            {
                JsonArray packages = temp.GetArray("spellPackages");
                for (int i2 = 0; i2 < packages.Count; i2++)
                {
                    JsonObject tempPackages = (JsonObject)packages[i2];
                    FightingUnits.PackageData packageData = new FightingUnits.PackageData
                    {
                        Price = tempPackages.GetInt("coinsPrice").Value,
                        Amount = tempPackages.GetInt("amount").Value,
                        Discount = (int)(tempPackages.GetDouble("discount").Value * 100d)
                    };
                    // Add throws on a repeated packageId within one spell.
                    updatedSpellData.SpellPackages.Add(tempPackages.GetInt("packageId").Value, packageData);
                }
            }

            // Add throws if two entries share a configId, so the config must list each spell once.
            updatedGameData.Add(temp.GetInt("configId").Value, updatedSpellData);
        }
        return updatedGameData;
    }

    private void Awake()
    {
        // Only the first instance becomes SP; later ones still build their own CurrentPlacedSpells
        // but are not reachable through SP.
        if (SP == null)
        {
            SP = this;
        }

        this.CurrentPlacedSpells = new Dictionary<int, int>();
    }

    /// <summary>
    /// Called when the buy spell package request is answered.
    /// Updates the player Coins amount and the spells amount in the HUD and the inventory.
    /// </summary>
    /// <param name="response">The answer by the server.</param>
    private void BuySpellCallback(IJsonResult response)
    {
        JsonObject result = response.ToObject();
        bool bought = result.GetBool("bought").Value;
        if (bought)
        {
            if (FightingSpells.SP.FightingSpellsInformation.ContainsKey(this.buySpellType))
            {
                FightingSpells.FightingSpellsData fightingSpellsData = FightingSpells.SP.FightingSpellsInformation[this.buySpellType];
                // FightingSpellsData is copied out, changed and written back below; without the
                // write-back the increment would be lost if the type is a struct.
                fightingSpellsData.Number += this.buySpellAmount;
                FightingSpells.SP.FightingSpellsInformation[this.buySpellType] = fightingSpellsData;
            }
            else
            {
                // Indexing SpellsConfig throws if the type was never configured; this branch only
                // runs for a type the player does not hold yet.
                FightingSpells.FightingSpellsData fightingSpellsData = FightingSpells.SP.SpellsConfig[this.buySpellType];
                fightingSpellsData.Number = this.buySpellAmount;
                FightingSpells.SP.FightingSpellsInformation.Add(this.buySpellType, fightingSpellsData);
            }

            // The HUD is given the new total held in FightingSpellsInformation.
            SpellHUD.SP.SpellItems[this.buySpellType].GetComponent<SpellItemManager>().SetAmount(FightingSpells.SP.FightingSpellsInformation[this.buySpellType].Number);
            SpellHUD.SP.SpellItems[this.buySpellType].GetComponent<SpellItemManager>().SelectSpell();
        }

        // Player data is applied even when nothing was bought, so the coin balance still follows
        // the server.
        if (result.ContainsKey("playerData"))
        {
            NetworkFunctionsPlayer.SP.UpdatePlayerData(result.GetObject("playerData"));
        }

        // This runs whether or not the buy succeeded, and it throws if SpellItems has no entry for
        // the type.
        SpellHUD.SP.CenterItem(SpellHUD.SP.SpellItems[this.buySpellType].transform);
    }
}
