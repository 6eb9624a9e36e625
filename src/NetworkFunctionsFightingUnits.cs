/*
 * Sends fight requests to the server through NetworkController.SP.AddRequest and applies each
 * response through a private callback to shared singletons such as Fight.SP,
 * FightingCharacterController.SP and the HUDs. Update drives an attack: every 10 seconds, or when
 * the timeout runs out, it calls FightUpdate, which moves pending unit and spell placements and
 * destroyed buildings into "sended" snapshots and sends them. FightingUpdateCallback reads the
 * fight state from the server, clears those snapshots and calls FinishFightRequest once the fight
 * is over. FinishFightCallback removes the units, shows the end window and keeps the player data
 * until UpdatePlayerData applies it. Friend fights are set up by StartFriendFightCallback and end
 * through StopFriendFight, which sends no request. Awake must run before any other method, because
 * it creates the public collections.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

/// <summary>
/// Koordiniert die Anfragen für Einheiten zwischen Client und Server.
/// </summary>
public class NetworkFunctionsFightingUnits : MonoBehaviour
{
    /// <summary>
    /// Die statische Instanz der Klasse.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static NetworkFunctionsFightingUnits SP;

    /// <summary>
    /// Unit config id of the latest BuyUnitPackageRequest, read by BuyUnitCallback. Only the most
    /// recent purchase is held, so a second request sent before the first response replaces it.
    /// </summary>
    private int buyUnitAmount;

    /// <summary>
    /// Amount added to the local unit count when the purchase succeeds. It is not sent to the
    /// server; only the package id is.
    /// </summary>
    private int buyUnitType;

    /// <summary>
    /// Seconds added up from Time.deltaTime in Update. Reaching 10 triggers FightUpdate and sets it
    /// back to 0.
    /// </summary>
    private float time;

    /// <summary>
    /// Army count taken at the last update or finish. FightingUpdateCallback sets it back to 0.
    /// </summary>
    private int unitsAlive;

    /// <summary>
    /// Player data from the last finish response, held until UpdatePlayerData applies it. Before
    /// any finish response it is the empty object created here.
    /// </summary>
    private JsonObject playerData = new JsonObject();

    /// <summary>
    /// Spell placements already sent. FightingUpdateCallback passes its keys to the spellOnDuty
    /// quest check and then clears it.
    /// </summary>
    private Dictionary<int, int> sendedCurrentPlacedSpells = new Dictionary<int, int>();

    /// <summary>
    /// Unit placements already sent. FightingUpdateCallback passes its keys to the unitOnDuty quest
    /// check and then clears it.
    /// </summary>
    private Dictionary<int, int> sendedCurrentPlacedUnits = new Dictionary<int, int>();

    /// <summary>
    /// Gets oder setzt die noch zu setzenden Einheiten.
    /// </summary>
    public Dictionary<int, int> CurrentPlacedUnits { get; set; }

    /// <summary>
    /// Gets oder setzt die noch zu schickenden Zerstörungsmeldungen.
    /// </summary>
    public List<string> DestroyedBuilding { get; set; }

    /// <summary>
    /// Gets oder setzt die bereits geschickten Zerstörungsmeldungen.
    /// </summary>
    public List<string> SendedDestroyedBuilding { get; set; }

    /// <summary>
    /// Gets oder setzt die durch zerstorte Lager gezähleten Ressourcen.
    /// </summary>
    public Dictionary<string, int> StorageBuildings { get; set; }

    /// <summary>
    /// Sendet Anfrage für den Abbruch des Kampfes.
    /// </summary>
    public void AbortFightRequest()
    {
        // Every request here carries module "Fight" plus an action, and the callback given to
        // AddRequest handles the answer. AbortFightCallback does not read the response body; it
        // ends the fight locally whatever the server sends back.
        ParameterCollection variablePool = new ParameterCollection();
        variablePool.Add("module", "Fight");
        variablePool.Add("action", "abortFight");

        NetworkController.SP.AddRequest(variablePool, this.AbortFightCallback, false, false);
    }

    /// <summary>
    /// Sends configId and packageId for a unit package. The type and amount are stored first, so
    /// BuyUnitCallback can credit the units when the response says they were bought.
    /// </summary>
    public void BuyUnitPackageRequest(int type, int package, int amount)
    {
        this.buyUnitType = type;
        this.buyUnitAmount = amount;

        ParameterCollection variablePool = new ParameterCollection();
            variablePool.Add("module", "Fight");
            variablePool.Add("action", "buyUnitPackage");
            variablePool.Add("configId", type);
            variablePool.Add("packageId", package);

        NetworkController.SP.AddRequest(variablePool, this.BuyUnitCallback, false, false);
    }

    /// <summary>
    /// Ersetzt den bisherigen Platzeriungswunsch.
    /// </summary>
    public void FightUpdate()
    {
        // Only fights that are not friend fights report to the server. A friend fight is only
        // checked here for its end condition.
        if (!Fight.SP.FightInformation.IsFriendFight)
        {
            if (Fight.SP.FightInformation.Active)
            {
                if (!Fight.SP.FightInformation.Finished)
                {
                    Debug.Log("Fight Update: Placed Units " + this.CurrentPlacedUnits.Count + " Destroyed Buildings " + this.DestroyedBuilding.Count + " Units alive " + FightingCharacterController.SP.Army.Count);

                    // The pending placements are copied into sendedCurrentPlacedUnits before
                    // CurrentPlacedUnits is cleared. New placements can then collect while the
                    // request is in flight, and the sent keys stay available for the quest check
                    // in FightingUpdateCallback. Example: pending {4: 3} becomes the snapshot,
                    // CurrentPlacedUnits is left empty, and the request carries units[4]=3.
                    if (this.CurrentPlacedUnits.Count > 0)
                    {
                        this.sendedCurrentPlacedUnits = new Dictionary<int, int>(this.CurrentPlacedUnits);
                        this.CurrentPlacedUnits.Clear();
                        this.SetUnitsRequest(this.sendedCurrentPlacedUnits);
                    }

                    // Spell placements are held by NetworkFunctionsFightingSpells and are flushed
                    // the same way as units.
                    if (NetworkFunctionsFightingSpells.SP.CurrentPlacedSpells.Count > 0)
                    {
                        this.sendedCurrentPlacedSpells = new Dictionary<int, int>(NetworkFunctionsFightingSpells.SP.CurrentPlacedSpells);
                        NetworkFunctionsFightingSpells.SP.CurrentPlacedSpells.Clear();
                        this.SetSpellsRequest(this.sendedCurrentPlacedSpells);
                    }

                    // Destroyed building ids pile up in SendedDestroyedBuilding until a
                    // FightingUpdateCallback clears it. Until a response arrives, every update
                    // resends all ids gathered so far.
                    this.SendedDestroyedBuilding.AddRange(this.DestroyedBuilding);
                    this.DestroyedBuilding.Clear();

                    // The live army count is taken now and sent as unitsAlive.
                    this.unitsAlive = FightingCharacterController.SP.Army.Count;

                    // Active and Finished are checked again just before the update request; the
                    // flushes above send only placement requests.
                    if (Fight.SP.FightInformation.Active)
                    {
                        if (!Fight.SP.FightInformation.Finished)
                        {
                            // StorageBuildings is passed as it stands. Nothing in this class
                            // clears it, so each update carries the full totals counted so far.
                            this.UpdateFightRequest(this.unitsAlive, this.SendedDestroyedBuilding, this.StorageBuildings);
                        }
                    }
                }
            }
        }
        else
        {
            // A friend fight ends when the unit HUD has no items left and no unit is alive on the
            // field.
            if (UnitHUD.SP.UnitItems.Count == 0 && FightingCharacterController.SP.Army.Count == 0)
            {
                this.StopFriendFight();
            }
        }
    }

    /// <summary>
    /// Sendet Anfrage für den Abschluss des Kampfes.
    /// </summary>
    public void FinishFightRequest()
    {
        int aliveCount = FightingCharacterController.SP.Army.Count;

        // Each unit's hit bar is removed through DestroyHitBar before its GameObject is destroyed.
        // Unity only destroys objects at the end of the frame, so calling Destroy inside the loop
        // does not change Army while it is being walked.
        foreach (KeyValuePair<int, GameObject> destroyUnit in FightingCharacterController.SP.Army)
        {
            destroyUnit.Value.GetComponent<AbstractCharacter>().DestroyHitBar();
            Destroy(destroyUnit.Value);
        }

        // The five collections are cleared after the loop, because clearing Army inside the
        // foreach would break the enumeration.
        FightingCharacterController.SP.Army.Clear();
        FightingCharacterController.SP.Swarms.Clear();
        FightingCharacterController.SP.Leaders.Clear();
        FightingCharacterController.SP.Healers.Clear();
        FightingCharacterController.SP.Targets.Clear();

        // Placements that FightUpdate has not yet flushed are sent now, so units or spells placed
        // in the last seconds still reach the server before the finish.
        if (this.CurrentPlacedUnits.Count > 0)
        {
            this.sendedCurrentPlacedUnits = new Dictionary<int, int>(this.CurrentPlacedUnits);
            this.CurrentPlacedUnits.Clear();
            this.SetUnitsRequest(this.sendedCurrentPlacedUnits);
        }

        if (NetworkFunctionsFightingSpells.SP.CurrentPlacedSpells.Count > 0)
        {
            this.sendedCurrentPlacedSpells = new Dictionary<int, int>(NetworkFunctionsFightingSpells.SP.CurrentPlacedSpells);
            NetworkFunctionsFightingSpells.SP.CurrentPlacedSpells.Clear();
            this.SetSpellsRequest(this.sendedCurrentPlacedSpells);
        }

        this.SendedDestroyedBuilding.AddRange(this.DestroyedBuilding);
        this.DestroyedBuilding.Clear();

        // The count was taken before Army was cleared above.
        this.unitsAlive = aliveCount;

        // The finish request has the same shape as UpdateFightRequest but uses action "finish".
        // Building ids are numbered from 0, and each storage entry is named by its own key; for
        // example, key k with value 200 becomes destroyedStorage[k]=200.
        ParameterCollection variablePool = new ParameterCollection();
            variablePool.Add("module", "Fight");
            variablePool.Add("action", "finish");
            variablePool.Add("unitsAlive", this.unitsAlive);

            for (int i = 0; i < this.SendedDestroyedBuilding.Count; i++)
            {
                variablePool.Add("destroyedBuildings[" + i + "]", this.SendedDestroyedBuilding[i]);
            }

            foreach (KeyValuePair<string, int> destroyedStorage in this.StorageBuildings)
            {
                variablePool.Add("destroyedStorage[" + destroyedStorage.Key + "]", destroyedStorage.Value);
            }

        // SendedDestroyedBuilding is not cleared here; only FightingUpdateCallback clears it.
        NetworkController.SP.AddRequest(variablePool, this.FinishFightCallback, false, false);
    }

    /// <summary>
    /// Asks for enemy offers with action "choose" and no name. GetEnemyRequest sends the same
    /// action plus a name, and EnemyCallback handles both.
    /// </summary>
    public void GetEnemiesRequest()
    {
        ParameterCollection variablePool = new ParameterCollection();
            variablePool.Add("module", "Fight");
            variablePool.Add("action", "choose");

        NetworkController.SP.AddRequest(variablePool, this.EnemyCallback, false, false);
    }

    /// <summary>
    /// Sendet Anfrage für ein Gegnerangebot mit bestimmtem Namen.
    /// </summary>
    /// <param name="enemyName">Der Name des neuen Gegners.</param>
    public void GetEnemyRequest(string enemyName)
    {
        ParameterCollection variablePool = new ParameterCollection();
            variablePool.Add("module", "Fight");
            variablePool.Add("action", "choose");

        variablePool.Add("name", enemyName);

        NetworkController.SP.AddRequest(variablePool, this.EnemyCallback, false, false);
    }

    /// <summary>
    /// Holt Sektordaten von einem anderen Spieler für das PvP.
    /// </summary>
    /// <param name="sectorId">Die Id des Sektors.</param>
    public void GetPVPSectorRequest(string sectorId)
    {
        // The loading screen shown here is hidden by ObservePVPSectorCallback once the sector data
        // has been handed on.
        MenuController.SP.SectorLoadingScreen.SetActive(true);

        ParameterCollection variablePool = new ParameterCollection();
            variablePool.Add("module", "Fight");
            variablePool.Add("action", "attackSector");

        // StartFightingRequest uses the same attackSector action. Here, though, the response is
        // only used to display the sector through VisitSectorUpdate.
        variablePool.Add("sectorId", sectorId);

        NetworkController.SP.AddRequest(variablePool, this.ObservePVPSectorCallback, false, false);
    }

    /// <summary>
    /// Setzt die Belóhnung auf abgeholt.
    /// </summary>
    public void SetFightRewardReceived()
    {
        ParameterCollection variablePool = new ParameterCollection();
            variablePool.Add("module", "Fight");
            variablePool.Add("action", "setFightResultsReceived");

        // Sends one ids[i] entry per reward, in list order. With an empty FightRewards list, only
        // module and action are sent.
        for (int i = 0; i < Fight.SP.FightRewards.Count; i++)
        {
            variablePool.Add("ids[" + i + "]", Fight.SP.FightRewards[i].Id);
        }

        NetworkController.SP.AddRequest(variablePool, this.FightRewardReceivedCallback, false, false);
    }

    /// <summary>
    /// Anfrage fur das Setzen der gesetzten Zauber.
    /// </summary>
    /// <param name="spells">Die gesetzten Zauber.</param>
    public void SetSpellsRequest(Dictionary<int, int> spells)
    {
        ParameterCollection variablePool = new ParameterCollection();
            variablePool.Add("module", "Fight");
            variablePool.Add("action", "setSpells");

        // Each spell id becomes part of the parameter name and its count becomes the value; for
        // example, {2: 1} is sent as spells[2]=1.
        foreach (KeyValuePair<int, int> spell in spells)
        {
            variablePool.Add("spells[" + spell.Key + "]", spell.Value);
        }

        // setSpells, setUnits, update and attackSector are all answered by FightingUpdateCallback.
        // Each of these responses therefore refreshes the fight state and clears the sent
        // snapshots.
        NetworkController.SP.AddRequest(variablePool, this.FightingUpdateCallback, false, false);
    }

    /// <summary>
    /// Anfrage für das Setzen von Einheiten.
    /// </summary>
    /// <param name="units">Die Einheitenkombination.</param>
    public void SetUnitsRequest(Dictionary<int, int> units)
    {
        ParameterCollection variablePool = new ParameterCollection();
            variablePool.Add("module", "Fight");
            variablePool.Add("action", "setUnits");

        // Each unit type id becomes part of the parameter name and its count becomes the value;
        // for example, {4: 3} is sent as units[4]=3.
        foreach (KeyValuePair<int, int> unit in units)
        {
            variablePool.Add("units[" + unit.Key + "]", unit.Value);
        }

        NetworkController.SP.AddRequest(variablePool, this.FightingUpdateCallback, false, false);
    }

    /// <summary>
    /// Sendet Anfrage für fight/attackSector Request.
    /// </summary>
    /// <param name="sectorId">SectorId für die Anfrage.</param>
    public void StartFightingRequest(string sectorId)
    {
        Debug.Log("test");
        ParameterCollection variablePool = new ParameterCollection();
            variablePool.Add("module", "Fight");
            variablePool.Add("action", "attackSector");

        variablePool.Add("sectorId", sectorId);

        // Unlike GetPVPSectorRequest, the response goes to FightingUpdateCallback, which reads
        // fightData and does not load the sector.
        NetworkController.SP.AddRequest(variablePool, this.FightingUpdateCallback, false, false);
    }

    /// <summary>
    /// Action "utilities" starts a friend fight. StartFriendFightCallback then builds the whole
    /// fight state locally.
    /// </summary>
    public void StartFriendFightRequest()
    {
        ParameterCollection variablePool = new ParameterCollection();
            variablePool.Add("module", "Fight");
            variablePool.Add("action", "utilities");

        NetworkController.SP.AddRequest(variablePool, this.StartFriendFightCallback, false, false);
    }

    /// <summary>
    /// Sendet Anfrage für einen neuen Nutzer für das PvP.
    /// </summary>
    public void StartPVPRequest()
    {
        ParameterCollection variablePool = new ParameterCollection();
            variablePool.Add("module", "Fight");
            variablePool.Add("action", "startAttack");

        NetworkController.SP.AddRequest(variablePool, this.StartPVPCallback, false, false);
    }

    /// <summary>
    /// Ends a friend fight locally without a server request. It removes all units, marks the fight
    /// inactive and finished, and opens the end window with no rewards.
    /// </summary>
    public void StopFriendFight()
    {
        foreach (KeyValuePair<int, GameObject> destroyUnit in FightingCharacterController.SP.Army)
        {
            destroyUnit.Value.GetComponent<AbstractCharacter>().DestroyHitBar();
            Destroy(destroyUnit.Value);
        }

        FightingCharacterController.SP.Army.Clear();
        FightingCharacterController.SP.Swarms.Clear();
        FightingCharacterController.SP.Leaders.Clear();
        FightingCharacterController.SP.Healers.Clear();
        FightingCharacterController.SP.Targets.Clear();

        // FightInformation is read into a local copy, changed, and written back whole. Every
        // change to it in this class follows the same pattern.
        Fight.CurrentFightingData tempFightInformation = Fight.SP.FightInformation;
            tempFightInformation.Active = false;
            tempFightInformation.Finished = true;

        Fight.SP.FightInformation = tempFightInformation;

        int leagueReward = 0;
        int xpReward = 0;
        List<ResourceCheck.ResourceCostsData> resourceRewardTemp = new List<ResourceCheck.ResourceCostsData>();

        // The first argument is true only when the ratio is exactly zero: VictorySectorBuildings
        // is empty and BuildingCount is not zero. For example, 0 of 8 gives 0 and true, while 2 of
        // 8 gives 0.25 and false. League and xp rewards stay 0, and the last argument, the base
        // test flag, is false.
        if ((float)Building.SP.VictorySectorBuildings.Count / Building.SP.BuildingCount == 0)
        {
            FightEndWindow.SP.SetFightStatePrefs(true, resourceRewardTemp, leagueReward, xpReward, false);
        }
        else
        {
            FightEndWindow.SP.SetFightStatePrefs(false, resourceRewardTemp, leagueReward, xpReward, false);
        }

        // As in FinishFightCallback, the fight type buttons and the PvP end button are hidden
        // before the menu switches to finishFight.
        FightHUD.SP.ChangeFightingTypeButton1.SetActive(false);
            FightHUD.SP.ChangeFightingTypeButton2.SetActive(false);
            FightHUD.SP.PvpFightEndButton.SetActive(false);

        MenuController.SP.SwitchMenuState(MenuController.MenuStates.finishFight);
    }

    /// <summary>
    /// IsBaseTest is set before the request is sent. StartPVPCallback then loads the sector through
    /// VisitSectorUpdate, and Update uses its 10-second cycle with no timeout.
    /// </summary>
    public void TestDefenseRequest()
    {
        MenuController.SP.SectorLoadingScreen.SetActive(true);

        ParameterCollection variablePool = new ParameterCollection();
            variablePool.Add("module", "Fight");
            variablePool.Add("action", "testBase");

        Fight.SP.IsBaseTest = true;

        NetworkController.SP.AddRequest(variablePool, this.StartPVPCallback, false, false);
    }

    /// <summary>
    /// Builds a table of unit data keyed by configId from a JSON array. FinishFightCallback and
    /// StartFriendFightCallback replace FightingUnitsInformation with the result. If the same
    /// configId appears twice, Dictionary.Add throws.
    /// </summary>
    public Dictionary<int, FightingUnits.FightingUnitData> UpdateFightingUnitsData(JsonArray array)
    {
        var unitTemp = new Dictionary<int, FightingUnits.FightingUnitData>();

        for (int i = 0; i < array.Count; i++)
        {
            JsonObject resultDataEntry = (JsonObject)array[i];
            FightingUnits.FightingUnitData unitEntry = new FightingUnits.FightingUnitData();

            unitEntry.Type = resultDataEntry.GetInt("configId").Value;
            unitEntry.AttackType = (FightingUnits.AttackTypes)resultDataEntry.GetInt("type").Value;
            unitEntry.Number = resultDataEntry.GetInt("amount").Value;
            unitEntry.Name = resultDataEntry.GetString("name");
            // The server value is divided by 500, so a moveSpeed of 250 becomes 0.5.
            unitEntry.MoveSpeed = resultDataEntry.GetInt("moveSpeed").Value / 500f;
            unitEntry.BuildingLevel = resultDataEntry.GetInt("buildingLevel").Value;

            unitEntry.Level = resultDataEntry.GetInt("productionLevel").Value;
            unitEntry.ProductionBuilding = resultDataEntry.GetInt("production").Value;
            unitEntry.UpgradeStep = resultDataEntry.GetInt("upgrade").Value;

            // When both primary and secondary are -1, the unit may attack any building and no
            // target types are set. Otherwise both values are cast to BuildingTypes, so a single
            // -1 is kept as a type value.
            if (resultDataEntry.GetObject("target").GetInt("primary").Value == -1 && resultDataEntry.GetObject("target").GetInt("secondary").Value == -1)
            {
                unitEntry.AttackAll = true;
            }
            else
            {
                unitEntry.AttackAll = false;
                unitEntry.PrimaryTargets = (Building.BuildingTypes)resultDataEntry.GetObject("target").GetInt("primary");
                unitEntry.SecundaryTargets = (Building.BuildingTypes)resultDataEntry.GetObject("target").GetInt("secondary");
            }

            unitEntry.NormalDamage = resultDataEntry.GetInt("damage").Value;
            unitEntry.SpecialDamage = resultDataEntry.GetInt("damageSpecial").Value;
            unitEntry.Healing = (float)resultDataEntry.GetDouble("heal").Value;

            // Only a unit with heal above 0 is marked as a healer. Its HealSpeed takes the
            // attackSpeed value, which is also stored as AttackSpeed for every unit below.
            if (unitEntry.Healing > 0)
            {
                unitEntry.HealSpeed = (float)resultDataEntry.GetDouble("attackSpeed").Value;
                unitEntry.IsHealer = true;
            }

            unitEntry.AttackSpeed = (float)resultDataEntry.GetDouble("attackSpeed").Value;
            unitEntry.ActionRange = resultDataEntry.GetInt("attackRange").Value;
            unitEntry.AttackScope = resultDataEntry.GetInt("attackScope").Value;
            unitEntry.Hitpoints = resultDataEntry.GetInt("hp").Value;

            // DPS is damage divided by attack speed: damage 30 with attackSpeed 1.5 gives 20. The
            // division is done in float, so an attack speed of 0 yields infinity rather than
            // throwing.
            unitEntry.NormalDPS = resultDataEntry.GetInt("damage").Value / unitEntry.AttackSpeed;
            unitEntry.SpecialDPS = resultDataEntry.GetInt("damageSpecial").Value / unitEntry.AttackSpeed;

            // The special attack and its duration are only set when the special object has a
            // "type" key; otherwise they keep the values of the new entry.
            if (resultDataEntry.GetObject("special").ContainsKey("type"))
            {
                unitEntry.SpecialAttack = (FightingUnits.SpecialAttacks)resultDataEntry.GetObject("special").GetInt("type");
                unitEntry.SpecialAttackTime = resultDataEntry.GetObject("special").GetInt("duration").Value;
            }

            unitEntry.SettlerAmount = resultDataEntry.GetInt("soldierAmount").Value;
            unitEntry.BuildDuration = resultDataEntry.GetInt("duration").Value;

            // Resource costs are read only when a "resources" object is present; otherwise
            // Ressources keeps what the new entry holds.
            if (resultDataEntry.ContainsKey("resources"))
            {
                unitEntry.Ressources.Hydrogen = resultDataEntry.GetObject("resources").GetInt("hydrogen").Value;
                unitEntry.Ressources.Oil = resultDataEntry.GetObject("resources").GetInt("oil").Value;
                unitEntry.Ressources.Mineral = resultDataEntry.GetObject("resources").GetInt("minerals").Value;
                unitEntry.Ressources.Water = resultDataEntry.GetObject("resources").GetInt("water").Value;
                unitEntry.Ressources.IronOre = resultDataEntry.GetObject("resources").GetInt("ore").Value;
                unitEntry.Ressources.Algae = resultDataEntry.GetObject("resources").GetInt("algae").Value;
                unitEntry.Ressources.Fuel = resultDataEntry.GetObject("resources").GetInt("fuel").Value;
                unitEntry.Ressources.Crystal = resultDataEntry.GetObject("resources").GetInt("crystals").Value;

                unitEntry.Ressources.ProteinPowder = resultDataEntry.GetObject("resources").GetInt("protein_powder").Value;
                unitEntry.Ressources.EnergyDrink = resultDataEntry.GetObject("resources").GetInt("energy_drink").Value;
                unitEntry.Ressources.Ammo = resultDataEntry.GetObject("resources").GetInt("ammo").Value;
                unitEntry.Ressources.Gas = resultDataEntry.GetObject("resources").GetInt("gas").Value;
            }

            // Coins are read only when a "costs" object is present.
            if (resultDataEntry.ContainsKey("costs"))
            {
                unitEntry.Coins = resultDataEntry.GetObject("costs").GetInt("coins").Value;
            }

            // UnitPackages is always given a new dictionary, so a unit without "unitPackages" ends
            // up with an empty one rather than null.
            unitEntry.UnitPackages = new Dictionary<int, FightingUnits.PackageData>();
            if (resultDataEntry.ContainsKey("unitPackages"))
            {
                JsonArray packageData = resultDataEntry.GetArray("unitPackages");
                for (int j = 0; j < packageData.Count; j++)
                {
                    JsonObject resultUnitPackageEntry = (JsonObject)packageData[j];
                    FightingUnits.PackageData packageEntry = new FightingUnits.PackageData();

                    packageEntry.Price = resultUnitPackageEntry.GetInt("coinsPrice").Value;
                    packageEntry.Amount = resultUnitPackageEntry.GetInt("amount").Value;
                    // The discount fraction is turned into a whole percent by truncation: 0.25
                    // becomes 25.
                    packageEntry.Discount = (int)(resultUnitPackageEntry.GetDouble("discount").Value * 100);
                    // Packages are keyed by packageId, so a duplicate packageId within one unit
                    // makes Add throw.
                    unitEntry.UnitPackages.Add(resultUnitPackageEntry.GetInt("packageId").Value, packageEntry);
                }
            }

            // configId serves as both the dictionary key and the Type of the entry.
            unitTemp.Add(resultDataEntry.GetInt("configId").Value, unitEntry);
        }

        return unitTemp;
    }

    /// <summary>
    /// Must run after FinishFightCallback has stored the player data. Otherwise it passes on the
    /// empty initial object or the data of an earlier fight.
    /// </summary>
    public void UpdatePlayerData()
    {
        NetworkFunctionsPlayer.SP.IsFightEnd = true;
        NetworkFunctionsPlayer.SP.UpdatePlayerData(this.playerData);
    }

    /// <summary>
    /// Removes every unit and hit bar and clears the controller collections, just as the finish
    /// path does.
    /// </summary>
    private void AbortFightCallback(IJsonResult response)
    {
        foreach (KeyValuePair<int, GameObject> destroyUnit in FightingCharacterController.SP.Army)
        {
            destroyUnit.Value.GetComponent<AbstractCharacter>().DestroyHitBar();
            Destroy(destroyUnit.Value);
        }

        FightingCharacterController.SP.Army.Clear();
        FightingCharacterController.SP.Swarms.Clear();
        FightingCharacterController.SP.Leaders.Clear();
        FightingCharacterController.SP.Healers.Clear();
        FightingCharacterController.SP.Targets.Clear();

        // The countdown is cleared and Timeout set to 0, so Update neither counts down nor runs
        // the timed fight branch after the abort.
        Fight.CurrentFightingData tempFightInformation = Fight.SP.FightInformation;
            tempFightInformation.Active = false;
            tempFightInformation.Finished = true;
            tempFightInformation.IsContdown = false;
            tempFightInformation.Timeout = 0;

        Fight.SP.FightInformation = tempFightInformation;
        // IsBaseTest is reset so that the next fight uses the timeout path in Update and the HUD
        // path in StartPVPCallback.
        Fight.SP.IsBaseTest = false;

        UnitHUD.SP.DestroyUnitObjects();
        SpellHUD.SP.DestroySpellObjects();

        // After the teardown, the player returns to their home sector through an overview request.
        NetworkFunctionsMap.SP.SectorOverviewRequest(Player.SP.CurrentPlayerData.HomeSector);
    }

    /// <summary>
    /// Awake wird vor der Start-Methode aufgerufen.
    /// </summary>
    private void Awake()
    {
        // The first instance to wake becomes SP; any later instance still runs but is not
        // reachable through SP.
        if (SP == null)
        {
            SP = this;
        }

        // The public collections are created here and stay null until Awake has run.
        this.CurrentPlacedUnits = new Dictionary<int, int>();
        this.DestroyedBuilding = new List<string>();
        this.SendedDestroyedBuilding = new List<string>();
        this.StorageBuildings = new Dictionary<string, int>();
        this.unitsAlive = 0;
    }

    private void BuyUnitCallback(IJsonResult response)
    {
        JsonObject result = response.ToObject();

        // The local count changes only when "bought" is true. An owned type is raised by the
        // stored amount; for example, 5 owned plus a package of 10 gives 15. A type not yet owned
        // is copied from UnitsConfig with Number set to the amount.
        if (result.GetBool("bought").Value)
        {
            if (FightingUnits.SP.FightingUnitsInformation.ContainsKey(this.buyUnitType))
            {
                FightingUnits.FightingUnitData unitTemp = FightingUnits.SP.FightingUnitsInformation[this.buyUnitType];
                    unitTemp.Number += this.buyUnitAmount;

                FightingUnits.SP.FightingUnitsInformation[this.buyUnitType] = unitTemp;
            }
            else
            {
                FightingUnits.FightingUnitData unitEntry = FightingUnits.SP.UnitsConfig[this.buyUnitType];
                    unitEntry.Number = this.buyUnitAmount;

                FightingUnits.SP.FightingUnitsInformation.Add(this.buyUnitType, unitEntry);
            }

            UnitHUD.SP.UnitItems[this.buyUnitType].GetComponent<UnitItemManager>().SetAmount(FightingUnits.SP.FightingUnitsInformation[this.buyUnitType].Number);
            UnitHUD.SP.UnitItems[this.buyUnitType].GetComponent<UnitItemManager>().SelectUnit();
        }

        // Player data is applied whether or not the purchase went through.
        if (result.ContainsKey("playerData"))
        {
            NetworkFunctionsPlayer.SP.UpdatePlayerData(result.GetObject("playerData"));
        }

        // The HUD item for the stored type is centered even when the purchase failed.
        UnitHUD.SP.CenterItem(UnitHUD.SP.UnitItems[this.buyUnitType].transform);
    }

    /// <summary>
    /// Verarbeitet die Antwort des Servers für ein zufälliges Gegnerangebot und aktualisiert die Daten der Gegner.
    /// </summary>
    /// <param name="response">Die Nachricht des Servers.</param>
    private void EnemyCallback(IJsonResult response)
    {
        JsonObject result = response.ToObject();

        // Both collections are cleared first, so the window shows only this response's offers.
        // EnemyChoice is keyed by id, and EnemyList keeps the server's order.
        Fight.SP.EnemyChoice.Clear();
        Fight.SP.EnemyList.Clear();

        // During the tutorial the server list is not read, and the single tutorial enemy is
        // offered instead.
        if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            Fight.SP.EnemyChoice.Add(Player.SP.CurrentPlayerData.Tutorial.TutorialEnemy2.Id, Player.SP.CurrentPlayerData.Tutorial.TutorialEnemy2);
            Fight.SP.EnemyList.Add(Player.SP.CurrentPlayerData.Tutorial.TutorialEnemy2.Id);
        }
        else
        {
            JsonArray choices = result.GetArray("fightChoice");

            for (int i = 0; i < choices.Count; i++)
            {
                Fight.EnemyData newEnemy = new Fight.EnemyData();
                JsonObject data = (JsonObject)choices[i];

                newEnemy.Id = data.GetString("id");
                newEnemy.Name = data.GetString("name");
                newEnemy.Xp = data.GetInt("score").Value;
                newEnemy.Level = data.GetInt("level").Value;
                newEnemy.AvatarId = data.GetInt("avatar").Value;
                newEnemy.Fame = data.GetInt("fame").Value;
                newEnemy.League = data.GetInt("league").Value;
                newEnemy.HomeSector = data.GetString("sector");
                // The absolute shield end is turned into remaining time and clamped at 0. For
                // example, activeShield 5000 at timestamp 4800 gives 200, while at 5200 it gives
                // -200, which becomes 0.
                newEnemy.Shield = data.GetInt("activeShield").Value - TimerController.GetTimestamp();

                if (newEnemy.Shield < 0)
                {
                    newEnemy.Shield = 0;
                }

                newEnemy.FameWin = data.GetObject("fight").GetInt("fameWin").Value;
                newEnemy.FameLoose = data.GetObject("fight").GetInt("fameLoose").Value;
                newEnemy.FightRewards = new List<ResourceCheck.ResourceCostsData>();

                // Possible loot is optional; without "maxResources" the enemy keeps an empty
                // reward list.
                if (data.GetObject("fight").ContainsKey("maxResources"))
                {
                    JsonArray rewards = data.GetObject("fight").GetArray("maxResources");

                    for (int j = 0; j < rewards.Count; j++)
                    {
                        JsonObject reward = (JsonObject)rewards[j];
                        ResourceCheck.ResourceCostsData rewardTemp = new ResourceCheck.ResourceCostsData();

                        rewardTemp.Resource = (GameResources.RessourceTyp)reward.GetInt("resource").Value;
                        rewardTemp.Amount = reward.GetInt("amount").Value;

                        newEnemy.FightRewards.Add(rewardTemp);
                    }
                }

                // If the server sends the same id twice, Dictionary.Add throws before EnemyList
                // gets the id.
                Fight.SP.EnemyChoice.Add(newEnemy.Id, newEnemy);
                Fight.SP.EnemyList.Add(newEnemy.Id);
            }
        }

        EnemyChoiceWindow.SP.SetEnemyItems();

        if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            // The tutorial moves on only when it is at step 16 as the offers arrive.
            if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 16)
            {
                TutorialController.SP.ChangeTutorialStep();
            }
        }
    }

    /// <summary>
    /// Shared callback for the setUnits, setSpells, update and attackSector requests. It overwrites
    /// Active, Won, the timeout and the building and unit counts from fightData, then clears the
    /// sent snapshots.
    /// </summary>
    private void FightingUpdateCallback(IJsonResult response)
    {
        JsonObject result = response.ToObject();

        Fight.CurrentFightingData tempFightInformation = Fight.SP.FightInformation;
            tempFightInformation.Active = result.GetObject("fightData").GetBool("active").Value;
            tempFightInformation.Won = result.GetObject("fightData").GetBool("won").Value;

        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            // Turns the absolute timeout into time remaining. In the tutorial the old value is
            // kept, and Update does not count it down either.
            tempFightInformation.Timeout = result.GetObject("fightData").GetInt("timeout").Value - TimerController.GetTimestamp();
        }

        tempFightInformation.Finished = false;

        // BuildingsAlive stays true only when no entry is marked destroyed. One destroyed entry
        // makes it false, and an empty array keeps it true.
        bool buildingAlive = true;

        JsonArray destroyedBuildings = result.GetObject("fightData").GetArray("buildings");
        for (int i = 0; i < destroyedBuildings.Count; i++)
        {
            JsonObject destroyedBuildingEntry = (JsonObject)destroyedBuildings[i];

            if (destroyedBuildingEntry.GetBool("destroyed").Value)
            {
                buildingAlive = false;
            }
        }

        tempFightInformation.BuildingsAlive = buildingAlive;
        tempFightInformation.UnitsAlive = result.GetObject("fightData").GetInt("unitsAlive").Value;
        tempFightInformation.SetUnits = result.GetObject("fightData").GetInt("units").Value;

        Fight.SP.FightInformation = tempFightInformation;

        // The placed type ids are passed to the quest checks with an amount of 1, however many of
        // each type were placed.
        List<int> unitstemp = new List<int>(this.sendedCurrentPlacedUnits.Keys);
        QuestController.SP.CheckQuestStates(1, StoryQuests.QuestTaskType.unitOnDuty, unitstemp);

        List<int> spellstemp = new List<int>(this.sendedCurrentPlacedSpells.Keys);
        QuestController.SP.CheckQuestStates(1, StoryQuests.QuestTaskType.spellOnDuty, spellstemp);

        // Since setUnits, setSpells and update from one FightUpdate all return here, only the
        // first response handled sees non-empty snapshots; the later ones pass empty key lists to
        // the quests.
        this.sendedCurrentPlacedUnits.Clear();
        this.sendedCurrentPlacedSpells.Clear();

        this.SendedDestroyedBuilding.Clear();
        this.unitsAlive = 0;

        // A finish is requested only while Fight.SP.SetUnits is true. Outside the tutorial, the
        // server must report the fight as inactive; in the tutorial, VictorySectorBuildings must
        // be empty.
        if (Fight.SP.SetUnits == true && ((!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && !Fight.SP.FightInformation.Active) || (Player.SP.CurrentPlayerData.Tutorial.IsTutorial && Building.SP.VictorySectorBuildings.Count == 0)))
        {
            // A negative tutorial step is raised to 0 before the finish.
            if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep < 0)
            {
                Player.PlayerData temp = Player.SP.CurrentPlayerData;
                    temp.Tutorial.TutorialStep = 0;

                Player.SP.CurrentPlayerData = temp;
            }

            // SetUnits is cleared before FinishFightRequest, so a later response cannot request
            // the finish a second time.
            Fight.SP.SetUnits = false;
            this.FinishFightRequest();
        }
    }

    /// <summary>
    /// After the rewards are marked as received, the player and storage data are refreshed when
    /// present, and then the quest HUD is updated.
    /// </summary>
    private void FightRewardReceivedCallback(IJsonResult response)
    {
        JsonObject result = response.ToObject();

        if (result.ContainsKey("playerData"))
        {
            NetworkFunctionsPlayer.SP.UpdatePlayerData(result.GetObject("playerData"));
        }

        if (result.ContainsKey("storageData"))
        {
            NetworkFunctionsPlayer.SP.UpdateStorageData(result.GetObject("storageData"));
        }

        PlayerDataHUD.SP.UpdateQuestData();
    }

    /// <summary>
    /// Verarbeitet die Antwort des Servers für den Abschluss eines Kampfes.
    /// </summary>
    /// <param name="response">Die Nachricht des Servers.</param>
    private void FinishFightCallback(IJsonResult response)
    {
        JsonObject result = response.ToObject();

        // Repeats the teardown from FinishFightRequest; when Army is already empty, it only clears
        // empty collections.
        foreach (KeyValuePair<int, GameObject> destroyUnit in FightingCharacterController.SP.Army)
        {
            destroyUnit.Value.GetComponent<AbstractCharacter>().DestroyHitBar();
            Destroy(destroyUnit.Value);
        }

        FightingCharacterController.SP.Army.Clear();
        FightingCharacterController.SP.Swarms.Clear();
        FightingCharacterController.SP.Leaders.Clear();
        FightingCharacterController.SP.Healers.Clear();
        FightingCharacterController.SP.Targets.Clear();

        Fight.CurrentFightingData tempFghtInformation = Fight.SP.FightInformation;
            // Active comes from the server, while Finished is always set to true.
            tempFghtInformation.Active = result.GetObject("fightData").GetBool("active").Value;
            tempFghtInformation.Finished = true;

        Fight.SP.FightInformation = tempFghtInformation;

        if (result.ContainsKey("mapData"))
        {
            NetworkFunctionsMap.SP.SectorMapUpdate(result.GetObject("mapData"));
        }

        if (result.ContainsKey("storageData"))
        {
            NetworkFunctionsPlayer.SP.UpdateStorageData(result.GetObject("storageData"));
        }

        if (result.ContainsKey("playerData"))
        {
            // The player data is only stored here; UpdatePlayerData applies it later.
            this.playerData = result.GetObject("playerData");
        }

        // The unit and spell tables the server sends back replace the local ones, so counts lost
        // in the fight are dropped.
        if (result.GetObject("sectorData").ContainsKey("ownUnits"))
        {
            FightingUnits.SP.FightingUnitsInformation = this.UpdateFightingUnitsData(result.GetObject("sectorData").GetArray("ownUnits"));
        }

        if (result.GetObject("sectorData").ContainsKey("ownSpells"))
        {
            FightingSpells.SP.FightingSpellsInformation = NetworkFunctionsFightingSpells.SP.UpdateFightingSpellsData(result.GetObject("sectorData").GetArray("ownSpells"));
        }

        int finalPlayerReward = 0;
        int finalEnemyReward = 0;
        float playerDestroyedBuildings = 0;

        List<ResourceCheck.ResourceCostsData> resourceRewardTemp = new List<ResourceCheck.ResourceCostsData>();

        // The looted resources are collected for the end window; without "lootResources" the list
        // stays empty.
        if (result.GetObject("fightData").ContainsKey("lootResources"))
        {
            JsonArray rewards = result.GetObject("fightData").GetArray("lootResources");

            for (int i = 0; i < rewards.Count; i++)
            {
                JsonObject reward = (JsonObject)rewards[i];
                ResourceCheck.ResourceCostsData rewardTemp = new ResourceCheck.ResourceCostsData();

                rewardTemp.Resource = (GameResources.RessourceTyp)reward.GetInt("resource").Value;
                rewardTemp.Amount = reward.GetInt("amount").Value;

                resourceRewardTemp.Add(rewardTemp);
            }
        }

        if (result.GetObject("fightData").GetBool("won").Value)
        {
            finalPlayerReward = Fight.SP.CurrentEnemy.FameWin;
            // The destroyed share is turned into a percentage: 3 of 12 buildings gives 25. When
            // FameWin is above 0, the enemy reward is 100 minus the truncated percent, so 25 gives
            // 75 and 33.3 gives 67.
            playerDestroyedBuildings = ((float)Building.SP.VictorySectorBuildings.Count / Building.SP.BuildingCount) * 100;
            if (finalPlayerReward > 0)
            {
                finalEnemyReward = 100 - (int)playerDestroyedBuildings;
            }

            FightEndWindow.SP.SetFightStatePrefs(result.GetObject("fightData").GetBool("won").Value, resourceRewardTemp, finalPlayerReward, finalEnemyReward, Fight.SP.IsBaseTest);

            // Achievements for won fights and league points are checked only after a win.
            AchievmentController.SP.CheckAchievementStates(1, Achievements.AchievementType.winFights);
            AchievmentController.SP.CheckAchievementStates(finalPlayerReward, Achievements.AchievementType.collectLeaguePoints);
        }
        else
        {
            // After a loss, the player gets FameLoose, the enemy reward stays 0, and the destroyed
            // percentage saved for quests stays 0.
            finalPlayerReward = Fight.SP.CurrentEnemy.FameLoose;

            FightEndWindow.SP.SetFightStatePrefs(result.GetObject("fightData").GetBool("won").Value, resourceRewardTemp, finalPlayerReward, finalEnemyReward, Fight.SP.IsBaseTest);
        }

        // IsBaseTest is reset after being passed to the end window, so the next fight starts as a
        // normal one.
        Fight.SP.IsBaseTest = false;

        FightHUD.SP.ChangeFightingTypeButton1.SetActive(false);
            FightHUD.SP.ChangeFightingTypeButton2.SetActive(false);
            FightHUD.SP.PvpFightEndButton.SetActive(false);

        MenuController.SP.SwitchMenuState(MenuController.MenuStates.finishFight);

        // Quest data gets the won flag, the truncated destroyed percentage and the player's fame
        // reward.
        QuestController.SP.SaveFightQuestData(result.GetObject("fightData").GetBool("won").Value, (int)playerDestroyedBuildings, finalPlayerReward);
    }

    /// <summary>
    /// Verarbeitet die Antwort des Servers auf die Anfrage nach Sektordaten von einem anderen Spieler.
    /// </summary>
    /// <param name="response">Die Antwort des Servers.</param>
    private void ObservePVPSectorCallback(IJsonResult response)
    {
        // The sector data goes to the map before the darkener and the loading screen are hidden.
        NetworkFunctionsMap.SP.VisitSectorUpdate(response.ToObject());

        MenuController.SP.TutorialScreenDarkener.SetActive(false);

        if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            // During the tutorial, popup 0 opens only at step 2.
            if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 2)
            {
                TutorialController.SP.OpenPopUp(0);
            }
        }

        MenuController.SP.SectorLoadingScreen.SetActive(false);
    }

    /// <summary>
    /// Sets up a friend fight without server fight data. It clears the spell items, removes friend
    /// pins and units, resets the unit and spell controllers, loads the player's own units and
    /// spells, and creates a fresh fight state.
    /// </summary>
    private void StartFriendFightCallback(IJsonResult response)
    {
        JsonObject result = response.ToObject();

        SpellHUD.SP.SpellItems.Clear();

        for (int i = 0; i < BuildingController.SP.SectorFriendPins.Count; i++)
        {
            Destroy(BuildingController.SP.SectorFriendPins[i]);
        }

        BuildingController.SP.SectorFriendPins.Clear();

        foreach (KeyValuePair<int, GameObject> destroyUnit in FightingCharacterController.SP.Army)
        {
            Destroy(destroyUnit.Value);
        }

        FightingCharacterController.SP.ResettUnitData();
        FightingSpellController.SP.ResettSpellData();

        if (result.ContainsKey("ownUnits"))
        {
            FightingUnits.SP.FightingUnitsInformation = this.UpdateFightingUnitsData(result.GetArray("ownUnits"));
        }

        if (result.ContainsKey("ownSpells"))
        {
            FightingSpells.SP.FightingSpellsInformation = NetworkFunctionsFightingSpells.SP.UpdateFightingSpellsData(result.GetArray("ownSpells"));
        }

        // All pending timer events are dropped before the fight begins.
        TimerController.TimeEvents.Clear();

        Fight.CurrentFightingData tempFightInformation = new Fight.CurrentFightingData();
            tempFightInformation.Active = true;
            tempFightInformation.Won = false;
            // Update counts the 180 down by Time.deltaTime, except in the tutorial, so the fight
            // lasts about three minutes. When it reaches 0, Update calls StopFriendFight.
            tempFightInformation.Timeout = 180f;
            tempFightInformation.Finished = false;
            tempFightInformation.IsFriendFight = true;
            tempFightInformation.BuildingsAlive = true;
            tempFightInformation.UnitsAlive = 0;
            tempFightInformation.SetUnits = 0;
            tempFightInformation.ResourceReward = new List<ResourceCheck.ResourceCostsData>();

        Fight.SP.FightInformation = tempFightInformation;

        // The visited friend stands in as the enemy with no fame at stake, and the current sector
        // is used as the home sector.
        Fight.EnemyData enemyTemp = new Fight.EnemyData();
            enemyTemp.Id = Friends.SP.CurrentVisitedFriend.Id;
            enemyTemp.Name = Friends.SP.CurrentVisitedFriend.Name;
            enemyTemp.Xp = 0;
            enemyTemp.Level = Friends.SP.CurrentVisitedFriend.Level;
            enemyTemp.AvatarId = Friends.SP.CurrentVisitedFriend.AvatarId;
            enemyTemp.Fame = Friends.SP.CurrentVisitedFriend.Fame;
            enemyTemp.League = Friends.SP.CurrentVisitedFriend.League;
            enemyTemp.HomeSector = Sector.SP.CurrentSector.Id;
            enemyTemp.FameWin = 0;
            enemyTemp.FameLoose = 0;
            enemyTemp.FightRewards = new List<ResourceCheck.ResourceCostsData>();

        Fight.SP.CurrentEnemy = enemyTemp;

        Fight.SP.CurrentActiveUnits = 0;

        Fight.SP.FightWalls = new List<string>();
        Fight.SP.FightBuildings = new List<string>();

        // Sector buildings are split into walls and all other buildings.
        foreach (KeyValuePair<string, Building.BuildingData> building in Building.SP.SectorBuildings)
        {
            if (building.Value.Type == Building.BuildingTypes.wall)
            {
                Fight.SP.FightWalls.Add(building.Value.ID);
            }
            else
            {
                Fight.SP.FightBuildings.Add(building.Value.ID);
            }
        }

        // The unit menu is shown, and the general and placement HUDs are hidden.
        MenuController.SP.Hud[(int)MenuController.HUDElelements.unitMenu].gameObject.SetActive(true);
        MenuController.SP.Hud[(int)MenuController.HUDElelements.generalHUD].gameObject.SetActive(false);
        MenuController.SP.Hud[(int)MenuController.HUDElelements.placeModeHUD].gameObject.SetActive(false);

        FightHUD.SP.SetReward(new List<ResourceCheck.ResourceCostsData>());

        SoundController.SP.SwitchBackgroundMusic(1);

        FightHUD.SP.Init();

        // SetUnits and the landing place are switched on so that units can be placed.
        Fight.SP.SetUnits = true;

        FightingCharacterController.SP.UnitLandingPlace.SetActive(true);
        FightingCharacterController.SP.UnitLandingPlaceFont.SetActive(true);
    }

    /// <summary>
    /// Verarbeitet die Antwort des Servers einen neuen Nutzer für das PvP zu bestätigen.
    /// </summary>
    /// <param name="response">Die Antwort des Servers.</param>
    private void StartPVPCallback(IJsonResult response)
    {
        // Shared by StartPVPRequest and TestDefenseRequest. It takes the remaining timeout, turns
        // off the countdown and loot boost, and removes leftover spell and unit HUD objects.
        JsonObject result = response.ToObject();

        Fight.CurrentFightingData tempFightInformation = Fight.SP.FightInformation;
            tempFightInformation.Timeout = result.GetObject("fightData").GetInt("timeout").Value - TimerController.GetTimestamp();
            tempFightInformation.IsContdown = false;
            tempFightInformation.BoostLoot = false;

        Fight.SP.FightInformation = tempFightInformation;

        // Each spell HUD object is destroyed before the dictionary is cleared.
        foreach (KeyValuePair<int, GameObject> activeSpell in SpellHUD.SP.SpellItems)
        {
            Destroy(activeSpell.Value.gameObject);
        }

        SpellHUD.SP.SpellItems.Clear();
        UnitHUD.SP.DestroyUnitObjects();

        // A base test loads the sector through VisitSectorUpdate, while a normal attack only sets
        // up the fight HUD.
        if (Fight.SP.IsBaseTest)
        {
            NetworkFunctionsMap.SP.VisitSectorUpdate(response.ToObject());
        }
        else
        {
            FightHUD.SP.Init();
        }

        // Hides the loading screen that TestDefenseRequest shows.
        MenuController.SP.SectorLoadingScreen.SetActive(false);
    }

    /// <summary>
    /// Runs every frame. During a countdown it only lowers the timeout. During an active,
    /// unfinished fight in a sector with a non-empty OwnerId, it times the periodic FightUpdate
    /// calls and the fight's end.
    /// </summary>
    private void Update()
    {
        if (!Fight.SP.FightInformation.IsContdown)
        {
            if (Fight.SP.FightInformation.Active)
            {
                if (!Fight.SP.FightInformation.Finished && !Sector.SP.CurrentSector.OwnerId.Equals(string.Empty))
                {
                    // A base test ignores the timeout and only sends an update every 10 seconds.
                    if (Fight.SP.IsBaseTest)
                    {
                        this.time += Time.deltaTime;
                        if (this.time >= 10)
                        {
                            this.FightUpdate();
                            this.time = 0;
                        }
                    }
                    else
                    {
                        if (Fight.SP.FightInformation.Timeout > 0)
                        {
                            Fight.CurrentFightingData temp = Fight.SP.FightInformation;
                            // In the tutorial the timeout does not run down, so only the 10-second
                            // cycle triggers updates.
                            if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
                            {
                                temp.Timeout -= Time.deltaTime;
                            }

                            this.time += Time.deltaTime;

                            // An update is sent when 10 seconds have built up, or once when the
                            // timeout drops to 0. For example, time 9.98 plus a frame of 0.03
                            // gives 10.01, which triggers an update and a reset.
                            if (temp.Timeout <= 0 || this.time >= 10)
                            {
                                // The update can end a friend fight, so the copy is written
                                // before it and read again after it.
                                Fight.SP.FightInformation = temp;
                                this.FightUpdate();
                                temp = Fight.SP.FightInformation;

                                if (this.time >= 10)
                                {
                                    this.time = 0;
                                }

                                // When the timeout has run out, a normal fight is marked inactive
                                // through the final write. A friend fight is stopped at once
                                // instead.
                                if (temp.Timeout <= 0)
                                {
                                    if (!Fight.SP.FightInformation.IsFriendFight)
                                    {
                                        temp.Active = false;
                                    }
                                    else
                                    {
                                        this.StopFriendFight();
                                        // Read again so that the write below does not undo the
                                        // Active and Finished values set by StopFriendFight.
                                        temp = Fight.SP.FightInformation;
                                    }
                                }
                            }

                            Fight.SP.FightInformation = temp;
                        }
                        else
                        {
                            // Reached when the timeout is already at or below 0, for example after
                            // a server response. Because Active is set to false first, FightUpdate
                            // sends nothing for a normal fight; a friend fight can still end
                            // there.
                            Fight.CurrentFightingData temp = Fight.SP.FightInformation;
                            temp.Active = false;

                            Fight.SP.FightInformation = temp;

                            this.FightUpdate();
                            this.time = 0;
                        }
                    }
                }
            }
        }
        else
        {
            // During the countdown only the timeout is lowered, and it stops once it reaches 0.
            // IsContdown itself is not cleared here.
            if (Fight.SP.FightInformation.Timeout > 0)
            {
                Fight.CurrentFightingData temp = Fight.SP.FightInformation;
                    temp.Timeout -= Time.deltaTime;

                Fight.SP.FightInformation = temp;
            }
        }
    }

    /// <summary>
    /// Sends the live unit count, the destroyed building ids numbered from 0, and the destroyed
    /// storage totals keyed by their own keys. The answer goes to FightingUpdateCallback.
    /// </summary>
    private void UpdateFightRequest(int unitsAlive, List<string> sendedDestroyedBuilding, Dictionary<string, int> sendedDestroyedStorage)
    {
        ParameterCollection variablePool = new ParameterCollection();
            variablePool.Add("module", "Fight");
            variablePool.Add("action", "update");
            variablePool.Add("unitsAlive", unitsAlive);

            for (int i = 0; i < sendedDestroyedBuilding.Count; i++)
            {
                variablePool.Add("destroyedBuildings[" + i + "]", sendedDestroyedBuilding[i]);
            }

            foreach (KeyValuePair<string, int> destroyedStorage in sendedDestroyedStorage)
            {
                variablePool.Add("destroyedStorage[" + destroyedStorage.Key + "]", destroyedStorage.Value);
            }

        NetworkController.SP.AddRequest(variablePool, this.FightingUpdateCallback, false, false);
    }
}
