/*
 * Sends Map, Sector and Fight requests to the server through NetworkController and turns each JSON
 * response into state held by shared singletons such as Map, Sector, Building and Fight. Map
 * overview and new map responses go through SectorMapUpdate, which rebuilds the territory
 * dictionary and marks one territory as next. Sector overview, next sector and simulation
 * responses go through VisitSectorUpdate, which tears down the current sector's objects, reloads
 * them from "sectorData" and then sets up either a fight or the player's own sector. Sector list
 * responses fill Sector.SP.SectorOverview and open the list menu. SP is assigned only in Awake, so
 * calls through SP need that Awake to have run first.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

/// <summary>
/// This class takes the request, sends it to the server and then handles the server response
/// </summary>
public class NetworkFunctionsMap : MonoBehaviour
{
    /// <summary>
    /// The singelton for this class
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static NetworkFunctionsMap SP;

    #region Map

    /// <summary>
    /// Sends a map overview request for the given map id to the server
    /// </summary>
    /// <param name="id">The current mapid to load</param>
    public void MapOverviewRequest(string id)
    {
        // The parameters name the server module, action and map; the response goes to
        // MapOverviewCallback, which rebuilds the map through SectorMapUpdate.
        ParameterCollection prms = new ParameterCollection();
        prms.Add("module", "Map");
        prms.Add("action", "getOverview");
        prms.Add("id", id);
        NetworkController.SP.AddRequest(prms, this.MapOverviewCallback);
    }

    /// <summary>
    /// Sends a new map request to the server
    /// </summary>
    public void NewMapRequest()
    {
        // No id is sent, so the server decides which map comes next; the same callback is used, so
        // the response must carry the same "mapData" shape as an overview.
        ParameterCollection prms = new ParameterCollection();
        prms.Add("module", "Map");
        prms.Add("action", "getNextMap");
        NetworkController.SP.AddRequest(prms, this.MapOverviewCallback);
    }

    /// <summary>
    /// Sends a NextSector request to the server
    /// </summary>
    /// <param name="mapId">The map id of the current map</param>
    public void NextSectorRequest(string mapId)
    {
        // The response is handled as a sector visit, not as a map update; unlike
        // SectorOverviewRequest no loading screen is shown here, although the callback still hides
        // it.
        ParameterCollection prms = new ParameterCollection();
        prms.Add("module", "Map");
        prms.Add("action", "getNextSector");
        prms.Add("id", mapId);
        NetworkController.SP.AddRequest(prms, this.SectorOverviewCallback);
    }

    /// <summary>
    /// Sends a sector list request 
    /// </summary>
    public void SectorListOverviewRequest()
    {
        // The request goes to the "Fight" module even though its result fills the sector list
        // handled by SectorListCallback.
        ParameterCollection prms = new ParameterCollection();
        prms.Add("module", "Fight");
        prms.Add("action", "getOverview");
        NetworkController.SP.AddRequest(prms, this.SectorListCallback);
    }

    /// <summary>
    /// Map update
    /// </summary>
    /// <param name="table">The data table</param>
    public void SectorMapUpdate(JsonObject table)
    {
        // Fields are written onto the current map data and stored back through
        // Map.SP.CurrentMapData once all territories are parsed.
        Map.MapData data = Map.SP.CurrentMapData;

        data.Id = table.GetString("id");
        data.Name = table.GetString("name");
        // GetInt yields a nullable value, so a missing field makes this cast throw instead of
        // defaulting to zero.
        data.BackgroundId = (int)table.GetInt("map");
        data.TotalTerritories = (int)table.GetInt("total");
        data.TotalSectors = (int)table.GetInt("totalSectors");
        data.TotalSteps = (int)table.GetInt("totalSteps");
        data.TotalConquered = (int)table.GetInt("totalConquered");

        JsonArray jsonTerritories = table.GetArray("sectors");

        // A fresh dictionary is created on every update, so no territory from a previous map
        // survives; keys are the array index as a string, not the sector id.
        data.Territories = new System.Collections.Generic.Dictionary<string, Map.TerritoryData>();

        // These two values track the unconquered, non-point territory with the lowest "order"; an
        // empty nextIndex means none has been found yet. Example: index 0 is a point, index 1 is
        // unconquered with order 5, and indexes 2 and 3 are unconquered with order 3. Index 1 is
        // taken first, index 2 replaces it because 3 < 5, and index 3 is skipped because 3 >= 3,
        // so "2" is chosen.
        int order = -1;
        string nextIndex = string.Empty;
        for (int i = 0; i < jsonTerritories.Count; ++i)
        {
            JsonObject jsonTerritory = (JsonObject)jsonTerritories[i];

            Map.TerritoryData territory = new Map.TerritoryData();
            territory.SectorId = jsonTerritory.GetString("id");
            territory.Type = (Map.SectorTypes)jsonTerritory.GetInt("type");
            territory.Position = new Vector2((float)jsonTerritory.GetObject("position").GetDouble("x"), (float)jsonTerritory.GetObject("position").GetDouble("y"));
            // GetBool is nullable here as well, so a missing "conquered" field throws at Value.
            territory.Conquered = jsonTerritory.GetBool("conquered").Value;

            // Each territory starts as not next; only the single one chosen after the loop is
            // flipped to true.
            territory.IsNext = false;

            // The reward list is always created, so it stays empty rather than null when there is
            // no "resources" entry.
            territory.ResourceReward = new System.Collections.Generic.List<ResourceCheck.ResourceCostsData>();

            if (jsonTerritory.ContainsKey("resources"))
            {
                JsonArray jsonResources = jsonTerritory.GetArray("resources");
                for (int idx = 0; idx < jsonResources.Count; ++idx)
                {
                    JsonObject jsonRessource = (JsonObject)jsonResources[idx];

                    ResourceCheck.ResourceCostsData ressource = new ResourceCheck.ResourceCostsData();
                    ressource.Resource = (GameResources.RessourceTyp)jsonRessource.GetInt("resource");
                    ressource.Amount = (int)jsonRessource.GetInt("amount");
                    territory.ResourceReward.Add(ressource);
                }
            }

            // Each territory is added before the next-candidate check, so the continue below only
            // skips the candidate update and never the insertion.
            data.Territories.Add(i.ToString(), territory);
            if (territory.Type != Map.SectorTypes.point && !territory.Conquered)
            {
                if (!string.IsNullOrEmpty(nextIndex))
                {
                    // A strict less-than test replaces the candidate, so when two territories
                    // share an order the earlier index is kept.
                    if (jsonTerritory.GetInt("order") >= order)
                    {
                        continue;
                    }
                }

                nextIndex = i.ToString();
                order = (int)jsonTerritory.GetInt("order");
            }
        }

        // Writing the data back must come before the lookup below, which reads the territories
        // through Map.SP.CurrentMapData.
        Map.SP.CurrentMapData = data;
        // now check whether there is a next index
        if (Map.SP.CurrentMapData.Territories.ContainsKey(nextIndex))
        {
            // The entry is read, changed and written back into the dictionary, so the flag
            // persists whether TerritoryData is a struct or a class.
            Map.TerritoryData currentTerritory = Map.SP.CurrentMapData.Territories[nextIndex];
            currentTerritory.IsNext = true;
            Map.SP.CurrentMapData.Territories[nextIndex] = currentTerritory;
        }
    }
    #endregion

    #region Sector

    /// <summary>
    /// Sends a sector overview request for the given territory id to the server
    /// </summary>
    /// <param name="id">The current sectorid to load</param>
    public void SectorOverviewRequest(string id)
    {
        // The loading screen is shown before queuing the request and is hidden again at the end of
        // SectorOverviewCallback.
        MenuController.SP.SectorLoadingScreen.SetActive(true);
        ParameterCollection prms = new ParameterCollection();
        prms.Add("module", "Sector");
        prms.Add("action", "getOverview");
        prms.Add("id", id);
        NetworkController.SP.AddRequest(prms, this.SectorOverviewCallback);
    }

    /// <summary>
    /// Sends a start simulation request for the given sector id to the server
    /// </summary>
    /// <param name="sectorId">The sector id to simulate</param>
    public void StartSimulationRequest(string sectorId)
    {
        // This request uses the key "sectorId" instead of "id", but its response takes the same
        // sector visit path.
        MenuController.SP.SectorLoadingScreen.SetActive(true);
        ParameterCollection prms = new ParameterCollection();
        prms.Add("module", "Fight");
        prms.Add("action", "startSimulation");
        prms.Add("sectorId", sectorId);
        NetworkController.SP.AddRequest(prms, this.SectorOverviewCallback);
    }

    /// <summary>
    /// Update map and player data
    /// </summary>
    /// <param name="table">The data table</param>
    public void VisitSectorUpdate(JsonObject table)
    {
        // destroy infos
        if (MenuController.SP.InfoDisplays != null)
        {
            // Unity's Destroy defers the actual removal until later in the frame, so the object
            // still exists for the rest of this call.
            Destroy(MenuController.SP.InfoDisplays);
        }

        // Player data is applied before any sector objects are rebuilt.
        if (table.ContainsKey("playerData"))
        {
            NetworkFunctionsPlayer.SP.UpdatePlayerData(table.GetObject("playerData"));
        }

        if (table.ContainsKey("sectorData"))
        {
            // Each building's info display timer is stopped before its GameObject is destroyed.
            foreach (System.Collections.Generic.KeyValuePair<string, Building.BuildingData> kvp in Building.SP.SectorBuildings)
            {
                kvp.Value.Building.gameObject.GetComponent<AbstractBuilding>().DestroyInfoDisplayTime();
                Destroy(kvp.Value.Building.gameObject);
            }

            // Clearing happens only after the loop, because changing a Dictionary while a foreach
            // walks it throws.
            Building.SP.SectorBuildings.Clear();
            // The selected building is replaced with an empty value so it no longer refers to a
            // destroyed object.
            Building.SP.CurrentBuilding = new Building.BuildingData();

            // reset destroyed buildings
            for (int i = 0; i < BuildingController.SP.DestroyedBuildings.Count; i++)
            {
                // Entries may already be null, and Unity also compares destroyed objects equal to
                // null, so these are skipped.
                if (BuildingController.SP.DestroyedBuildings[i] != null)
                {
                    Destroy(BuildingController.SP.DestroyedBuildings[i].gameObject);
                }
            }

            BuildingController.SP.DestroyedBuildings.Clear();

            foreach (System.Collections.Generic.KeyValuePair<string, Obstacle.ObstacleData> kvp in Obstacle.SP.SectorObstacles)
            {
                // Obstacles are torn down the same way as buildings, with the timer stopped before
                // the object is destroyed.
                kvp.Value.Obstacle.gameObject.GetComponent<AbstractObstacles>().DestroyInfoDisplayTime();
                Destroy(kvp.Value.Obstacle.gameObject);
            }

            Obstacle.SP.SectorObstacles.Clear();

            // clear army
            foreach (System.Collections.Generic.KeyValuePair<int, GameObject> kvp in FightingCharacterController.SP.Army)
            {
                Destroy(kvp.Value);
            }

            // set sector data
            NetworkFunctionsPlayer.SP.UpdateSectorData(table.GetObject("sectorData"));

            // Units and spells are replaced only when the sector data carries them; otherwise the
            // previous information stays in place.
            if (table.GetObject("sectorData").ContainsKey("ownUnits"))
            {
                FightingUnits.SP.FightingUnitsInformation = NetworkFunctionsFightingUnits.SP.UpdateFightingUnitsData(table.GetObject("sectorData").GetArray("ownUnits"));
            }

            if (table.GetObject("sectorData").ContainsKey("ownSpells"))
            {
                FightingSpells.SP.FightingSpellsInformation = NetworkFunctionsFightingSpells.SP.UpdateFightingSpellsData(table.GetObject("sectorData").GetArray("ownSpells"));
            }

            // reset timer events
            TimerController.TimeEvents.Clear();
            // Sector data is re-initialised after the timer events are cleared and before
            // buildings and obstacles are rebuilt.
            Sector.SP.InitData();

            // update sector with new sector data
            NetworkFunctionsBuildings.SP.UpdateAllBuildings(table.GetObject("sectorData"));
            // For buildings and obstacles alike, sectorData is parsed into the model first and the
            // controller's update is called afterwards.
            BuildingController.SP.UpdateAllBuildings();

            NetworkFunctionsObstacle.SP.UpdateObstacleData(table.GetObject("sectorData").GetArray("blocks"));
            ObstacleController.SP.UpdateAllObstacles();
        }

        // destroy unit and spell items in action hud
        foreach (System.Collections.Generic.KeyValuePair<int, GameObject> kvp in UnitHUD.SP.UnitItems)
        {
            // The action HUD items are destroyed and cleared on every visit, whether or not
            // sectorData was present.
            Destroy(kvp.Value.gameObject);
        }

        UnitHUD.SP.UnitItems.Clear();

        foreach (System.Collections.Generic.KeyValuePair<int, GameObject> kvp in SpellHUD.SP.SpellItems)
        {
            Destroy(kvp.Value.gameObject);
        }

        SpellHUD.SP.SpellItems.Clear();

        // Unit and spell data, the character parent and the storage building list are reset on
        // every visit, before the fight or home branch runs.
        FightingCharacterController.SP.ResettUnitData();
        FightingSpellController.SP.ResettSpellData();
        FightingCharacterController.SP.DestroyCharacterParent();
        NetworkFunctionsFightingUnits.SP.StorageBuildings.Clear();

        CitizenSpawnController.SP.Deactivate();

        // switch to sector
        Fight.SP.StartFight = false;

        // A fight is set up when the current sector is not owned by the player or a base test is
        // running; otherwise the player's own sector is shown.
        if (!Sector.SP.CurrentSector.IsOwner || Fight.SP.IsBaseTest)
        {
            // build fight info data
            Fight.CurrentFightingData currentFightingData = new Fight.CurrentFightingData();
            currentFightingData.IsFriendFight = false;

            // fight rewards
            System.Collections.Generic.List<ResourceCheck.ResourceCostsData> fightReward = new System.Collections.Generic.List<ResourceCheck.ResourceCostsData>();

            // Sector resources take precedence: enemy player data is read only when the sector has
            // no "resources"; a sector with resources has no enemy player.
            if (table.ContainsKey("sectorData") && table.GetObject("sectorData").ContainsKey("resources"))
            {
                // The previous enemy is cleared, so a resource sector never shows the opponent
                // from an earlier fight.
                Fight.SP.CurrentEnemy = default(Fight.EnemyData);
                JsonArray jsonResources = table.GetObject("sectorData").GetArray("resources");
                for (int idx = 0; idx < jsonResources.Count; ++idx)
                {
                    JsonObject jsonRessource = (JsonObject)jsonResources[idx];

                    ResourceCheck.ResourceCostsData ressource = new ResourceCheck.ResourceCostsData();
                    ressource.Resource = (GameResources.RessourceTyp)jsonRessource.GetInt("resource");
                    ressource.Amount = (int)jsonRessource.GetInt("amount");
                    fightReward.Add(ressource);
                }
            }
            else if (table.ContainsKey("fightPlayer"))
            {
                // When neither "resources" nor "fightPlayer" is present, CurrentEnemy keeps its
                // old value and the reward list stays empty.
                Fight.EnemyData enemy = new Fight.EnemyData();
                enemy.Id = table.GetObject("fightPlayer").GetString("id");
                enemy.Name = table.GetObject("fightPlayer").GetString("name");
                enemy.Xp = (int)table.GetObject("fightPlayer").GetInt("score");
                enemy.Level = (int)table.GetObject("fightPlayer").GetInt("level");
                enemy.AvatarId = (int)table.GetObject("fightPlayer").GetInt("avatar");
                enemy.Fame = (int)table.GetObject("fightPlayer").GetInt("fame");
                enemy.League = (int)table.GetObject("fightPlayer").GetInt("league");
                enemy.HomeSector = table.GetObject("fightPlayer").GetString("sector");
                enemy.FameWin = (int)table.GetObject("fightPlayer").GetObject("fight").GetInt("fameWin");
                enemy.FameLoose = (int)table.GetObject("fightPlayer").GetObject("fight").GetInt("fameLoose");

                enemy.FightRewards = new System.Collections.Generic.List<ResourceCheck.ResourceCostsData>();

                if (table.GetObject("fightPlayer").GetObject("fight").ContainsKey("maxResources"))
                {
                    JsonArray jsonResources = table.GetObject("fightPlayer").GetObject("fight").GetArray("maxResources");
                    for (int idx = 0; idx < jsonResources.Count; ++idx)
                    {
                        JsonObject jsonRessource = (JsonObject)jsonResources[idx];
                        ResourceCheck.ResourceCostsData ressource = new ResourceCheck.ResourceCostsData();
                        ressource.Resource = (GameResources.RessourceTyp)jsonRessource.GetInt("resource");
                        ressource.Amount = (int)jsonRessource.GetInt("amount");

                        enemy.FightRewards.Add(ressource);
                        // Each reward goes into both the enemy's own list and the list later
                        // passed to the fight data and HUD.
                        fightReward.Add(ressource);
                    }
                }

                Fight.SP.CurrentEnemy = enemy;
            }

            if (table.ContainsKey("fightData"))
            {
                // Both flags are required; a missing "active" or "won" throws at Value.
                currentFightingData.Active = table.GetObject("fightData").GetBool("active").Value;
                currentFightingData.Won = table.GetObject("fightData").GetBool("won").Value;
                currentFightingData.BoostLoot = false;

                // It can happen that the timer gets negative so we have to check that
                if (!Sector.SP.CurrentSector.OwnerId.Equals(string.Empty) &&
                    !Sector.SP.CurrentSector.OwnerId.Equals(Player.SP.CurrentPlayerData.Id))
                {
                    // A countdown is used only when another player owns the sector. A timeout of 0
                    // starts a fresh countdown of 10 outside the tutorial and 0 inside it.
                    if (table.GetObject("fightData").GetInt("timeout") == 0 && table.GetObject("fightData").GetInt("timeout") != null)
                    {
                        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
                        {
                            currentFightingData.Timeout = 10; // start the attack countdown
                        }
                        else
                        {
                            currentFightingData.Timeout = 0;
                        }

                        currentFightingData.IsContdown = true; // toggle time display from current time to countdown
                    }
                    else
                    {
                        // Otherwise the timeout is an absolute timestamp and the remaining time is
                        // derived from it: a timeout of 1000 at a current timestamp of 940 leaves
                        // 60.
                        currentFightingData.Timeout = (int)table.GetObject("fightData").GetInt("timeout") - TimerController.GetTimestamp();
                        currentFightingData.IsContdown = false;
                    }
                }
                else
                {
                    currentFightingData.IsContdown = false;
                }

                currentFightingData.Finished = false;
                currentFightingData.IsFriendFight = false;

                // The flag turns false as soon as any building is marked destroyed, so it stays
                // true only when none are destroyed, including for an empty array.
                bool buildingsAlive = true;
                JsonArray jsonBuildings = table.GetObject("fightData").GetArray("buildings");
                for (int i = 0; i < jsonBuildings.Count; ++i)
                {
                    JsonObject jsonBuilding = (JsonObject)jsonBuildings[i];
                    if (jsonBuilding.GetBool("destroyed").Value)
                    {
                        buildingsAlive = false;
                    }
                }

                currentFightingData.BuildingsAlive = buildingsAlive;
                currentFightingData.UnitsAlive = (int)table.GetObject("fightData").GetInt("unitsAlive");
                currentFightingData.SetUnits = (int)table.GetObject("fightData").GetInt("units");
            }
            else
            {
                currentFightingData.Active = false;
                currentFightingData.Finished = false;
            }

            // clear buildings
            Fight.SP.CurrentActiveUnits = 0;
            // The lists are rebuilt from the sector buildings loaded above, with walls kept apart
            // from every other building type.
            Fight.SP.FightBuildings = new System.Collections.Generic.List<string>();
            Fight.SP.FightWalls = new System.Collections.Generic.List<string>();
            foreach (System.Collections.Generic.KeyValuePair<string, Building.BuildingData> kvp in Building.SP.SectorBuildings)
            {
                if (kvp.Value.Type == Building.BuildingTypes.wall)
                {
                    Fight.SP.FightWalls.Add(kvp.Value.ID);
                }
                else
                {
                    Fight.SP.FightBuildings.Add(kvp.Value.ID);
                }
            }

            currentFightingData.ResourceReward = fightReward;

            Fight.SP.FightInformation = currentFightingData;

            FightHUD.SP.SetReward(fightReward);
            // Background track 1 is used for fights and track 0 for the player's own sector.
            SoundController.SP.SwitchBackgroundMusic(1);
            FightHUD.SP.Init();
            Fight.SP.SetUnits = true;
            FightingCharacterController.SP.UnitLandingPlace.SetActive(true);
            FightingCharacterController.SP.UnitLandingPlaceFont.SetActive(true);
        }
        else
        {
            // the bases need to be spawned 
            CitizenSpawnController.SP.Activate();
            // The visited friend is cleared, and the player data is copied, changed and stored
            // back so the visit flag is actually reset.
            Friends.SP.CurrentVisitedFriend = default(Friends.FriendData);
            Player.PlayerData playerData = Player.SP.CurrentPlayerData;
            playerData.PlayerInteraction.IsVisitFriend = false;
            Player.SP.CurrentPlayerData = playerData;
            NetworkFunctionsPlayer.SP.PlayerHUD();
            SoundController.SP.SwitchBackgroundMusic(0);
            FightingCharacterController.SP.UnitLandingPlace.SetActive(false);
        }

        // The camera is centred on the same point in both branches.
        CameraController.Instance.CenterCamera(new Vector3(25, 0, 25), 1);

        // check whether user needs to do an action for the tutorial
        if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            // Step 17 is advanced here, inside VisitSectorUpdate, before SectorOverviewCallback
            // runs its own tutorial check for steps 2 and 18.
            if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 17)
            {
                TutorialController.SP.ChangeTutorialStep();
            }
        }
    }
    #endregion

    // Use this for initialization
    private void Awake()
    {
        // init singelton
        if (SP == null)
        {
            // Only the first instance to wake becomes SP; later instances leave it unchanged.
            SP = this;
        }
    }

    /// <summary>
    /// Callback for a map overview
    /// </summary>
    /// <param name="response">The result from server in json format</param>
    private void MapOverviewCallback(IJsonResult response)
    {
        // "mapData" is read unconditionally, while "mapList" is optional and only refreshed when
        // present.
        JsonObject json = response.ToObject();
        this.SectorMapUpdate(json.GetObject("mapData"));

        if (json.ContainsKey("mapList"))
        {
            NetworkFunctionsPlayer.SP.UpdateMapListData(json.GetArray("mapList"));
        }

        // If no list entry matches the current map id, the previous CurrentMapId and
        // CurrentMapOrder remain; if several match, the last one wins.
        foreach (System.Collections.Generic.KeyValuePair<int, Map.MapListData> kvp in Map.SP.MapList)
        {
            if (Map.SP.CurrentMapData.Id.Equals(kvp.Value.Id))
            {
                Map.SP.CurrentMapId = kvp.Value.Id;
                Map.SP.CurrentMapOrder = kvp.Value.Order;
            }
        }

        // The window is refreshed only after map data and map list have both been updated.
        SectorOverviewWindow.SP.SetTerritories();
    }

    /// <summary>
    /// Callback for a sector list
    /// </summary>
    /// <param name="response">The result from server in json format</param>
    private void SectorListCallback(IJsonResult response)
    {
        JsonObject json = response.ToObject();

        JsonArray jsonSectors = json.GetArray("sectorList");

        // The overview is cleared and then refilled in the order the server sends.
        Sector.SP.SectorOverview.Clear();

        for (int i = 0; i < jsonSectors.Count; ++i)
        {
            JsonObject jsonSector = (JsonObject)jsonSectors[i];

            Sector.SectorData currentSector = new Sector.SectorData();
            currentSector.Id = jsonSector.GetString("id");
            currentSector.Name = jsonSector.GetString("name");

            // Only the step type sets IsStep; a missing "type" compares as not equal and leaves it
            // false.
            if (jsonSector.GetInt("type") == (int)Map.SectorTypes.step)
            {
                currentSector.IsStep = true;
            }
            else
            {
                currentSector.IsStep = false;
            }

            Sector.SP.SectorOverview.Add(currentSector);
        }

        // init sector list
        SectorList.SP.Init();

        // open menu
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.sectorList);
    }

    /// <summary>
    /// Callback for a sector overview
    /// </summary>
    /// <param name="response">The result from server in json format</param>
    private void SectorOverviewCallback(IJsonResult response)
    {
        // The sector is rebuilt first, then fight quests are checked, then tutorial steps are
        // advanced, and only after that is the loading screen hidden.
        this.VisitSectorUpdate(response.ToObject());
        QuestController.SP.CheckFightQuestStates();

        // check whether user needs to do an action for the tutorial
        if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 2 ||
                Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 18)
            {
                TutorialController.SP.ChangeTutorialStep();
            }
        }

        // This hides the screen shown by SectorOverviewRequest and StartSimulationRequest; it is
        // also hidden after NextSectorRequest, which never showed it.
        MenuController.SP.SectorLoadingScreen.SetActive(false);

        // Every visit ends with the bottom menus shown and all friend panels hidden.
        PlayerDataHUD.SP.MenuBottomLeft.SetActive(true);
        PlayerDataHUD.SP.MenuBottomRight.SetActive(true);
        PlayerDataHUD.SP.MenuBottom.SetActive(true);

        PlayerDataHUD.SP.FriendList.SetActive(false);
        PlayerDataHUD.SP.FriendActivities.SetActive(false);
        PlayerDataHUD.SP.FriendListMenu.SetActive(false);
        PlayerDataHUD.SP.FriendInfo.SetActive(false);
        PlayerDataHUD.SP.FriendListCloseBTN.SetActive(false);
    }
}
