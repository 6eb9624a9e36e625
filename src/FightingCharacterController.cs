/*
 * Places fighting units where the player clicks during a sector fight, puts each non-healer into a
 * swarm around a nearby leader of the same unit type, and steers leaders toward enemy buildings.
 * OnClick checks the click against the tutorial, the unit cap, the stock and the fight state,
 * spawns the prefab under a shared parent, and records the unit in Army, Leaders, Swarms or
 * Healers. Leaders are queued in unitAIEvents, and Update moves the head of that queue one stage
 * per frame. ChooseNextTarget picks a building, CheckPath runs a grid search toward that
 * building's nearest attack point, and SetTargetData hands the result to the leader and its
 * followers. Destroyed walls queued through AddWall come first: while any are pending, Update
 * handles one per frame and runs no AI stage.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

/// <summary>
/// Other classes reach the per-fight unit bookkeeping through SP, which Awake sets. The
/// dictionaries are keyed by unit id, which is the value of count when the unit was placed.
/// </summary>
public class FightingCharacterController : MonoBehaviour
{
    /// <summary>
    /// Radius within which CreateNewTargetList looks for target buildings when the fight has more
    /// than 10 of them; with 10 or fewer the radius is 100 instead.
    /// </summary>
    private const int VISIBILITY = 60;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static FightingCharacterController SP;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject[] UnitHitEffect;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject UnitLandingPlace;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject UnitLandingPlaceFont;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject[] UnitPrefabs;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public int Type { get; set; }

    /// <summary>
    /// Every placed unit, healers included, keyed by the unit id given at placement.
    /// </summary>
    public Dictionary<int, GameObject> Army { get; set; }

    /// <summary>
    /// Healer units, which are also in Army; they never join a swarm or the AI queue.
    /// </summary>
    public Dictionary<int, GameObject> Healers { get; set; }

    /// <summary>
    /// Units that founded a swarm, keyed by unit id. Only leaders go through the AI queue;
    /// followers copy their leader's target.
    /// </summary>
    public Dictionary<int, GameObject> Leaders { get; set; }

    /// <summary>
    /// Swarm id to its members keyed by unit id; each swarm holds its leader as well as its
    /// followers.
    /// </summary>
    public Dictionary<int, Dictionary<int, GameObject>> Swarms { get; set; }

    /// <summary>
    /// For each leader, the building ids that CreateNewTargetList found within view when the leader
    /// last chose a target.
    /// </summary>
    public Dictionary<int, List<string>> Targets { get; set; }

    /// <summary>
    /// Scale for the wall penalty in CheckPath, overwritten for each blocked cell: 0.1 when
    /// breaking through would take more than 1000, else 1.
    /// </summary>
    private float blockWeight = 1;

    private float buildingDistance;

    private GameObject characterParent;

    /// <summary>
    /// Next unit id, also used in the object name. It grows only when a placement completes, and
    /// ResettUnitData sets it back to 0.
    /// </summary>
    private int count;

    /// <summary>
    /// Ids of destroyed walls waiting to be handled, in the order AddWall received them; Update
    /// takes one per frame.
    /// </summary>
    private List<string> destroyedWalls;

    /// <summary>
    /// Best distance found so far in a target scan. PositionCheck lowers it, and ChooseNextTarget
    /// sets it to 1000000 before each scan.
    /// </summary>
    private float distance;

    /// <summary>
    /// Set during OnClick when the new unit found a matching leader nearby.
    /// </summary>
    private bool isSwarmMember;

    private float maxDistance;

    /// <summary>
    /// Sum of SettlerAmount over the units placed since DestroyCharacterParent last ran.
    /// </summary>
    private int settlersCount;

    private bool setUnit;

    /// <summary>
    /// FIFO of leader AI events. Update works only on the head, and the stage handlers change or
    /// remove element 0, so they take the head to be the event for the unit they were called with.
    /// </summary>
    private List<AimSearch.UnitAIData> unitAIEvents;

    /// <summary>
    /// Queues a leader for a fresh target search, starting at the waiting stage. No check for an
    /// existing entry is made here; the informSwarm stage in Update checks before it calls this.
    /// </summary>
    public void AddUnit(int id)
    {
        AimSearch.UnitAIData data = new AimSearch.UnitAIData();
        data.UnitId = id;
        data.State = AimSearch.UnitAIState.waiting;
        this.unitAIEvents.Add(data);
    }

    /// <summary>
    /// Queues a wall id for Update, which then re-checks reachability for the fight buildings that
    /// wall was blocking.
    /// </summary>
    public void AddWall(string id)
    {
        this.destroyedWalls.Add(id);
    }

    /// <summary>
    /// Destroying the container also destroys every placed unit under it, because Unity destroys
    /// children with their parent. The field is not set to null, but once Unity has destroyed the
    /// object it compares equal to null, and OnClick then builds a new container. The dictionaries
    /// are cleared separately by ResettUnitData.
    /// </summary>
    public void DestroyCharacterParent()
    {
        if(this.characterParent != null)
        {
            Destroy(this.characterParent);
        }

        this.settlersCount = 0;
    }

    /// <summary>
    /// Returns the index of the attack point closest to unitPos by a linear scan. Only points
    /// nearer than 1000 can win, so an empty list, or one where every point is 1000 or more away,
    /// gives 0. Example: points (0,0) and (3,4) with the unit at (3,3) give distances of about 4.24
    /// and 1, so 1 is returned.
    /// </summary>
    public int GetNearestAttackPoints(List<Vector2> attackPoints, Vector2 unitPos)
    {
        int attackPoint = 0;
        float distance = 1000;

        for(int i = 0; i < attackPoints.Count; i++)
        {
            if(Vector2.Distance(unitPos, attackPoints[i]) < distance)
            {
                attackPoint = i;
                distance = Vector2.Distance(unitPos, attackPoints[i]);
            }
        }

        return attackPoint;
    }

    /// <summary>
    /// Handles a click at a world position by checking each condition in order and placing a unit
    /// only if all of them pass. A unit cap or stock failure shows a placement error at the clamped
    /// position, the other failed checks do nothing, and any exception is caught below.
    /// </summary>
    public void OnClick(Vector3 pos)
    {
        try
        {
            if(!this.setUnit && this.Type > 0)
            {
                // Marks a placement as in progress so that a second click cannot place a unit
                // before this one is done. It is cleared again at the end of this block, or in
                // the catch.
                this.setUnit = true;
                // During the tutorial only the listed pairs of tutorial step and unit key may be
                // placed, for example key 9 at step -3, or key 1 at steps -6 to -8 and 18. Outside
                // the tutorial any key passes.
                if(Player.SP.CurrentPlayerData.Tutorial.IsTutorial && ((Player.SP.CurrentPlayerData.Tutorial.TutorialStep == -3 && this.Type == 9)
                    || (Player.SP.CurrentPlayerData.Tutorial.TutorialStep == -4 && this.Type == 2)
                    || (Player.SP.CurrentPlayerData.Tutorial.TutorialStep == -5 && this.Type == 12)
                    || ((Player.SP.CurrentPlayerData.Tutorial.TutorialStep == -6 || Player.SP.CurrentPlayerData.Tutorial.TutorialStep == -7 || Player.SP.CurrentPlayerData.Tutorial.TutorialStep == -8)
                    && this.Type == 1) || (Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 18 && this.Type == 1))
                    || !Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
                {
                    // Clamped into the sector before any check, so that both the error markers and
                    // the unit land inside it.
                    Vector3 position = this.CheckPosition(pos);
                    // The active unit cap is skipped during the tutorial; otherwise error code 1
                    // is shown once CurrentActiveUnits reaches MaximumActiveUnits.
                    if(Player.SP.CurrentPlayerData.Tutorial.IsTutorial || ((Fight.SP.CurrentActiveUnits) < Player.SP.CurrentPlayerData.FightsInfo.MaximumActiveUnits))
                    {
                        // Error code 2 is shown when no units of the selected kind are left in
                        // stock.
                        if(FightingUnits.SP.FightingUnitsInformation[this.Type].Number > 0)
                        {
                            if(!Fight.SP.FightInformation.Finished)
                            {
                                // Placement waits until the countdown is over, unit setting is
                                // enabled and the menu is in the in-game state. Failing any of
                                // these ignores the click with no message.
                                if(!Fight.SP.FightInformation.IsContdown && Fight.SP.SetUnits && MenuController.SP.GetState() == MenuController.MenuStates.inGame)
                                {
                                    // The click counts only when the object under the pointer is
                                    // the UI root itself rather than another widget; a null
                                    // hovered object throws and ends in the catch.
                                    if(UICamera.hoveredObject.name.Equals("UI Root (2D)"))
                                    {
                                        SoundController.SP.PlaySound(0);
                                        this.UnitLandingPlaceFont.SetActive(false);

                                        // The first unit placed on a sector with no owner starts
                                        // the fight. Active is set before the request, so later
                                        // placements skip this block.
                                        if(!Fight.SP.FightInformation.Active)
                                        {
                                            if(Sector.SP.CurrentSector.OwnerId.Equals(string.Empty))
                                            {
                                                // The fight data is read, changed and assigned back
                                                // as a whole through the property, so the new Active
                                                // value reaches the stored fight data.
                                                Fight.CurrentFightingData fightingdata = Fight.SP.FightInformation;
                                                fightingdata.Active = true;
                                                Fight.SP.FightInformation = fightingdata;

                                                NetworkFunctionsFightingUnits.SP.StartFightingRequest(Sector.SP.CurrentSector.Id);
                                            }
                                        }

                                        // The shared container is made on the first placement, or
                                        // made again after DestroyCharacterParent removed it.
                                        if(this.characterParent == null)
                                        {
                                            this.characterParent = new GameObject();
                                            this.characterParent.transform.position = default(Vector3);
                                            this.characterParent.name = "Characters";
                                        }

                                        // The prefab is chosen by the unit data's own Type and
                                        // placed on the whole cell under the click: a click at
                                        // (12.7, 0, 5.2) spawns the unit at (12, 0, 5).
                                        GameObject unit = (GameObject)Instantiate(this.UnitPrefabs[FightingUnits.SP.FightingUnitsInformation[this.Type].Type], new Vector3(Mathf.FloorToInt(position.x), 0, Mathf.FloorToInt(position.z)), default(Quaternion));
                                        unit.transform.parent = this.characterParent.transform;
                                        unit.name = "Character_" + this.count;

                                        this.settlersCount += FightingUnits.SP.UnitsConfig[this.Type].SettlerAmount;

                                        // The stock entry is copied, decremented, shown on the
                                        // unit HUD item and written back, so the dictionary holds
                                        // the new count.
                                        FightingUnits.FightingUnitData tmpData = FightingUnits.SP.FightingUnitsInformation[this.Type];
                                        tmpData.Number--;
                                        UnitHUD.SP.UnitItems[this.Type].GetComponent<UnitItemManager>().SetAmount(tmpData.Number);
                                        FightingUnits.SP.FightingUnitsInformation[this.Type] = tmpData;

                                        // Counts placed units per unit data Type. The first unit
                                        // of a Type is added with 1, and each later one adds 1.
                                        if(NetworkFunctionsFightingUnits.SP.CurrentPlacedUnits.ContainsKey(FightingUnits.SP.FightingUnitsInformation[this.Type].Type))
                                        {
                                            int amount = NetworkFunctionsFightingUnits.SP.CurrentPlacedUnits[FightingUnits.SP.FightingUnitsInformation[this.Type].Type] + 1;
                                            NetworkFunctionsFightingUnits.SP.CurrentPlacedUnits[FightingUnits.SP.FightingUnitsInformation[this.Type].Type] = amount;
                                        }
                                        else
                                        {
                                            NetworkFunctionsFightingUnits.SP.CurrentPlacedUnits.Add(FightingUnits.SP.FightingUnitsInformation[this.Type].Type, 1);
                                        }

                                        // Data and id must be set before the Army insert, because
                                        // the key comes from GetUnitId.
                                        unit.GetComponent<AbstractCharacter>().SetData(FightingUnits.SP.FightingUnitsInformation[this.Type]);
                                        unit.GetComponent<AbstractCharacter>().SetUnitId(this.count);

                                        this.Army.Add(unit.GetComponent<AbstractCharacter>().GetUnitId(), unit);

                                        // Non-healers join or found a swarm; healers are kept
                                        // apart and given a heal target at once.
                                        if(!FightingUnits.SP.FightingUnitsInformation[this.Type].IsHealer)
                                        {
                                            this.isSwarmMember = false;
                                            // The first leader in enumeration order that is within
                                            // 5 units and has the same unit data Type takes the
                                            // new unit as a follower, and the search stops there.
                                            foreach(KeyValuePair<int, GameObject> data in this.Leaders)
                                            {
                                                if(Vector3.Distance(unit.transform.position, data.Value.transform.position) <= 5)
                                                {
                                                    if(data.Value.GetComponent<AbstractCharacter>().GetData().Type == unit.GetComponent<AbstractCharacter>().GetData().Type)
                                                    {
                                                        unit.GetComponent<AbstractCharacter>().SetSwarmId(data.Value.GetComponent<AbstractCharacter>().GetSwarmId());
                                                        unit.GetComponent<AbstractCharacter>().SetLeader(false);

                                                        // The swarm is fetched by the leader's swarm id.
                                                        // Adding the follower changes that dictionary
                                                        // object, and the assignment stores the same object
                                                        // back.
                                                        Dictionary<int, GameObject> swarm = this.Swarms[data.Value.GetComponent<AbstractCharacter>().GetSwarmId()];
                                                        swarm.Add(unit.GetComponent<AbstractCharacter>().GetUnitId(), unit);
                                                        this.Swarms[data.Value.GetComponent<AbstractCharacter>().GetSwarmId()] = swarm;

                                                        // If the leader already has an aim, the follower
                                                        // takes the leader's building and target position at
                                                        // once, with -1 in the unit slot and no waypoints,
                                                        // the same form SetTargetData gives followers.
                                                        if(data.Value.GetComponent<AbstractCharacter>().GetAimSearchState())
                                                        {
                                                            unit.GetComponent<AbstractCharacter>().SetTarget(data.Value.GetComponent<AbstractCharacter>().GetTargetBuilding(), -1, new List<Vector2>(), data.Value.GetComponent<AbstractCharacter>().GetTarget());
                                                        }

                                                        // Area targets are copied only for units that hit an
                                                        // area.
                                                        if(unit.GetComponent<AbstractCharacter>().GetData().AttackScope > 0)
                                                        {
                                                            unit.GetComponent<AbstractCharacter>().SetAreaTargets(data.Value.GetComponent<AbstractCharacter>().GetAreaTargets());
                                                        }

                                                        this.isSwarmMember = true;
                                                        break;
                                                    }
                                                }
                                            }

                                            // No leader matched, so the unit starts its own swarm
                                            // and becomes a leader. Only leaders are added to the
                                            // AI queue; followers get their targets through
                                            // SetTargetData.
                                            if(!this.isSwarmMember)
                                            {
                                                // The swarm id joins the unit type digits and the
                                                // unit id as five digits. Type 3 and unit 12 give
                                                // swarm 300012, so no two leaders share one. If the
                                                // joined text does not fit an int, Convert.ToInt32
                                                // throws, and the catch in OnClick shows the message.
                                                int swarmId = Convert.ToInt32(string.Format("{0}{1:D5}", FightingUnits.SP.FightingUnitsInformation[this.Type].Type, unit.GetComponent<AbstractCharacter>().GetUnitId()));

                                                unit.GetComponent<AbstractCharacter>().SetSwarmId(swarmId);
                                                unit.GetComponent<AbstractCharacter>().SetLeader(true);

                                                Dictionary<int, GameObject> tmpSwarm = new Dictionary<int, GameObject>();
                                                tmpSwarm.Add(unit.GetComponent<AbstractCharacter>().GetUnitId(), unit);

                                                this.Swarms.Add(swarmId, tmpSwarm);
                                                this.Leaders.Add(unit.GetComponent<AbstractCharacter>().GetUnitId(), unit);

                                                this.AddUnit(unit.GetComponent<AbstractCharacter>().GetUnitId());
                                            }
                                        }
                                        else
                                        {
                                            // Healers get a heal target straight away rather than
                                            // through the AI queue.
                                            this.Healers.Add(unit.GetComponent<AbstractCharacter>().GetUnitId(), unit);
                                            this.SetHealTarget(unit.GetComponent<AbstractCharacter>().GetUnitId());
                                        }

                                        // After a tutorial placement the arrow and popup are
                                        // closed, and the step that allowed the placement decides
                                        // what follows. Step -3 centres the camera on the first
                                        // defense building found. Steps -4 and -5 advance the
                                        // tutorial. Steps -6 to -8 advance it and also centre the
                                        // camera once the step reaches -9.
                                        if(Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
                                        {
                                            TutorialController.SP.RepostionArrow(false, this.transform, default(Vector3), false, 0, string.Empty);
                                            TutorialController.SP.OpenPopUp(-1);

                                            string id = string.Empty;
                                            if(Player.SP.CurrentPlayerData.Tutorial.TutorialStep == -3 && this.Type == 9)
                                            {
                                                foreach(KeyValuePair<string, Building.BuildingData> data in Building.SP.SectorBuildings)
                                                {
                                                    if(data.Value.Type == Building.BuildingTypes.defense)
                                                    {
                                                        id = data.Value.ID;
                                                        break;
                                                    }
                                                }

                                                if(Building.SP.SectorBuildings.ContainsKey(id))
                                                {
                                                    // The centre is the building's Position plus half
                                                    // its Size on x and z, so a building at x 10 with
                                                    // size 4 gives 12.
                                                    CameraController.Instance.CenterCamera(new Vector3(Building.SP.SectorBuildings[id].Position.x + Building.SP.SectorBuildings[id].Size.x / 2, 0, Building.SP.SectorBuildings[id].Position.z + Building.SP.SectorBuildings[id].Size.z / 2), 0.005f);
                                                }
                                            }
                                            else if(Player.SP.CurrentPlayerData.Tutorial.TutorialStep == -4 && this.Type == 2)
                                            {
                                                TutorialController.SP.ChangeTutorialStep();
                                            }
                                            else if(Player.SP.CurrentPlayerData.Tutorial.TutorialStep == -5 && this.Type == 12)
                                            {
                                                TutorialController.SP.ChangeTutorialStep();
                                            }
                                            else if((Player.SP.CurrentPlayerData.Tutorial.TutorialStep == -6 || Player.SP.CurrentPlayerData.Tutorial.TutorialStep == -7 || Player.SP.CurrentPlayerData.Tutorial.TutorialStep == -8)
                                                && this.Type == 1)
                                            {
                                                TutorialController.SP.ChangeTutorialStep();

                                                // Checked after ChangeTutorialStep, so it tests the
                                                // step that call left behind.
                                                if(Player.SP.CurrentPlayerData.Tutorial.TutorialStep == -9)
                                                {
                                                    foreach(KeyValuePair<string, Building.BuildingData> data in Building.SP.SectorBuildings)
                                                    {
                                                        if(data.Value.Type == Building.BuildingTypes.defense)
                                                        {
                                                            id = data.Value.ID;
                                                            break;
                                                        }
                                                    }

                                                    if(Building.SP.SectorBuildings.ContainsKey(id))
                                                    {
                                                        CameraController.Instance.CenterCamera(new Vector3(Building.SP.SectorBuildings[id].Position.x + Building.SP.SectorBuildings[id].Size.x / 2, 0, Building.SP.SectorBuildings[id].Position.z + Building.SP.SectorBuildings[id].Size.z / 2), 0.05f);
                                                    }
                                                }
                                            }
                                        }

                                        // When the last unit of the selected kind is placed, the
                                        // selection is cleared so the next click places nothing.
                                        if(FightingUnits.SP.FightingUnitsInformation[this.Type].Number == 0)
                                        {
                                            this.Type = 0;
                                            FightingUnits.SP.FightingUnitsInformation.Remove(this.Type);
                                        }

                                        // Counts toward the MaximumActiveUnits check above.
                                        Fight.SP.CurrentActiveUnits++;

                                        FightHUD.SP.UpdateMaximumFightingUnits();

                                        // Moved only after a full placement, so ids stay unique
                                        // and the next unit gets the next number.
                                        this.count++;
                                    }
                                }
                            }
                        }
                        else
                        {
                            FightHUD.SP.SetUnitPlacementError(position, 2);
                        }
                    }
                    else
                    {
                        FightHUD.SP.SetUnitPlacementError(position, 1);
                    }
                }

                // Reached by every path that passed the first check without throwing, so the guard
                // is released before the next click.
                this.setUnit = false;
            }
        }
        catch(Exception exc)
        {
            // Any failure during placement is logged and shown to the player as a warning popup
            // instead of being passed to Unity, and the next click may place again.
            Debug.Log(exc);
            this.setUnit = false;
            PopupManager.NewPopup(exc.Message, Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
        }
    }

    /// <summary>
    /// Clears the selection, the id counter, the placement guard and all unit and target
    /// dictionaries, reaching the dictionaries through SP rather than this.
    /// </summary>
    public void ResettUnitData()
    {
        this.Type = 0;
        this.count = 0;
        this.setUnit = false;

        SP.Army.Clear();
        SP.Swarms.Clear();
        SP.Leaders.Clear();
        SP.Healers.Clear();
        SP.Targets.Clear();
    }

    /// <summary>
    /// Picks, for the healer, the Army unit other than the healer itself with the lowest current
    /// hitpoints among those below full health and without a healing debuff. The choice uses
    /// absolute hitpoints, not the ratio: A at 30/100 and B at 50/60 give A, and a unit at 100/100
    /// is never chosen. A healer id not in Healers is only logged.
    /// </summary>
    public void SetHealTarget(int unitId)
    {
        if(this.Healers.ContainsKey(unitId))
        {
            bool hasTarget = false;
            List<int> data = new List<int>(this.Army.Keys);

            // Starting bound, so only units with fewer than 10000 current hitpoints can be picked.
            int hp = 10000;
            int healedPerson = -1;
            for(int i = 0; i < data.Count; i++)
            {
                if(this.Army[data[i]].GetComponent<AbstractCharacter>().GetUnitId() != unitId)
                {
                    if(((float)this.Army[data[i]].GetComponent<AbstractCharacter>().GetCurrentHitpoints() / (float)this.Army[data[i]].GetComponent<AbstractCharacter>().GetData().Hitpoints) < 1)
                    {
                        if(!this.Army[data[i]].GetComponent<AbstractCharacter>().GetHealingDebuff())
                        {
                            if(this.Army[data[i]].GetComponent<AbstractCharacter>().GetCurrentHitpoints() < hp)
                            {
                                hp = this.Army[data[i]].GetComponent<AbstractCharacter>().GetCurrentHitpoints();
                                healedPerson = data[i];
                            }
                        }
                    }
                }
            }

            if(healedPerson > -1)
            {
                if(this.Army.ContainsKey(healedPerson))
                {
                    hasTarget = true;
                    this.Healers[unitId].GetComponent<AbstractCharacter>().SetHasHealTarget(hasTarget);
                    // The target is a unit, so the building slot is empty and the unit id is
                    // given. The unit's floored x and z go in as the first two components, the (x,
                    // z) layout that waypoints use.
                    this.Healers[unitId].GetComponent<AbstractCharacter>().SetTarget(string.Empty, this.Army[healedPerson].GetComponent<AbstractCharacter>().GetUnitId(), new List<Vector2>(), new Vector3(Mathf.FloorToInt(this.Army[healedPerson].transform.position.x), Mathf.FloorToInt(this.Army[healedPerson].transform.position.z)));
                }
            }

            // With no unit to heal, the healer is told it has no target.
            if(!hasTarget)
            {
                this.Healers[unitId].GetComponent<AbstractCharacter>().SetHasHealTarget(hasTarget);
            }
        }
        else
        {
            Debug.LogWarning("Could not found healer with id " + unitId);
        }
    }

    /// <summary>
    /// Restarts the AI for a leader. Its aim data and cached target list are dropped, every member
    /// of its swarm, the leader included, is passed the leader's position, and the leader is queued
    /// again at the waiting stage. Nothing happens when the sector has no buildings, and an unknown
    /// id is only logged.
    /// </summary>
    public void SetNewSwarmTarget(int unitId)
    {
        if(this.Leaders.ContainsKey(unitId))
        {
            if(Building.SP.SectorBuildings.Count > 0)
            {
                this.Leaders[unitId].GetComponent<AbstractCharacter>().ResettAimData();

                if(this.Targets.ContainsKey(unitId))
                {
                    this.Targets.Remove(unitId);
                }

                Dictionary<int, GameObject> swarm = this.Swarms[this.Leaders[unitId].GetComponent<AbstractCharacter>().GetSwarmId()];
                foreach(KeyValuePair<int, GameObject> data in swarm)
                {
                    data.Value.GetComponent<AbstractCharacter>().SetPosition(this.Leaders[unitId].transform.position);
                }

                this.AddUnit(unitId);
            }
        }
        else
        {
            Debug.LogWarning("Could not found leader with id " + unitId);
        }
    }

    /// <summary>
    /// Initialises state. The collections are built through SP, so every other method can use them
    /// from the first frame.
    /// </summary>
    private void Awake()
    {
        if(SP == null)
        {
            SP = this;
        }

        this.Type = 0;
        this.count = 0;
        this.setUnit = false;

        SP.Army = new Dictionary<int, GameObject>();
        SP.Swarms = new Dictionary<int, Dictionary<int, GameObject>>();
        SP.Leaders = new Dictionary<int, GameObject>();
        SP.Healers = new Dictionary<int, GameObject>();
        SP.Targets = new Dictionary<int, List<string>>();
        this.unitAIEvents = new List<AimSearch.UnitAIData>();
        this.destroyedWalls = new List<string>();
    }

    /// <summary>
    /// Clamps a click into the sector rectangle on x and z and keeps y. A value above the width or
    /// height becomes that size minus 1, and a negative one becomes 0. With width 40, an x of 45
    /// gives 39 and -3 gives 0.
    /// </summary>
    private Vector3 CheckPosition(Vector3 clickPos)
    {
        Vector3 position = clickPos;

        if(position.x > Sector.SP.SectorRect.width)
        {
            position.x = Sector.SP.SectorRect.width - 1;
        }
        else if(position.x < 0)
        {
            position.x = 0;
        }

        if(position.z > Sector.SP.SectorRect.height)
        {
            position.z = Sector.SP.SectorRect.height - 1;
        }
        else if(position.z < 0)
        {
            position.z = 0;
        }

        return position;
    }

    /// <summary>
    /// Second AI stage for the leader at the head of the queue. It takes the building
    /// ChooseNextTarget stored and searches the sector grid from the leader's cell to that
    /// building's nearest attack point. It then stores the waypoints and the building to attack
    /// first through SetAimSearchTargetData. When a wall lies across the route, that wall becomes
    /// the building to attack, and the original target is passed along with it.
    /// </summary>
    private void CheckPath(int unitId)
    {
        if(this.Leaders.ContainsKey(unitId))
        {
            // The leader is first moved back inside the sector, 0 to size minus 1 on each axis, so
            // its floored cell is a valid index into the grid arrays.
            if(this.Leaders[unitId].transform.position.x < 0)
            {
                this.Leaders[unitId].transform.position = new Vector3(0, this.Leaders[unitId].transform.position.y, this.Leaders[unitId].transform.position.z);
            }

            if(this.Leaders[unitId].transform.position.x > (Sector.SP.CurrentSector.SizeWidth - 1))
            {
                this.Leaders[unitId].transform.position = new Vector3((Sector.SP.CurrentSector.SizeWidth - 1), this.Leaders[unitId].transform.position.y, this.Leaders[unitId].transform.position.z);
            }

            if(this.Leaders[unitId].transform.position.z < 0)
            {
                this.Leaders[unitId].transform.position = new Vector3(this.Leaders[unitId].transform.position.x, this.Leaders[unitId].transform.position.y, 0);
            }

            if(this.Leaders[unitId].transform.position.z > (Sector.SP.CurrentSector.SizeHeight - 1))
            {
                this.Leaders[unitId].transform.position = new Vector3(this.Leaders[unitId].transform.position.x, this.Leaders[unitId].transform.position.y, Sector.SP.CurrentSector.SizeHeight - 1);
            }

            Vector2 start = new Vector2(Mathf.Floor(this.Leaders[unitId].transform.position.x), Mathf.Floor(this.Leaders[unitId].transform.position.z));
            string buildingTarget = this.Leaders[unitId].GetComponent<AbstractCharacter>().GetAimSearchData().BuildingTargetId;
            if(Building.SP.SectorBuildings.ContainsKey(buildingTarget))
            {
                // The goal cell is the attack point of the target building nearest to the leader's
                // cell.
                int attackPoint = this.GetNearestAttackPoints(Building.SP.SectorBuildings[buildingTarget].AttackPoints, start);
                Vector2 target = Building.SP.SectorBuildings[buildingTarget].AttackPoints[attackPoint];
                List<Vector2> waypoints = new List<Vector2>();
                List<Vector2> filteredWaypoints = new List<Vector2>();
                string nextBuilding = buildingTarget;

                List<PathNode> visitedNodes = new List<PathNode>();
                List<PathNode> unvisitedNodes = new List<PathNode>();
                bool pathFound = false;

                //Array to save all data of all nodes
                PathNode[,] nodes = new PathNode[Sector.SP.CurrentSector.SizeWidth, Sector.SP.CurrentSector.SizeHeight];
                // A fresh node grid is built from PathMap for every search, so costs from an
                // earlier search never carry over.
                for(int x = 0; x < Sector.SP.CurrentSector.SizeWidth; x++)
                {
                    for(int y = 0; y < Sector.SP.CurrentSector.SizeHeight; y++)
                    {
                        nodes[x, y] = new PathNode(Sector.SP.PathMap[x, y]);
                    }
                }
                List<Vector2> checkedPath = new List<Vector2>();

                // The search runs when the leader is not yet on the goal cell, or when it is a
                // ranged unit already within ActionRange. Otherwise no path is searched, pathFound
                // stays false, and the target building is stored with no waypoints.
                if((target != start) || (this.Leaders[unitId].GetComponent<AbstractCharacter>().GetData().AttackType == FightingUnits.AttackTypes.rangeCombat
                        && Vector2.Distance(start, target) <= this.Leaders[unitId].GetComponent<AbstractCharacter>().GetData().ActionRange))
                {
                    // Every cost is a distance divided by MoveSpeed, so costs read as travel time.
                    float moveSpeed = this.Leaders[unitId].GetComponent<AbstractCharacter>().GetData().MoveSpeed;
                    for(int x = 0; x < Sector.SP.CurrentSector.SizeWidth; x++)
                    {
                        for(int y = 0; y < Sector.SP.CurrentSector.SizeHeight; y++)
                        {
                            //calculating distance for each node to start and target.
                            nodes[x, y].DistanceToStart = Mathf.Abs(Vector2.Distance(new Vector2(x, y), start)) / moveSpeed;
                            nodes[x, y].DistanceToTarget = Mathf.Abs(Vector2.Distance(new Vector2(x, y), target)) / moveSpeed;

                            // For ground units whose target is not a wall, a wall-state cell that
                            // belongs to an existing building gets a penalty added to its cost to
                            // the target. This applies if the target building is flagged reachable
                            // or the unit prefers walls. The penalty is the time to destroy that
                            // building: its health over the unit's SpecialDPS for wall-preferring
                            // units, else over NormalDPS.
                            if((this.Leaders[unitId].GetComponent<AbstractCharacter>().GetData().AttackType != FightingUnits.AttackTypes.air)
                               && Building.SP.SectorBuildings.ContainsKey(nextBuilding)
                                && Building.SP.SectorBuildings[nextBuilding].Type != Building.BuildingTypes.wall
                                && Building.SP.SectorBuildings.ContainsKey(Sector.SP.SectorArrayData[x, y].BuildingId)
                                && nodes[x, y].State == PathNodeState.wall)
                            {
                                if(Building.SP.SectorBuildings[nextBuilding].Building.GetComponent<AbstractBuilding>().IsReachable
                                    || this.Leaders[unitId].GetComponent<AbstractCharacter>().GetData().PrimaryTargets == Building.BuildingTypes.wall)
                                {
                                    float additional = 0;
                                    if(this.Leaders[unitId].GetComponent<AbstractCharacter>().GetData().PrimaryTargets == Building.BuildingTypes.wall)
                                    {
                                        additional = Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, y].BuildingId].Health
                                            / this.Leaders[unitId].GetComponent<AbstractCharacter>().GetData().SpecialDPS;
                                    }
                                    else
                                    {
                                        additional = Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, y].BuildingId].Health
                                            / this.Leaders[unitId].GetComponent<AbstractCharacter>().GetData().NormalDPS;
                                    }

                                    // Very long break-ins are damped. Health 5000 over DPS 4 gives
                                    // 1250, which is over 1000, so only 125 is added; health 400
                                    // over DPS 10 adds the full 40.
                                    if(additional > 1000)
                                    {
                                        this.blockWeight = 0.1f;
                                    }
                                    else
                                    {
                                        this.blockWeight = 1f;
                                    }

                                    nodes[x, y].DistanceToTarget += additional * this.blockWeight;
                                }
                            }

                            nodes[x, y].CompleteDistance = nodes[x, y].DistanceToStart + nodes[x, y].DistanceToTarget;
                        }
                    }

                    //Start Node at the beginning
                    nodes[(int)start.x, (int)start.y].State = PathNodeState.nothing;
                    // The start cell was set to state nothing after the costs above were computed,
                    // so any penalty on it stays in its cost, and at first it is the only open
                    // node.
                    unvisitedNodes.Add(nodes[(int)start.x, (int)start.y]);

                    //Here we are searching our target while there are unchecked nodes
                    bool targetSearching = true;
                    // Best-first search: each pass closes the cheapest open node, updates its
                    // neighbours and keeps the open list sorted. It ends when the node just closed
                    // is the goal or when no open node is left.
                    while(targetSearching)
                    {
                        //checking first item in unvisited, moving it into visited because we are on it 
                        PathNode currentNode = unvisitedNodes[0];
                        unvisitedNodes.RemoveAt(0);
                        visitedNodes.Add(currentNode);

                        //Check all neighbours of this node
                        for(int i = 0; i < currentNode.Neighebors.Count; i++)
                        {
                            //Check and skip if it's already in visited list
                            if(visitedNodes.Contains(nodes[(int)currentNode.Neighebors[i].x, (int)currentNode.Neighebors[i].y]))
                            {
                                continue;
                            }

                            // Ground units never enter building cells, while wall cells stay
                            // passable at the cost of their penalty. Air units ignore both.
                            if(this.Leaders[unitId].GetComponent<AbstractCharacter>().GetData().AttackType != FightingUnits.AttackTypes.air)
                            {
                                if(nodes[(int)currentNode.Neighebors[i].x, (int)currentNode.Neighebors[i].y].State == PathNodeState.building)
                                {
                                    continue;
                                }
                            }

                            //Save our distance to current node if this would be the parent.
                            float newDistanceToStart = currentNode.DistanceToStart + Mathf.Abs((Vector2.Distance(currentNode.Position, currentNode.Neighebors[i])) / moveSpeed);

                            //Here we check if it's in unvisited, than we have to compare the distances and have to adjust the nodes if necessary
                            if(unvisitedNodes.Contains(nodes[(int)currentNode.Neighebors[i].x, (int)currentNode.Neighebors[i].y]))
                            {
                                // An open neighbour keeps its parent unless the new route is
                                // strictly shorter, while a neighbour not yet seen always takes
                                // the current node as parent. With MoveSpeed 2, an orthogonal step
                                // costs 0.5 and a diagonal one about 0.71, when the neighbour
                                // lists include diagonals.
                                if(newDistanceToStart >= nodes[(int)currentNode.Neighebors[i].x, (int)currentNode.Neighebors[i].y].DistanceToStart)
                                {
                                    continue;
                                }
                            }

                            //Set parent, distance to start and complete distance (for sorting)
                            PathNode neighbor = nodes[(int)currentNode.Neighebors[i].x, (int)currentNode.Neighebors[i].y];
                            // Parent links are later followed back from the goal to rebuild the
                            // route.
                            neighbor.Parent = currentNode.Position;
                            neighbor.DistanceToStart = newDistanceToStart;
                            neighbor.CompleteDistance = newDistanceToStart + nodes[(int)currentNode.Neighebors[i].x, (int)currentNode.Neighebors[i].y].DistanceToTarget;
                            nodes[(int)currentNode.Neighebors[i].x, (int)currentNode.Neighebors[i].y] = neighbor;

                            //Change complete distance in unvisited to adjusted value
                            if(unvisitedNodes.Contains(nodes[(int)currentNode.Neighebors[i].x, (int)currentNode.Neighebors[i].y]))
                            {
                                // The open list holds its own entry for the node, found by
                                // position. That entry's total is updated too, so the sort below
                                // uses the new value.
                                for(int j = 0; j < unvisitedNodes.Count; j++)
                                {
                                    if(unvisitedNodes[j].Position != currentNode.Neighebors[i])
                                    {
                                        continue;
                                    }

                                    PathNode tmpSucc = unvisitedNodes[j];
                                    tmpSucc.CompleteDistance = nodes[(int)currentNode.Neighebors[i].x, (int)currentNode.Neighebors[i].y].CompleteDistance;
                                    unvisitedNodes[j] = tmpSucc;
                                    break;
                                }
                            }
                            else
                            {
                                // A node not yet open is added with its updated cost.
                                unvisitedNodes.Add(nodes[(int)currentNode.Neighebors[i].x, (int)currentNode.Neighebors[i].y]);
                            }

                            //Sorting the unvisited nodes ascending by complete distance
                            unvisitedNodes.Sort(new FightingCharacterController.DistanceComparer());
                        }

                        //Stop searching if we found our target
                        if(currentNode.Position == target)
                        {
                            targetSearching = false;
                            pathFound = true;
                        }

                        //So if our unvisited nodes is empty we couldn't find our target
                        if(unvisitedNodes.Count == 0)
                        {
                            targetSearching = false;
                            pathFound = false;
                        }
                    }

                    if(pathFound)
                    {
                        //Here are waypoints saved, we start at the Target and going backwards until we reach our start
                        Vector2 waypoint = target;
                        // Walks the parent links back from the goal until the start cell, so
                        // checkedPath runs goal first and never holds the start cell.
                        while(waypoint != start)
                        {
                            checkedPath.Add(waypoint);

                            waypoint = nodes[(int)waypoint.x, (int)waypoint.y].Parent;
                        }

                        //Removing path which goes over unreachable walls
                        for(int i = checkedPath.Count - 1; i >= 0; i--)
                        {
                            // Read in reverse, the path runs from the start side toward the goal.
                            // Air units take every cell, and ranged units skip cells already
                            // within ActionRange of the goal. Ranged and close combat units stop
                            // at the first cell that belongs to a wall: the loop ends there and
                            // that wall becomes nextBuilding.
                            switch(this.Leaders[unitId].GetComponent<AbstractCharacter>().GetData().AttackType)
                            {
                                case FightingUnits.AttackTypes.air:
                                    waypoints.Add(checkedPath[i]);
                                    break;
                                case FightingUnits.AttackTypes.rangeCombat:
                                    if(Vector2.Distance(checkedPath[i], target) <= this.Leaders[unitId].GetComponent<AbstractCharacter>().GetData().ActionRange)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        if(Sector.SP.SectorArrayData[(int)checkedPath[i].x, (int)checkedPath[i].y].SlotOccupied)
                                        {
                                            if(Building.SP.SectorBuildings.ContainsKey(Sector.SP.SectorArrayData[(int)checkedPath[i].x, (int)checkedPath[i].y].BuildingId))
                                            {
                                                if(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[(int)checkedPath[i].x, (int)checkedPath[i].y].BuildingId].Type == Building.BuildingTypes.wall)
                                                {
                                                    nextBuilding = Sector.SP.SectorArrayData[(int)checkedPath[i].x, (int)checkedPath[i].y].BuildingId;
                                                    break;
                                                }
                                            }
                                        }

                                        waypoints.Add(checkedPath[i]);
                                    }

                                    break;
                                case FightingUnits.AttackTypes.closeCombat:
                                    if(Sector.SP.SectorArrayData[(int)checkedPath[i].x, (int)checkedPath[i].y].SlotOccupied)
                                    {
                                        if(Building.SP.SectorBuildings.ContainsKey(Sector.SP.SectorArrayData[(int)checkedPath[i].x, (int)checkedPath[i].y].BuildingId))
                                        {
                                            if(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[(int)checkedPath[i].x, (int)checkedPath[i].y].BuildingId].Type == Building.BuildingTypes.wall)
                                            {
                                                nextBuilding = Sector.SP.SectorArrayData[(int)checkedPath[i].x, (int)checkedPath[i].y].BuildingId;
                                                break;
                                            }
                                        }
                                    }

                                    waypoints.Add(checkedPath[i]);
                                    // Draws a blue marker at each close combat waypoint, visible
                                    // in the Scene view for 30 seconds.
                                    Debug.DrawLine(new Vector3(checkedPath[i].x, 0, checkedPath[i].y), new Vector3(checkedPath[i].x, 0, checkedPath[i].y) + Vector3.up, Color.blue, 30);
                                    break;
                            }

                            // Only a wall cell above changes nextBuilding, and the walk ends
                            // there, so no waypoint past the wall is kept.
                            if(!nextBuilding.Equals(buildingTarget))
                            {
                                break;
                            }
                        }

                        // For ranged units with ActionRange above 1, only waypoints farther than
                        // ActionRange - 1 from the last waypoint are kept, and the last one itself
                        // is dropped. With range 4 and waypoints 5, 4, 3, 2 and 0 units from the
                        // last, only those at 5 and 4 remain.
                        if(this.Leaders[unitId].GetComponent<AbstractCharacter>().GetData().AttackType == FightingUnits.AttackTypes.rangeCombat
                            && this.Leaders[unitId].GetComponent<AbstractCharacter>().GetData().ActionRange > 1)
                        {
                            for(int i = 0; i < waypoints.Count - 1; i++)
                            {
                                if(Vector2.Distance(waypoints[i], waypoints[waypoints.Count - 1]) > this.Leaders[unitId].GetComponent<AbstractCharacter>().GetData().ActionRange - 1)
                                {
                                    filteredWaypoints.Add(waypoints[i]);
                                }
                            }
                        }
                        else
                        {
                            filteredWaypoints = new List<Vector2>(waypoints);
                        }
                    }
                    else
                    {
                        Debug.Log("No path found");
                    }
                }
                else
                {
                    nextBuilding = buildingTarget;
                }

                if(pathFound)
                {
                    // A wall-preferring unit whose route needs no wall break does not keep this
                    // target. The building is flagged reachable and the head goes back to waiting,
                    // so ChooseNextTarget runs again and its scan, which skips reachable
                    // buildings, picks another one.
                    if(this.Leaders[unitId].GetComponent<AbstractCharacter>().GetData().PrimaryTargets == Building.BuildingTypes.wall
                        && Building.SP.SectorBuildings.ContainsKey(nextBuilding) && Building.SP.SectorBuildings[nextBuilding].Type != Building.BuildingTypes.wall
                        && Fight.SP.FightWalls.Count > 0)
                    {
                        Building.SP.SectorBuildings[nextBuilding].Building.GetComponent<AbstractBuilding>().IsReachable = true;
                        this.Targets.Remove(unitId);
                        // Element 0 is the event being processed, because Update calls CheckPath
                        // only with the head's unit id.
                        AimSearch.UnitAIData data = this.unitAIEvents[0];
                        data.State = AimSearch.UnitAIState.waiting;
                        this.unitAIEvents[0] = data;
                    }
                    else
                    {
                        // Stores the building to attack first, either a blocking wall or the
                        // target itself, with the waypoints and the original target.
                        this.Leaders[unitId].GetComponent<AbstractCharacter>().SetAimSearchTargetData(nextBuilding, filteredWaypoints, buildingTarget);
                    }
                }
                else
                {
                    this.Leaders[unitId].GetComponent<AbstractCharacter>().SetAimSearchTargetData(nextBuilding, filteredWaypoints, buildingTarget);
                }
            }
            else
            {
                // The chosen building no longer exists, so the head goes back to waiting and a new
                // target is chosen on a later frame.
                this.Targets.Remove(unitId);
                AimSearch.UnitAIData data = this.unitAIEvents[0];
                data.State = AimSearch.UnitAIState.waiting;
                this.unitAIEvents[0] = data;
            }
        }
        else
        {
            // The unit is no longer a leader, so its event is dropped.
            this.unitAIEvents.RemoveAt(0);
        }
    }

    /// <summary>
    /// First AI stage: refreshes the leader's candidate list and stores the nearest suitable
    /// building. Units with AttackAll take the nearest candidate of any kind, and other units take
    /// the nearest candidate of their PrimaryTargets type. Units that prefer walls take the nearest
    /// candidate not yet flagged reachable, then the nearest fight wall. If nothing matches, the
    /// nearest candidate of any kind is used.
    /// </summary>
    private void ChooseNextTarget(int unitId)
    {
        if(this.Leaders.ContainsKey(unitId))
        {
            string buildingTargetId = string.Empty;
            this.distance = 1000000;

            if(this.Targets.ContainsKey(unitId))
            {
                this.Targets.Remove(unitId);
            }

            // The list is rebuilt on every call, so buildings that have left FightBuildings drop
            // out.
            this.Targets.Add(unitId, this.CreateNewTargetList(this.Leaders[unitId].transform.position));

            if(this.Leaders[unitId].GetComponent<AbstractCharacter>().GetData().AttackAll)
            {
                for(int i = 0; i < this.Targets[unitId].Count; i++)
                {
                    if(Building.SP.SectorBuildings.ContainsKey(this.Targets[unitId][i]))
                    {
                        // PositionCheck lowers distance on each closer match, so after the loop
                        // the id holds the building whose centre is nearest.
                        if(this.PositionCheck(this.Leaders[unitId].transform.position, new Vector3(Building.SP.SectorBuildings[this.Targets[unitId][i]].Position.x + (Building.SP.SectorBuildings[this.Targets[unitId][i]].Size.x / 2), 0, Building.SP.SectorBuildings[this.Targets[unitId][i]].Position.z + Building.SP.SectorBuildings[this.Targets[unitId][i]].Size.z / 2)))
                        {
                            buildingTargetId = Building.SP.SectorBuildings[this.Targets[unitId][i]].ID;
                        }
                    }
                }
            }
            else
            {
                if(this.Leaders[unitId].GetComponent<AbstractCharacter>().GetData().PrimaryTargets != Building.BuildingTypes.wall)
                {
                    for(int i = 0; i < this.Targets[unitId].Count; i++)
                    {
                        if(Building.SP.SectorBuildings.ContainsKey(this.Targets[unitId][i]))
                        {
                            if(Building.SP.SectorBuildings[this.Targets[unitId][i]].Type == this.Leaders[unitId].GetComponent<AbstractCharacter>().GetData().PrimaryTargets)
                            {
                                if(this.PositionCheck(this.Leaders[unitId].transform.position, new Vector3(Building.SP.SectorBuildings[this.Targets[unitId][i]].Position.x + (Building.SP.SectorBuildings[this.Targets[unitId][i]].Size.x / 2), 0, Building.SP.SectorBuildings[this.Targets[unitId][i]].Position.z + Building.SP.SectorBuildings[this.Targets[unitId][i]].Size.z / 2)))
                                {
                                    buildingTargetId = Building.SP.SectorBuildings[this.Targets[unitId][i]].ID;
                                }
                            }
                        }
                    }
                }
                else
                {
                    this.distance = 1000000;

                    for(int i = 0; i < this.Targets[unitId].Count; i++)
                    {
                        if(!Building.SP.SectorBuildings[this.Targets[unitId][i]].Building.GetComponent<AbstractBuilding>().IsReachable)
                        {
                            if(Building.SP.SectorBuildings.ContainsKey(this.Targets[unitId][i]))
                            {
                                if(this.PositionCheck(this.Leaders[unitId].transform.position, new Vector3(Building.SP.SectorBuildings[this.Targets[unitId][i]].Position.x + (Building.SP.SectorBuildings[this.Targets[unitId][i]].Size.x / 2), 0, Building.SP.SectorBuildings[this.Targets[unitId][i]].Position.z + Building.SP.SectorBuildings[this.Targets[unitId][i]].Size.z / 2)))
                                {
                                    buildingTargetId = Building.SP.SectorBuildings[this.Targets[unitId][i]].ID;
                                }
                            }
                        }
                    }

                    if(buildingTargetId.Length == 0)
                    {
                        for(int i = 0; i < Fight.SP.FightWalls.Count; i++)
                        {
                            // Walls are measured to their Position, not to their centre.
                            if(this.PositionCheck(this.Leaders[unitId].transform.position, Building.SP.SectorBuildings[Fight.SP.FightWalls[i]].Position))
                            {
                                buildingTargetId = Fight.SP.FightWalls[i];
                            }
                        }
                    }
                }
            }

            if(buildingTargetId.Length == 0)
            {
                this.distance = 1000000;

                for(int i = 0; i < this.Targets[unitId].Count; i++)
                {
                    if(Building.SP.SectorBuildings.ContainsKey(this.Targets[unitId][i]))
                    {
                        if(this.PositionCheck(this.Leaders[unitId].transform.position, new Vector3(Building.SP.SectorBuildings[this.Targets[unitId][i]].Position.x + (Building.SP.SectorBuildings[this.Targets[unitId][i]].Size.x / 2), 0, Building.SP.SectorBuildings[this.Targets[unitId][i]].Position.z + Building.SP.SectorBuildings[this.Targets[unitId][i]].Size.z / 2)))
                        {
                            buildingTargetId = Building.SP.SectorBuildings[this.Targets[unitId][i]].ID;
                        }
                    }
                }
            }

            if(buildingTargetId.Length > 0)
            {
                // Waypoints and the original target are left empty here; CheckPath fills them at
                // the next stage.
                this.Leaders[unitId].GetComponent<AbstractCharacter>().SetAimSearchTargetData(buildingTargetId, new List<Vector2>(), string.Empty);
            }
            else if(Fight.SP.FightWalls.Count > 0 || Fight.SP.FightBuildings.Count > 0)
            {
                // No candidate was in view but the fight still has walls or buildings, so the head
                // goes back to waiting and the search repeats on a later frame. When the fight has
                // neither, the event is left for Update to advance.
                this.Targets.Remove(unitId);
                AimSearch.UnitAIData data = this.unitAIEvents[0];
                data.State = AimSearch.UnitAIState.waiting;
                this.unitAIEvents[0] = data;
            }
        }
        else
        {
            this.unitAIEvents.RemoveAt(0);
        }
    }

    /// <summary>
    /// Lists the ids of fight buildings whose Position lies within view of the unit. The view is
    /// VISIBILITY normally and 100 when the fight has 10 buildings or fewer, so small bases are
    /// seen from farther away. Distance is measured to Position, not to the centre, and the list is
    /// empty when no building is in range.
    /// </summary>
    private List<string> CreateNewTargetList(Vector3 unitPos)
    {
        List<string> buildings = new List<string>();

        int viewDistance = VISIBILITY;
        if(Fight.SP.FightBuildings.Count <= 10)
        {
            viewDistance = 100;
        }

        for(int i = 0; i < Fight.SP.FightBuildings.Count; i++)
        {
            if(Vector3.Distance(unitPos, Building.SP.SectorBuildings[Fight.SP.FightBuildings[i]].Position) < viewDistance)
            {
                buildings.Add(Building.SP.SectorBuildings[Fight.SP.FightBuildings[i]].ID);
            }
        }

        return buildings;
    }

    /// <summary>
    /// Reports whether posB is nearer than the best distance so far and, if so, makes it the new
    /// best. Over a scan with distances 30, 12 and 20 it returns true, true and false, so the last
    /// hit is the nearest. Callers must reset distance before each scan.
    /// </summary>
    private bool PositionCheck(Vector3 posA, Vector3 posB)
    {
        bool isCloser = false;
        if(Vector3.Distance(posA, posB) < this.distance)
        {
            this.distance = Vector3.Distance(posA, posB);
            isCloser = true;
        }

        return isCloser;
    }

    /// <summary>
    /// Third AI stage: applies the stored aim to the leader and its swarm. The leader gets the
    /// building, the waypoints and the final waypoint as its target position, and area targets are
    /// gathered for units with AttackScope. Followers get the same building and position with no
    /// waypoints. If the building is gone, the head goes back to waiting.
    /// </summary>
    private void SetTargetData(int unitId)
    {
        if(this.Leaders.ContainsKey(unitId))
        {
            string buildingTarget = this.Leaders[unitId].GetComponent<AbstractCharacter>().GetAimSearchData().BuildingTargetId;
            List<Vector2> waypoints = new List<Vector2>(this.Leaders[unitId].GetComponent<AbstractCharacter>().GetAimSearchData().Waypoints);
            string orgBuildingTarget = this.Leaders[unitId].GetComponent<AbstractCharacter>().GetAimSearchData().OriginalBuildingTargetId;
            if(Building.SP.SectorBuildings.ContainsKey(buildingTarget))
            {
                List<string> areaTargets = new List<string>();
                if(this.Leaders[unitId].GetComponent<AbstractCharacter>().GetData().AttackScope > 0 && buildingTarget.Length > 0)
                {
                    // Area targets are other buildings whose gap to the target is at most
                    // AttackScope, the gap being the centre distance minus both half sizes along
                    // x. A target centred at (10, 10) with half size 2 and another at (16, 10)
                    // with half size 1 give 6 - 3 = 3, which is inside a scope of 3.
                    float unitAttackScope = this.Leaders[unitId].GetComponent<AbstractCharacter>().GetData().AttackScope;
                    float buildingLeaderHalfBuildingSide = Building.SP.SectorBuildings[buildingTarget].Size.x / 2;
                    Vector3 leaderBuildingPosition = new Vector3(Building.SP.SectorBuildings[buildingTarget].Position.x + buildingLeaderHalfBuildingSide, 0, Building.SP.SectorBuildings[buildingTarget].Position.z + Building.SP.SectorBuildings[buildingTarget].Size.z / 2);
                    foreach(KeyValuePair<string, Building.BuildingData> data in Building.SP.SectorBuildings)
                    {
                        if(buildingTarget != data.Value.ID)
                        {
                            // Walls count as area targets only for a leader whose primary targets
                            // are walls.
                            if(data.Value.Type == Building.BuildingTypes.wall)
                            {
                                if(data.Value.Type != Building.BuildingTypes.wall || this.Leaders[unitId].GetComponent<AbstractCharacter>().GetData().PrimaryTargets != Building.BuildingTypes.wall)
                                {
                                    continue;
                                }
                            }

                            Vector3 buildingPosition = new Vector3(data.Value.Position.x + (data.Value.Size.x / 2), 0, data.Value.Position.z + data.Value.Size.z / 2);
                            if((Vector3.Distance(leaderBuildingPosition, buildingPosition) - ((data.Value.Size.x / 2) + buildingLeaderHalfBuildingSide)) <= unitAttackScope)
                            {
                                areaTargets.Add(data.Value.ID);
                            }
                        }
                    }
                }

                // With no waypoints the target position stays at (0, 0).
                Vector2 targetPosition = new Vector2();
                if(waypoints.Count > 0)
                {
                    targetPosition = waypoints[waypoints.Count - 1];
                }

                this.Leaders[unitId].GetComponent<AbstractCharacter>().SetTarget(buildingTarget, -1, waypoints, targetPosition);
                this.Leaders[unitId].GetComponent<AbstractCharacter>().SetAreaTargets(areaTargets);

                // When a wall was chosen in front of the original building, the original is kept
                // as the next building to go for.
                if(!buildingTarget.Equals(orgBuildingTarget))
                {
                    this.Leaders[unitId].GetComponent<AbstractCharacter>().SetNextReachableBuilding(orgBuildingTarget);
                }

                Dictionary<int, GameObject> swarm = this.Swarms[this.Leaders[unitId].GetComponent<AbstractCharacter>().GetSwarmId()];
                foreach(KeyValuePair<int, GameObject> data in swarm)
                {
                    // The leader was set above, so only followers are updated here; those that hit
                    // an area copy the leader's area targets.
                    if(!data.Value.GetComponent<AbstractCharacter>().GetLeader())
                    {
                        data.Value.GetComponent<AbstractCharacter>().SetTarget(buildingTarget, -1, new List<Vector2>(), targetPosition);
                        if(data.Value.GetComponent<AbstractCharacter>().GetData().AttackScope > 0)
                        {
                            data.Value.GetComponent<AbstractCharacter>().SetAreaTargets(this.Leaders[unitId].GetComponent<AbstractCharacter>().GetAreaTargets());
                        }
                    }
                }
            }
            else
            {
                this.Targets.Remove(unitId);
                AimSearch.UnitAIData data = this.unitAIEvents[0];
                data.State = AimSearch.UnitAIState.waiting;
                this.unitAIEvents[0] = data;
            }
        }
        else
        {
            this.unitAIEvents.RemoveAt(0);
        }
    }

    /// <summary>
    /// Runs once per frame and does a single piece of work: either one destroyed wall or one AI
    /// stage for the head of the queue.
    /// </summary>
    private void Update()
    {
        if(this.destroyedWalls.Count > 0)
        {
            // Each fight building not yet reachable whose blocking walls include the destroyed
            // wall re-checks its reachability, and then the wall is dropped from the queue.
            for(int i = 0; i < Fight.SP.FightBuildings.Count; i++)
            {
                if(!Building.SP.SectorBuildings[Fight.SP.FightBuildings[i]].Building.GetComponent<AbstractBuilding>().IsReachable)
                {
                    List<string> walls = new List<string>(Building.SP.SectorBuildings[Fight.SP.FightBuildings[i]].Building.GetComponent<AbstractBuilding>().GetBlockingWalls());
                    for(int j = 0; j < walls.Count; j++)
                    {
                        if(walls[j] == this.destroyedWalls[0])
                        {
                            Building.SP.SectorBuildings[Fight.SP.FightBuildings[i]].Building.GetComponent<AbstractBuilding>().CheckIsReachable(this.destroyedWalls[0]);
                            break;
                        }
                    }
                }
            }

            this.destroyedWalls.RemoveAt(0);
        }
        else if(this.unitAIEvents.Count > 0)
        {
            AimSearch.UnitAIData data = this.unitAIEvents[0];
            // Drives the head of the AI queue one stage per frame: waiting, then choseAim, then
            // calculatePath, then informSwarm. Each handler may set the head back to waiting or
            // remove it. The stage moves on only while the head is still the event read above,
            // so such a reset or removal is kept.
            switch(this.unitAIEvents[0].State)
            {
                // Stage one picks a target building for the head's leader.
                case AimSearch.UnitAIState.waiting:
                    this.ChooseNextTarget(this.unitAIEvents[0].UnitId);
                    if(this.unitAIEvents.Count > 0 && this.unitAIEvents[0].Equals(data))
                    {
                        data.State = AimSearch.UnitAIState.choseAim;
                        this.unitAIEvents[0] = data;
                    }

                    break;
                // Stage two searches a path to the chosen building.
                case AimSearch.UnitAIState.choseAim:
                    this.CheckPath(this.unitAIEvents[0].UnitId);
                    if(this.unitAIEvents.Count > 0 && this.unitAIEvents[0].Equals(data))
                    {
                        data.State = AimSearch.UnitAIState.calculatePath;
                        this.unitAIEvents[0] = data;
                    }

                    break;
                // Stage three hands the target to the leader and its followers.
                case AimSearch.UnitAIState.calculatePath:
                    this.SetTargetData(this.unitAIEvents[0].UnitId);
                    if(this.unitAIEvents.Count > 0 && this.unitAIEvents[0].Equals(data))
                    {
                        data.State = AimSearch.UnitAIState.informSwarm;
                        this.unitAIEvents[0] = data;
                    }

                    break;
                // Last stage: if the leader's building vanished in the meantime the search
                // restarts; otherwise the event is finished and removed.
                case AimSearch.UnitAIState.informSwarm:
                    if(this.unitAIEvents.Count > 0)
                    {
                        if(this.Leaders.ContainsKey(this.unitAIEvents[0].UnitId))
                        {
                            string buildingTarget = this.Leaders[this.unitAIEvents[0].UnitId].GetComponent<AbstractCharacter>().GetAimSearchData().BuildingTargetId;
                            if(!Building.SP.SectorBuildings.ContainsKey(buildingTarget))
                            {
                                this.Targets.Remove(this.unitAIEvents[0].UnitId);
                                AimSearch.UnitAIData unitData = this.unitAIEvents[0];
                                unitData.State = AimSearch.UnitAIState.waiting;
                                this.unitAIEvents[0] = unitData;
                            }
                            else
                            {
                                this.unitAIEvents.RemoveAt(0);

                                // Any leader without an aim that is not already queued is queued
                                // again, so a leader whose event was dropped is picked back up.
                                List<int> leaderIds = new List<int>(this.Leaders.Keys);
                                for(int i = 0; i < leaderIds.Count; i++)
                                {
                                    if(!this.Leaders[leaderIds[i]].GetComponent<AbstractCharacter>().GetAimSearchState())
                                    {
                                        bool isQueued = false;
                                        for(int j = 0; j < this.unitAIEvents.Count; j++)
                                        {
                                            if(this.unitAIEvents[j].UnitId == leaderIds[i])
                                            {
                                                isQueued = true;
                                                break;
                                            }
                                        }

                                        if(!isQueued)
                                        {
                                            Debug.LogWarning("Resett search " + leaderIds[i]);
                                            this.AddUnit(leaderIds[i]);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The event belongs to a unit that is no longer a leader, so it is
                            // dropped.
                            this.unitAIEvents.RemoveAt(0);
                        }
                    }

                    break;
            }
        }
    }

    /// <summary>
    /// Sorts by total cost, ascending, with nulls first. Equal costs compare as 0, as List.Sort
    /// requires.
    /// </summary>
    private class DistanceComparer : IComparer<PathNode>
    {
        public int Compare(PathNode a, PathNode b)
        {
            if(a == null)
            {
                return -1;
            }

            if(b == null)
            {
                return 1;
            }

            return a.CompleteDistance.CompareTo(b.CompleteDistance);
        }
    }
}
