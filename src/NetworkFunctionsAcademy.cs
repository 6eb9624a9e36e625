/*
 * Sends Academy-module requests to the server and turns the JSON replies into client state: the
 * available upgrades in Academy.SP.AcademyUpgrades, the queued productions in
 * Academy.SP.AcademyProductions, two timers per building in TimeEvents and TimeAll, and the
 * building's animation flag. Each request method stores the building id in BuildingId and queues a
 * request through NetworkController.SP together with a callback. Each callback passes parts of the
 * response to SetProductionForBuilding or SetAvailableUpgradesForBuilding, then hands storage and
 * player data to NetworkFunctionsPlayer. BuildingId is overwritten by every request, so when a
 * reply arrives it holds the id of the most recent request. The academy window is redrawn only
 * while the building overview menu shows the affected building.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Assets;

/// <summary>
/// provides the server->client communications needed for Academy-module
/// </summary>
public class NetworkFunctionsAcademy : MonoBehaviour
{
	/// <summary>
	/// The SingletonPattern.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static NetworkFunctionsAcademy SP;


    /// <summary>
    /// Gets or sets the building ID.
    /// </summary>
    /// <value>
    /// The building ID.
    /// </value>
	public string BuildingId { get; set; }

    #region MonoBehaviour

    /// <summary>
    /// Awake() is called one time at startup.
    /// </summary>
    private void Awake()
    {
        // set singleton
        if (SP == null)
            SP = this;
    }

    #endregion

    #region Requests

    /// <summary>
    /// Check for a upgrade finished request.
    /// </summary>
	/// <param name="buildingID">Building ID string.</param>
	public void CheckForUpgradesRequest(string buildingID)
    {
        // The "module" and "action" pair selects the server handler, and "buildingId" names the
        // academy the handler works on.
        ParameterCollection parameters = new ParameterCollection();
        parameters.Add("module", "Academy");
        parameters.Add("action", "checkForResearch");
        parameters.Add("buildingId", buildingID.ToString());

		// Remembered so that SetAvailableUpgradesForBuilding can later compare it with the
		// building shown in the overview window.
		BuildingId = buildingID;

        // CheckForUpgradesCallback reads "buildingData" from the reply and takes the optional
        // "researches", "storageData" and "playerData" keys when they are present.
        NetworkController.SP.AddRequest(parameters, CheckForUpgradesCallback, false, false);
    }

    /// <summary>
	/// Finishs the production request.
    /// </summary>
	/// <param name="buildingID">Building ID string.</param>
	/// <param name="ident">Finished production ID.</param>
	public void FinishProductionRequest(string buildingID, string ident)
    {
        ParameterCollection parameters = new ParameterCollection();
        parameters.Add("module", "Academy");
        parameters.Add("action", "finishProduction");
        parameters.Add("buildingId", buildingID);
        parameters.Add("ident", ident);

		BuildingId = buildingID;

        // Reuses CheckForUpgradesCallback, so finishing a production refreshes productions,
        // timers, researches, storage and player data the same way a plain check does.
        NetworkController.SP.AddRequest(parameters, CheckForUpgradesCallback, false, false);
    }

    /// <summary>
    /// Request upgrades for a building.
    /// </summary>
	/// <param name="buildingID">Building ID string.</param>
	public void GetUpgradesRequest(string buildingID)
    {
        ParameterCollection parameters = new ParameterCollection();
        parameters.Add("module", "Academy");
        parameters.Add("action", "getResearches");
        parameters.Add("buildingId", buildingID);

		BuildingId = buildingID;

        // GetUpgradesCallback passes the whole reply on, and SetAvailableUpgradesForBuilding reads
        // the "researches" array from it.
        NetworkController.SP.AddRequest(parameters, GetUpgradesCallback, false, false);
    }

    /// <summary>
    /// Sets the available upgrades for building.
    /// </summary>
	/// <param name="table">The response.</param>
    public void SetAvailableUpgradesForBuilding(JsonObject table)
    {
		// check available researches
		Academy.SP.AcademyUpgrades.Clear();
		// Replaces the dictionary with a new one built from "researches". The Clear above only
		// empties the previous instance, so code that still holds that instance sees it empty.
		Academy.SP.AcademyUpgrades = UpdateUpgradeData(table.GetArray("researches"));
		

		//upate academy window
		 if(MenuController.SP.GetState() == MenuController.MenuStates.buildingOverview
				&& BuildingId == BuildingOverviewWindow.SP.GetBuildingId())
			AcademyWindow.SP.SetTab (AcademyWindow.SP.GetTabId ());
    }

    /// <summary>
	/// Updates the productions and timers of a building.
    /// </summary>
	/// <param name="table">The building data.</param>
	public void SetProductionForBuilding(JsonObject table)
    {
		// The table must carry "id" and a "data" object with "productions", "maxProductions" and
		// "totalSkipCosts". Productions are kept in server order, and the code below treats index
		// 0 as the running one and the last index as the one that finishes last.
		JsonArray productions = table.GetObject("data").GetArray("productions");
		List<Academy.AcademyProduction> currProductions = new List<Academy.AcademyProduction>();
		
		//query all productions:
		for(int i = 0; i < productions.Count; i++) 
		{
			JsonObject production = (JsonObject)productions[i];
			Academy.AcademyProduction pro = new Academy.AcademyProduction();
			pro.Ident = production.GetString ("ident");
			pro.UpgradeID = production.GetString ("researchId");
			pro.SkipCosts = production.GetInt ("skipCosts").Value;
			pro.StartTime = production.GetInt ("startTime").Value;
			pro.EndTime = production.GetInt ("endTime").Value;

			currProductions.Add (pro);
		}

		// These flags record whether an existing timer for this building was updated, so that a
		// new timer is added only when none matched.
		bool addedEventTime = false;
		bool addedAllTime = false;

		//first new timer
		if (currProductions.Count > 0) {
			// TimeEvents tracks only the first production. For example, with productions 100..160
			// and 160..250 and a timestamp of 130, this entry gets 100..160 with 30 remaining,
			// while the TimeAll entry below gets 100..250 with 120 remaining.
			for (int i = 0; i < Academy.SP.TimeEvents.Count; i++) {
				if ( Academy.SP.TimeEvents [i].ObjectReference == table.GetString ("id") ) {
					Academy.SP.TimeEvents[i].StartTime = currProductions[0].StartTime;
					Academy.SP.TimeEvents[i].EndTime = currProductions[0].EndTime;
					// Remaining time is the server end time minus the local timestamp. It is
					// negative when the end time has already passed.
					Academy.SP.TimeEvents[i].RemainingTime = Academy.SP.TimeEvents [i].EndTime - TimerController.GetTimestamp ();
					addedEventTime = true;
					break;
				}
			}

			if (!addedEventTime) {
				TimerController.Timer timer = new TimerController.Timer ();
				timer.ObjectReference = table.GetString ("id");
				timer.StartTime = currProductions[0].StartTime;
				timer.EndTime = currProductions[0].EndTime;
				timer.RemainingTime = timer.EndTime - TimerController.GetTimestamp ();
				Academy.SP.TimeEvents.Add (timer);
			}

			//overall timer
			for (int i = 0; i < Academy.SP.TimeAll.Count; i++) {
				if ( Academy.SP.TimeAll [i].ObjectReference == table.GetString ("id") ) {
					Academy.SP.TimeAll[i].StartTime = currProductions[0].StartTime;
					Academy.SP.TimeAll[i].EndTime = currProductions[currProductions.Count-1].EndTime;
					Academy.SP.TimeAll[i].RemainingTime = Academy.SP.TimeAll [i].EndTime - TimerController.GetTimestamp ();
					addedAllTime = true;
					break;
				}
			}
			
			if (!addedAllTime) {
				TimerController.Timer timer = new TimerController.Timer ();
				timer.ObjectReference = table.GetString ("id");
				timer.StartTime = currProductions[0].StartTime;
				timer.EndTime = currProductions[currProductions.Count-1].EndTime;
				timer.RemainingTime = timer.EndTime - TimerController.GetTimestamp ();
				Academy.SP.TimeAll.Add (timer);
			}

			// set production animation
			if (Building.SP.SectorBuildings.ContainsKey(table.GetString ("id"))) {
				// IsProducing is set even when the building has no GameObject. The animation is
				// started only when a GameObject with an AbstractBuilding component exists.
				Building.SP.SectorBuildings [table.GetString ("id")].IsProducing = true;
				if (Building.SP.SectorBuildings [table.GetString ("id")].Building != null
					&& Building.SP.SectorBuildings [table.GetString ("id")].Building.GetComponent<AbstractBuilding> () != null)
					Building.SP.SectorBuildings [table.GetString ("id")].Building.GetComponent<AbstractBuilding> ().ActivateModelAnimation ();
			}

		} else {
			//remove production animation
			if (Building.SP.SectorBuildings.ContainsKey(table.GetString ("id"))) {
				// An empty production list means the academy is idle: its animation is stopped and
				// both of its timers are removed.
				Building.SP.SectorBuildings [table.GetString ("id")].IsProducing = false;
				if (Building.SP.SectorBuildings [table.GetString ("id")].Building != null
					&& Building.SP.SectorBuildings [table.GetString ("id")].Building.GetComponent<AbstractBuilding>() != null) 
					Building.SP.SectorBuildings [table.GetString ("id")].Building.GetComponent<AbstractBuilding>().DeactivateModelAnimation();
			}
			//remove timer
			for (int i = 0; i < Academy.SP.TimeEvents.Count; i++) {
				if ( Academy.SP.TimeEvents [i].ObjectReference == table.GetString ("id") ) {
					// The loop stops right after RemoveAt, so at most one timer per building is
					// removed from each list and the shifted indexes are never read.
					Academy.SP.TimeEvents.RemoveAt(i);
					break;
				}
			}
			//remove timer
			for (int i = 0; i < Academy.SP.TimeAll.Count; i++) {
				if ( Academy.SP.TimeAll [i].ObjectReference == table.GetString ("id") ) {
					Academy.SP.TimeAll.RemoveAt(i);
					break;
				}
			}
		}

		// The AcademyInfo entry for this building is updated in place if it exists, otherwise it
		// is created. In both cases ProductionUpgrades is replaced by the freshly parsed list.
		if (Academy.SP.AcademyProductions.ContainsKey (table.GetString ("id"))) 
		{
			Academy.SP.AcademyProductions [table.GetString ("id")].MaxProductions = table.GetObject ("data").GetInt ("maxProductions").Value;
			Academy.SP.AcademyProductions [table.GetString ("id")].TotalSkipCosts = table.GetObject ("data").GetInt ("totalSkipCosts").Value;
			Academy.SP.AcademyProductions [table.GetString ("id")].ProductionUpgrades = currProductions;
		} 
		else 
		{
			Academy.AcademyInfo info = new Academy.AcademyInfo ();
			info.MaxProductions = table.GetObject ("data").GetInt ("maxProductions").Value;
			info.TotalSkipCosts = table.GetObject ("data").GetInt ("totalSkipCosts").Value;
			info.ProductionUpgrades = currProductions;
			Academy.SP.AcademyProductions.Add(table.GetString ("id"), info);
		}

		// Setting the current tab again redraws the academy window with the new data. This happens
		// only when the overview shows this building.
		if (MenuController.SP.GetState() == MenuController.MenuStates.buildingOverview 
			&& BuildingOverviewWindow.SP.GetBuildingId() == table.GetString ("id"))
			AcademyWindow.SP.SetTab (AcademyWindow.SP.GetTabId ());
    }

    /// <summary>
	/// Starts the production request.
    /// </summary>
	/// <param name="buildingID">Building ID string.</param>
	/// <param name="upgradeID">Upgrade ID.</param>
	/// <param name="buyWithCoins">Whether the production is paid with coins.</param>
	public void StartProductionRequest(string buildingID, string upgradeID, bool buyWithCoins)
    {
        ParameterCollection parameters = new ParameterCollection();
        parameters.Add("module", "Academy");
        parameters.Add("action", "startResearch");
        parameters.Add("researchId", upgradeID);
        parameters.Add("buildingId", buildingID);
        
		// The "locked" flag is sent only for coin purchases. For a normal purchase the key is left
		// out entirely.
		if (buyWithCoins)
			parameters.Add ("locked", 1);

		BuildingId = buildingID;

        // StartProductionCallback switches to the building overview if needed and then applies the
        // returned production state.
        NetworkController.SP.AddRequest(parameters, StartProductionCallback, false, false);
    }

	/// <summary>
	/// Builds a dictionary of upgrades keyed by ID, one entry per array element. The ID comes from
	/// "next.id" while a further step exists, or from "configId" at the maximum step.
	/// Dictionary.Add throws ArgumentException if two elements give the same ID.
	/// </summary>
	public Dictionary<string, Academy.AcademyData> UpdateUpgradeData(JsonArray array)
	{
		Dictionary<string, Academy.AcademyData> upgrades = new Dictionary<string, Academy.AcademyData>();
		for (int i = 0; i < array.Count; i++)
		{
			JsonObject element = (JsonObject)array[i];

			Academy.AcademyData academy = new Academy.AcademyData ();
			academy.Name = element.GetString("name");
			academy.Model = element.GetInt("configId").Value;
			academy.Type = (Academy.UpgradeTypes)element.GetInt("type").Value;
			academy.MaxSteps = element.GetInt("maxUpgrade").Value;
			
			academy.CurrentValues = default(Academy.CurrentResearchData);
			academy.CurrentValues.Step = element.GetObject("current").GetInt("upgrade").Value;
			academy.CurrentValues.Damage = element.GetObject("current").GetInt("damage").Value;
			academy.CurrentValues.Heal = (float)element.GetObject("current").GetDouble("heal").Value;
			academy.CurrentValues.Hitpoints = element.GetObject("current").GetInt("hp").Value;
			academy.CurrentValues.SpecialDamage = element.GetObject("current").GetInt("damageSpecial").Value;

			// Gold, haste, resurrect and spell duration are read only for spell upgrades. Other
			// types get zeros, so callers can read these fields without checking the type. Hit
			// points in "current" are read for every type.
			if (academy.Type == Academy.UpgradeTypes.spells) {
				academy.CurrentValues.Gold = (float)element.GetObject("current").GetDouble("gold").Value;
				academy.CurrentValues.Haste = (float)element.GetObject("current").GetDouble("haste").Value;
				academy.CurrentValues.Resurrect = (float)element.GetObject("current").GetDouble("resurrect").Value;
				academy.CurrentValues.SpellDuration = element.GetObject("current").GetInt("spellDuration").Value;
			} else  {
				academy.CurrentValues.Gold = 0.0f;
				academy.CurrentValues.Haste = 0.0f;
				academy.CurrentValues.Resurrect = 0.0f;
				academy.CurrentValues.SpellDuration = 0;
			} 

			academy.NextUpgrade = default(Academy.NextResearchData);
			// The list is always created, so Resources is empty rather than null when there is no
			// "next" object or no "resources" array.
			academy.NextUpgrade.Resources = new List<ResourceCheck.ResourceCostsData>();

			// A "next" object means another upgrade step is available. The step's cost, duration,
			// requirements and the "maxUpgradeConf" values are read only in this branch.
			if (((Hashtable)element).ContainsKey ("next")) {
				academy.ID = element.GetObject ("next").GetString ("id");
				academy.NextUpgrade.ProductionTime = element.GetObject ("next").GetInt ("buildDuration").Value;
				academy.NextUpgrade.Step = element.GetObject ("next").GetInt ("upgrade").Value;
				academy.NextUpgrade.RequiredLevel = element.GetObject ("next").GetInt ("requiredLevel").Value;
				academy.NextUpgrade.RequiredAcademyUpgrade = element.GetObject ("next").GetInt ("requiredBuildingLevel").Value;
				academy.NextUpgrade.Damage = element.GetObject ("next").GetInt ("damage").Value;
				academy.NextUpgrade.Heal = (float)element.GetObject ("next").GetDouble ("heal").Value;
				academy.NextUpgrade.SpecialDamage = element.GetObject ("next").GetInt ("damageSpecial").Value;

				if (academy.Type == Academy.UpgradeTypes.spells) {
					academy.NextUpgrade.Gold = (float)element.GetObject ("next").GetDouble ("gold").Value;
					academy.NextUpgrade.Haste = (float)element.GetObject ("next").GetDouble ("haste").Value;
					academy.NextUpgrade.Resurrect = (float)element.GetObject ("next").GetDouble ("resurrect").Value;
					academy.NextUpgrade.SpellDuration = element.GetObject ("next").GetInt ("spellDuration").Value;
					// For spell upgrades the next step's hit points are forced to zero instead of
					// being read. Other types read "hp" and zero the spell fields.
					academy.NextUpgrade.Hitpoints = 0;
				} else {
					academy.NextUpgrade.Gold = 0.0f;
					academy.NextUpgrade.Haste = 0.0f;
					academy.NextUpgrade.Resurrect = 0.0f;
					academy.NextUpgrade.SpellDuration = 0;
					academy.NextUpgrade.Hitpoints = element.GetObject ("next").GetInt ("hp").Value;
				}

				if (((Hashtable)element.GetObject ("next")).ContainsKey ("resources")) {
					JsonArray elements = element.GetObject ("next").GetArray ("resources");
					for (int j = 0; j < elements.Count; j++) {
						JsonObject costElement = (JsonObject)elements [j];
						ResourceCheck.ResourceCostsData costsData = new ResourceCheck.ResourceCostsData();
						costsData.Resource = (GameResources.RessourceTyp)costElement.GetInt ("resource").Value;
						costsData.Amount = costElement.GetInt ("amount").Value;
						academy.NextUpgrade.Resources.Add(costsData);
					}
				}

				// MaxUpgrade is filled only when a "next" step exists. At the maximum step it
				// keeps whatever value the AcademyData constructor gives it.
				academy.MaxUpgrade.Damage = element.GetObject ("maxUpgradeConf").GetInt ("damage").Value;
				academy.MaxUpgrade.Heal = (float)element.GetObject ("maxUpgradeConf").GetDouble ("heal").Value;
				academy.MaxUpgrade.SpecialDamage = element.GetObject ("maxUpgradeConf").GetInt ("damageSpecial").Value;

				if (academy.Type == Academy.UpgradeTypes.spells) {
					academy.MaxUpgrade.Gold = (float)element.GetObject ("maxUpgradeConf").GetDouble ("gold").Value;
					academy.MaxUpgrade.Haste = (float)element.GetObject ("maxUpgradeConf").GetDouble ("haste").Value;
					academy.MaxUpgrade.Resurrect = (float)element.GetObject ("maxUpgradeConf").GetDouble ("resurrect").Value;
					academy.MaxUpgrade.SpellDuration = element.GetObject ("maxUpgradeConf").GetInt ("spellDuration").Value;
					academy.MaxUpgrade.Hitpoints = 0;
				} else {
					academy.MaxUpgrade.Gold = 0.0f;
					academy.MaxUpgrade.Haste = 0.0f;
					academy.MaxUpgrade.Resurrect = 0.0f;
					academy.MaxUpgrade.SpellDuration = 0;
					academy.MaxUpgrade.Hitpoints = element.GetObject ("maxUpgradeConf").GetInt ("hp").Value;
				} 
				// Read from "next" after MaxUpgrade is filled. The order makes no difference,
				// because the two reads are independent.
				academy.NextUpgrade.PriceResourcesLocked = element.GetObject ("next").GetInt ("resourcesLocked").Value;

			} else {
				//when max level is reached the JsonObject just contains last upgrades values -> there is now "next"-object
				academy.ID = element.GetInt ("configId").Value.ToString ();
			}

			// The key is the ID chosen above, which is the next step's id or the configId as a
			// string.
			upgrades.Add (academy.ID, academy);
		}
		return upgrades;
	}

    #endregion

    #region Callbacks

    /// <summary>
    /// Called when checked if a upgrade is finished.
    /// </summary>
	/// <param name="response">The response.</param>
    private void CheckForUpgradesCallback(IJsonResult response)
    {
        // The reply must contain "buildingData". The other three keys are optional and are each
        // checked before use.
        JsonObject returnValue = response.ToObject();
		SetProductionForBuilding(returnValue.GetObject ("buildingData"));
		if (((Hashtable)returnValue).ContainsKey("researches"))
			SetAvailableUpgradesForBuilding(returnValue);
        if (((Hashtable)returnValue).ContainsKey("storageData"))
            NetworkFunctionsPlayer.SP.UpdateStorageData(returnValue.GetObject("storageData"));
        if (((Hashtable)returnValue).ContainsKey("playerData"))
            NetworkFunctionsPlayer.SP.UpdatePlayerData(returnValue.GetObject("playerData"));
        // Requests all units' data after every check or finish reply, whether or not anything
        // changed.
        NetworkFunctionsPlayer.SP.GetAllUnitsDataRequest();
    }

    /// <summary>
	/// Called when upgrades are requested.
    /// </summary>
	/// <param name="response">The response.</param>
    private void GetUpgradesCallback(IJsonResult response)
    {
        JsonObject returnValue = response.ToObject();
		// The whole reply is passed on, and its "researches" array replaces the stored upgrade
		// list.
		SetAvailableUpgradesForBuilding(returnValue);
    }

    /// <summary>
	/// Called when upgrade production is started.
    /// </summary>
	/// <param name="response">The response.</param>
    private void StartProductionCallback(IJsonResult response)
    {
		// Switching to the building overview first lets the state checks in
		// SetProductionForBuilding succeed, so the academy window can be refreshed when it shows
		// this building.
		if (MenuController.SP.GetState() != MenuController.MenuStates.buildingOverview)
			MenuController.SP.SwitchMenuState (MenuController.MenuStates.buildingOverview);

        JsonObject returnValue = response.ToObject();
		// Unlike CheckForUpgradesCallback, this reply is not checked for "researches", so the
		// stored upgrade list stays as it was.
		SetProductionForBuilding(returnValue.GetObject ("buildingData"));
        if (((Hashtable)returnValue).ContainsKey("storageData"))
            NetworkFunctionsPlayer.SP.UpdateStorageData(returnValue.GetObject("storageData"));
        if (((Hashtable)returnValue).ContainsKey("playerData"))
            NetworkFunctionsPlayer.SP.UpdatePlayerData(returnValue.GetObject("playerData"));
    }
    #endregion
}
