/*
 * Shows one map's territories as clickable items beside a panel for the selected territory, and
 * turns button clicks into menu switches and map network requests. SetTerritories rebuilds the
 * items under MapBG from Map.SP.CurrentMapData and then selects the territory flagged as next.
 * When an item is clicked, its TerritoryItemManager calls SetCurrentTerritory on the static SP
 * instance. SetCurrentTerritory repaints every item, rebuilds the resource icons and shows exactly
 * one of the Reward, Visit or NotAvailible panels, or none of them for an unknown id. The
 * territory list is only created when a scene with build index 1 loads, so that load has to happen
 * before SetTerritories runs.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Sector overview window
/// </summary>
public class SectorOverviewWindow : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the first instance only; later instances leave it pointing at the first one.
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public static SectorOverviewWindow SP;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UISprite ArrowPrevious;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UISprite Background;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UILabel FightsCountText;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UILabel FightsTimeText;
    /// <summary>
    /// Parent of the territory items; territory positions from the map data are applied as local
    /// positions under it.
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public Transform MapBG;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UILabel MapName;
    /// <summary>
    /// Panel shown only when the selected territory is neither conquered nor next.
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public GameObject NotAvailible;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public GameObject PointItem;
    /// <summary>
    /// Holds the icons of a conquered territory; SetCurrentTerritory sets repositionNow after
    /// filling it so the grid lays out the new children.
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UIGrid RessourceCollectGrid;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public GameObject RessourcePrefab;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UIGrid RessourceRewardGrid;
    /// <summary>
    /// Panel shown when the selected territory is next and not conquered, because the conquered
    /// case is tested first.
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public GameObject Reward;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public GameObject SectorItem;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public GameObject SectorListButton;
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public GameObject StepItem;
    /// <summary>
    /// Panel shown when the selected territory is conquered; OnClickVisitSector reads
    /// currentTerritory as a dictionary key, so it relies on a known territory being selected.
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public GameObject Visit;

    /// <summary>
    /// Icons from both grids share this list, so SetCurrentTerritory clears them together, and
    /// their names count up across both grids.
    /// </summary>
    private List<GameObject> resources = new List<GameObject>();
    /// <summary>
    /// Stays null until OnSceneLoaded sees build index 1; DeleteItems, SetTerritories and
    /// SetCurrentTerritory all read it.
    /// </summary>
    private List<GameObject> territories;
    /// <summary>
    /// Only a working slot for the item being built in the SetTerritories loop.
    /// </summary>
    private GameObject territory;

    /// <summary>
    /// Empty means nothing is selected; SetCurrentTerritory compares against it to skip repeated
    /// selections.
    /// </summary>
    private string currentTerritory = string.Empty;

    /// <summary>
    /// Delete all territory items
    /// </summary>
    public void DeleteItems()
    {
        // Destroys each item's GameObject before the list is emptied, so old items leave the scene
        // and not only the list.
        for (int i = 0; i < this.territories.Count; i++)
        {
            Destroy(this.territories[i].gameObject);
        }

        this.territories.Clear();
    }

    /// <summary>
    /// Builds the territory items of the current map and selects the next territory
    /// </summary>
    public void SetTerritories()
    {
        // Old items are removed first, so a map switch does not leave the previous map's items
        // under MapBG.
        this.DeleteItems();
        this.MapName.text = Map.SP.CurrentMapData.Name;
        // Clearing the selection lets the guard in SetCurrentTerritory pass even if the same key
        // is next again. For example, if "3" was selected and "3" is still next, the new items
        // would otherwise keep their prefab sprites.
        this.currentTerritory = string.Empty;
        // When no territory is next, this stays empty and matches the cleared selection, so the
        // final SetCurrentTerritory call returns without touching pictures or panels.
        string next = string.Empty;

        foreach (KeyValuePair<string, Map.TerritoryData> kvp in Map.SP.CurrentMapData.Territories)
        {
            // Step and point types get their own prefabs; every other type falls back to
            // SectorItem.
            if (kvp.Value.Type == Map.SectorTypes.step)
            {
                this.territory = Instantiate(this.StepItem, new Vector3(), new Quaternion()) as GameObject;
            }
            else if (kvp.Value.Type == Map.SectorTypes.point)
            {
                this.territory = Instantiate(this.PointItem, new Vector3(), new Quaternion()) as GameObject;
            }
            else
            {
                this.territory = Instantiate(this.SectorItem, new Vector3(), new Quaternion()) as GameObject;
            }

            // Setting parent this way keeps the world transform, so scale is reset to 1 and the
            // map position is applied as a local position afterwards.
            this.territory.transform.parent = this.MapBG;
            this.territory.transform.localScale = new Vector3(1, 1, 1);
            this.territory.transform.localPosition = new Vector3(kvp.Value.Position.x, kvp.Value.Position.y, 0);
            // The key stored here is what GetId returns when SetCurrentTerritory matches items to
            // the selection.
            this.territory.GetComponent<TerritoryItemManager>().SetData(kvp.Key);
            this.territory.name = "territory_" + kvp.Key;
            this.territories.Add(this.territory);

            // If several territories are flagged as next, the last one in dictionary enumeration
            // order is selected.
            if (kvp.Value.IsNext)
            {
                next = kvp.Key;
            }
        }

        this.SetCurrentTerritory(next);
    }

    /// <summary>
    /// Click event for close window
    /// </summary>
    public void OnClickClose()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }
    
    /// <summary>
    /// Click event for next map
    /// </summary>
    public void OnClickGetNextMap()
    {
        // Example: at order 4 with map orders 1 to 4 known, order 5 is missing, so a new map is
        // requested instead of an overview.
        int nextMapOrder = Map.SP.CurrentMapOrder + 1;
        if (Map.SP.MapList.ContainsKey(nextMapOrder))
        {
            NetworkFunctionsMap.SP.MapOverviewRequest(Map.SP.MapList[nextMapOrder].Id);
        }
        else
        {
            NetworkFunctionsMap.SP.NewMapRequest();
        }
    }

    /// <summary>
    /// Click event for previus map
    /// </summary>
    public void OnClickGetPreviousMap()
    {
        // Unlike the next-map button, a missing order does nothing; at order 1 the lookup for 0
        // fails and no request is sent.
        int previousMapOrder = Map.SP.CurrentMapOrder - 1;
        if (Map.SP.MapList.ContainsKey(previousMapOrder))
        {
            NetworkFunctionsMap.SP.MapOverviewRequest(Map.SP.MapList[previousMapOrder].Id);
        }
    }

    /// <summary>
    /// Click event for open sector list
    /// </summary>
    public void OnClickOpenSectorList()
    {
        NetworkFunctionsMap.SP.SectorListOverviewRequest();
    }

    /// <summary>
    /// Click event for start next fight
    /// </summary>
    public void OnClickStartFight()
    {
        // With zero fights left, the buy window opens instead, with sectorOverview passed as the
        // first Init argument.
        if (Player.SP.CurrentPlayerData.FightsInfo.CurrentFights > 0)
        {
            // Cleared before the menu switch and the next sector request are made.
            Fight.SP.SetUnits = false;

            MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
            NetworkFunctionsMap.SP.NextSectorRequest(Map.SP.CurrentMapId);
        }
        else
        {
            BuyFightWindow.SP.Init(MenuController.MenuStates.sectorOverview, false);
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.buyFights);
        }
    }

    /// <summary>
    /// Click event for visit sector
    /// </summary>
    public void OnClickVisitSector()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
        // Throws KeyNotFoundException if currentTerritory is empty or not a territory key.
        NetworkFunctionsMap.SP.SectorOverviewRequest(
            Map.SP.CurrentMapData.Territories[this.currentTerritory].SectorId);
    }

    /// <summary>
    /// Set territory data
    /// </summary>
    /// <param name="id">Selected territory</param>
    public void SetCurrentTerritory(string id)
    {
        // Selecting the current id again does nothing, so a second click on the same item neither
        // repaints nor rebuilds the resource icons.
        if (this.currentTerritory != id)
        {
            // The id is stored even when it is not a territory key, and the else branch below then
            // hides all panels.
            this.currentTerritory = id;

            if (Map.SP.CurrentMapData.Territories.ContainsKey(this.currentTerritory))
            {
                for (int i = 0; i < this.territories.Count; i++)
                {
                    // Every item is repainted: the selected one gets an active sprite and all
                    // others an inactive one, so only one item looks selected.
                    if (this.territories[i].
                        GetComponent<TerritoryItemManager>().GetId().Equals(this.currentTerritory))
                    {
                        // IsNext is tested before Conquered here, so a territory that is both
                        // shows the fight sprite. The panel code below tests Conquered first and
                        // shows Visit for the same territory.
                        if (Map.SP.CurrentMapData.Territories[
                            territories[i].
                            GetComponent<TerritoryItemManager>().GetId()].IsNext)
                        {
                            this.territories[i].
                                GetComponent<TerritoryItemManager>().SetFightActivePicture();
                        }
                        else if (Map.SP.CurrentMapData.Territories[
                            territories[i].
                            GetComponent<TerritoryItemManager>().GetId()].Conquered)
                        {
                            this.territories[i].
                                GetComponent<TerritoryItemManager>().SetActivePicture();
                        }
                        else
                        {
                            this.territories[i].
                                GetComponent<TerritoryItemManager>().
                                SetActiveNotAvailiblePicture();
                        }
                    }
                    else
                    {
                        if (Map.SP.CurrentMapData.Territories[
                            territories[i].
                            GetComponent<TerritoryItemManager>().GetId()].IsNext)
                        {
                            this.territories[i].
                                GetComponent<TerritoryItemManager>().SetFightInactivePicture();
                        }
                        else if (Map.SP.CurrentMapData.Territories[
                            territories[i].
                            GetComponent<TerritoryItemManager>().GetId()].Conquered)
                        {
                            this.territories[i].
                                GetComponent<TerritoryItemManager>().SetInactivePicture();
                        }
                        else
                        {
                            this.territories[i].
                                GetComponent<TerritoryItemManager>().
                                SetInactiveNotAvailiblePicture();
                        }
                    }
                }

                // Icons of the previous selection are destroyed in both grids before new ones are
                // added.
                if (this.resources.Count > 0)
                {
                    this.resources.ForEach((GameObject obj) =>
                    {
                        Destroy(obj);
                    });

                    this.resources.Clear();
                }

                // The counter template is translated, then its ##FightCount## marker is replaced;
                // with 3 fights left, the marker becomes "3".
                string fightCount = Translation.SP.GetTranslation("FIGHT_COUNTER");
                fightCount = fightCount.Replace(
                    "##FightCount##", Player.SP.CurrentPlayerData.FightsInfo.CurrentFights.ToString());
                FightsCountText.text = fightCount;

                // Remaining time is truncated to whole seconds, for example 125.7 becomes 125,
                // before it is formatted as hours, minutes and seconds.
                if (Player.SP.FightTimeEvent.RemainingTime > 0)
                {
                    FightsTimeText.text = Translation.SP.GetTranslation("NEXT_FIGHT") + " "
                    + TimeAddon.ConvertSecondsToTimeString(
                        (int)Player.SP.FightTimeEvent.RemainingTime,
                        TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
                }
                else
                {
                    FightsTimeText.text = Translation.SP.GetTranslation("MAXIMUM");
                }

                // Conquered wins over IsNext, so a conquered territory lists its rewards as
                // collectable icons next to Visit.
                if (Map.SP.CurrentMapData.Territories[this.currentTerritory].Conquered)
                {
                    this.Reward.SetActive(false);
                    this.Visit.SetActive(true);
                    this.NotAvailible.SetActive(false);

                    for (
                        int i = 0;
                        i < Map.SP.CurrentMapData.Territories[this.currentTerritory].ResourceReward.Count;
                        i++)
                    {
                        // Icon names are built from the enum's integer value, for example value 2
                        // gives "ressourceIcon_2".
                        SetCollectableResource(
                            Map.SP.CurrentMapData.Territories[
                                this.currentTerritory].ResourceReward[i].Resource,
                            Map.SP.CurrentMapData.Territories[
                                this.currentTerritory].ResourceReward[i].Amount,
                            "ressourceIcon_" + (int)Map.SP.CurrentMapData.Territories[
                                this.currentTerritory].ResourceReward[i].Resource);
                    }

                    // Asks the grid to lay out the icons just added.
                    this.RessourceCollectGrid.repositionNow = true;
                }
                else if (Map.SP.CurrentMapData.Territories[this.currentTerritory].IsNext)
                {
                    this.Reward.SetActive(true);
                    this.Visit.SetActive(false);
                    this.NotAvailible.SetActive(false);

                    for (int i = 0; i < Map.SP.CurrentMapData.Territories[
                        this.currentTerritory].ResourceReward.Count; i++)
                    {
                        SetResourceReward(
                            Map.SP.CurrentMapData.Territories[
                                this.currentTerritory].ResourceReward[i].Resource,
                            Map.SP.CurrentMapData.Territories[
                                this.currentTerritory].ResourceReward[i].Amount,
                            "ressourceIcon_" + (int)Map.SP.CurrentMapData.Territories[
                                this.currentTerritory].ResourceReward[i].Resource);
                    }

                    this.RessourceRewardGrid.repositionNow = true;
                }
                else
                {
                    // The territory exists but is neither conquered nor next, so no resource icons
                    // are built.
                    this.NotAvailible.SetActive(true);
                    this.Reward.SetActive(false);
                    this.Visit.SetActive(false);
                }
            }
            else
            {
                // For an unknown id, including empty, all three panels are hidden, while item
                // sprites, resource icons and the fight labels keep their previous state.
                this.Reward.SetActive(false);
                this.Visit.SetActive(false);
                this.NotAvailible.SetActive(false);
            }
        }
    }

    private void Awake()
    {
        // Only the first instance becomes SP, but every instance subscribes to sceneLoaded below.
        if (SP == null)
        {
            SP = this;
        }

        SceneManager.sceneLoaded += this.OnSceneLoaded;
    }

    private void Update()
    {
        // Refreshes the countdown every frame while this menu is open. Once remaining time reaches
        // zero it stops writing, so the label keeps its last countdown text until
        // SetCurrentTerritory runs again.
        if (MenuController.SP.GetState() == MenuController.MenuStates.sectorOverview
            && Player.SP.FightTimeEvent.RemainingTime > 0)
        {
            FightsTimeText.text = Translation.SP.GetTranslation("NEXT_FIGHT") + " "
                        + TimeAddon.ConvertSecondsToTimeString(
                            (int)Player.SP.FightTimeEvent.RemainingTime,
                            TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
        }
    }

    private void OnDestroy()
    {
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Checks the active scene rather than the scene passed in, and replaces the list with a
        // new empty one.
        if (SceneManager.GetActiveScene().buildIndex == 1)
        {
            this.territories = new List<GameObject>();
        }
    }

    /// <summary>
    /// Builds one icon in the collect grid at the grid origin; final placement is left to the grid
    /// reposition.
    /// </summary>
    private void SetCollectableResource(GameResources.RessourceTyp id, int amount, string icon)
    {
        GameObject resourceItem = Instantiate(
            this.RessourcePrefab, new Vector3(), new Quaternion()) as GameObject;
        resourceItem.transform.parent = this.RessourceCollectGrid.transform;
        resourceItem.transform.localScale = new Vector3(1, 1, 1);
        resourceItem.transform.localPosition = new Vector3();

        resourceItem.GetComponent<ResourceChildren>().SetResourceData(id, amount, icon);
        resourceItem.GetComponent<ResourceChildren>().SetResourceAmountAsString(
            Color.white, amount.ToString("n0", Player.SP.Culture_Info));
        // The name uses the shared count, so numbering continues across both grids.
        resourceItem.name = "ressource_" + this.resources.Count;
        this.resources.Add(resourceItem);
    }

    /// <summary>
    /// Same as SetCollectableResource, except that the icon is parented to the reward grid.
    /// </summary>
    private void SetResourceReward(GameResources.RessourceTyp id, int amount, string icon)
    {
        GameObject resourceItem = Instantiate(
            this.RessourcePrefab, new Vector3(), new Quaternion()) as GameObject;
        resourceItem.transform.parent = this.RessourceRewardGrid.transform;
        resourceItem.transform.localScale = new Vector3(1, 1, 1);
        resourceItem.transform.localPosition = new Vector3();

        resourceItem.GetComponent<ResourceChildren>().SetResourceData(id, amount, icon);
        resourceItem.GetComponent<ResourceChildren>().SetResourceAmountAsString(
            Color.white, amount.ToString("n0", Player.SP.Culture_Info));
        resourceItem.name = "ressource_" + this.resources.Count;
        this.resources.Add(resourceItem);
    }
}
