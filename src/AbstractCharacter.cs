using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// One fighting unit, the component on every prefab of FightingCharacterController.UnitPrefabs.
/// FightingCharacterController places it and finds its target; the unit walks its waypoints in
/// world space (grid cell x, y at world x, z), attacks its target building once it is within its
/// action range, heals a comrade if it is a healer, and takes damage from the defense buildings
/// until it dies and leaves the fight.
/// </summary>
public class AbstractCharacter : MonoBehaviour
{
    /// <summary>
    /// Scale of the model in the unit cards and windows.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public float PreviewSize = 1f;

    private AimSearch.AimSearchData aimSearchData = new AimSearch.AimSearchData { BuildingTargetId = string.Empty, OriginalBuildingTargetId = string.Empty, Waypoints = new List<Vector2>() };
    private bool aimSearchState;
    private List<string> areaTargets = new List<string>();
    private float attackTime;
    private int currentHitpoints;
    private FightingUnits.FightingUnitData data;
    private int damageBoost;
    private bool hasData;
    private bool hasEndPoint;
    private bool hasHealTarget;
    private bool healingDebuff;
    private int healTarget = -1;
    private ObjectInfoDisplay hitBar;
    private Dictionary<int, GameObject> hitEffects = new Dictionary<int, GameObject>();
    private bool isLeader;
    private string nextReachableBuilding = string.Empty;
    private float speedBoost;
    private int swarmId;
    private Vector2 target;
    private string targetBuilding = string.Empty;
    private int unitId;
    private List<Vector2> waypoints = new List<Vector2>();

    /// <summary>
    /// A unit boost spell adds its damage to every later hit of this unit.
    /// </summary>
    public void BoostDamage(int damage)
    {
        this.damageBoost += damage;
    }

    /// <summary>
    /// A haste spell raises the move speed by the given fraction, 0.25 making it 25 % faster.
    /// </summary>
    public void BoostSpeed(float haste)
    {
        this.speedBoost += haste;
    }

    /// <summary>
    /// The hit bar hangs in the UI, not under the unit, so it is destroyed on its own.
    /// </summary>
    public void DestroyHitBar()
    {
        if (this.hitBar != null)
        {
            this.hitBar.Destroy();
            this.hitBar = null;
        }
    }

    public List<string> GetAreaTargets()
    {
        return this.areaTargets;
    }

    public AimSearch.AimSearchData GetAimSearchData()
    {
        return this.aimSearchData;
    }

    /// <summary>
    /// True once the unit got its target through SetTarget, false again after ResettAimData.
    /// </summary>
    public bool GetAimSearchState()
    {
        return this.aimSearchState;
    }

    public int GetCurrentHitpoints()
    {
        return this.currentHitpoints;
    }

    public FightingUnits.FightingUnitData GetData()
    {
        return this.data;
    }

    /// <summary>
    /// True while a healer has this unit as its patient, so a second healer picks another one.
    /// </summary>
    public bool GetHealingDebuff()
    {
        return this.healingDebuff;
    }

    public bool GetLeader()
    {
        return this.isLeader;
    }

    public int GetSwarmId()
    {
        return this.swarmId;
    }

    public Vector2 GetTarget()
    {
        return this.target;
    }

    public string GetTargetBuilding()
    {
        return this.targetBuilding;
    }

    public int GetUnitId()
    {
        return this.unitId;
    }

    public void RecieveDamage(int damage, int hitEffectIndex)
    {
        if (this.currentHitpoints <= 0)
        {
            return;
        }

        this.currentHitpoints -= damage;
        this.SetHitBar();

        // -1 shows no hit effect and -2 (rocket silo) brings its own; others index UnitHitEffect.
        // One effect per index is kept on the unit and played again on every hit.
        if (hitEffectIndex >= 0)
        {
            if (!this.hitEffects.ContainsKey(hitEffectIndex))
            {
                GameObject effect = (GameObject)Instantiate(FightingCharacterController.SP.UnitHitEffect[hitEffectIndex], this.transform.position, default(Quaternion));
                effect.transform.parent = this.transform;
                this.hitEffects.Add(hitEffectIndex, effect);
            }
            else if (this.hitEffects[hitEffectIndex].GetComponent<ParticleSystem>() != null)
            {
                this.hitEffects[hitEffectIndex].GetComponent<ParticleSystem>().Stop();
                this.hitEffects[hitEffectIndex].GetComponent<ParticleSystem>().Play();
            }
        }
    }

    /// <summary>
    /// Heals up to the full hitpoints; a dead unit is not brought back.
    /// </summary>
    public void RecieveHeal(int amount)
    {
        if (this.currentHitpoints > 0)
        {
            this.currentHitpoints = System.Math.Min(this.currentHitpoints + amount, this.data.Hitpoints);
            this.SetHitBar();
        }
    }

    /// <summary>
    /// Drops the aim, so the leader waits for the next target search of its AI event.
    /// </summary>
    public void ResettAimData()
    {
        this.aimSearchState = false;
        this.aimSearchData = new AimSearch.AimSearchData { BuildingTargetId = string.Empty, OriginalBuildingTargetId = string.Empty, Waypoints = new List<Vector2>() };
        this.targetBuilding = string.Empty;
        this.waypoints.Clear();
        this.hasEndPoint = false;
    }

    /// <summary>
    /// A search that starts anew (no original target) goes back to the building the unit was after
    /// before a wall stood in its way, as long as that building still stands.
    /// </summary>
    public void SetAimSearchTargetData(string buildingTargetId, List<Vector2> waypoints, string originalBuildingTargetId)
    {
        if (originalBuildingTargetId.Length == 0)
        {
            if (Building.SP.SectorBuildings.ContainsKey(this.nextReachableBuilding))
            {
                buildingTargetId = this.nextReachableBuilding;
            }

            this.nextReachableBuilding = string.Empty;
        }

        this.aimSearchData = new AimSearch.AimSearchData { BuildingTargetId = buildingTargetId, OriginalBuildingTargetId = originalBuildingTargetId, Waypoints = waypoints };
    }

    public void SetAreaTargets(List<string> buildingIds)
    {
        this.areaTargets = buildingIds;
    }

    public void SetData(FightingUnits.FightingUnitData data)
    {
        this.data = data;
        this.currentHitpoints = data.Hitpoints;
        this.hasData = true;
    }

    public void SetHasHealTarget(bool hasTarget)
    {
        this.hasHealTarget = hasTarget;
    }

    public void SetLeader(bool leader)
    {
        this.isLeader = leader;
    }

    public void SetNextReachableBuilding(string buildingId)
    {
        this.nextReachableBuilding = buildingId;
    }

    public void SetPosition(Vector3 position)
    {
        this.transform.position = position;
    }

    public void SetSwarmId(int swarmId)
    {
        this.swarmId = swarmId;
    }

    /// <summary>
    /// A leader gets its waypoints and walks them. A member gets no waypoints and walks straight to
    /// the end point; an end point of (0, 0) means there is none. A healer gets the unit id of its
    /// patient and follows the patient.
    /// </summary>
    public void SetTarget(string buildingId, int healTargetUnitId, List<Vector2> waypoints, Vector2 target)
    {
        this.targetBuilding = buildingId;
        this.waypoints = new List<Vector2>(waypoints);
        this.target = target;
        this.hasEndPoint = waypoints.Count == 0 && target != Vector2.zero;
        this.aimSearchState = true;

        if (healTargetUnitId != this.healTarget)
        {
            this.SetPatientDebuff(false);
            this.healTarget = healTargetUnitId;
            this.SetPatientDebuff(true);
        }
    }

    public void SetUnitId(int id)
    {
        this.unitId = id;
    }

    /// <summary>
    /// Called when the target building is destroyed: the unit stops, and a leader asks for a new
    /// target for its swarm.
    /// </summary>
    public void StopMoving()
    {
        this.waypoints.Clear();
        this.hasEndPoint = false;
        if (this.isLeader)
        {
            FightingCharacterController.SP.SetNewSwarmTarget(this.unitId);
        }
    }

    /// <summary>
    /// Hits the target building every AttackSpeed seconds, and with an area attack also the area
    /// targets. The special damage counts against buildings of the unit's primary target type.
    /// </summary>
    private void Attack(Building.BuildingData building)
    {
        Vector3 center = new Vector3(building.Position.x + (building.Size.x / 2), this.transform.position.y, building.Position.z + (building.Size.z / 2));
        this.transform.LookAt(center);
        this.attackTime += Time.deltaTime;
        if (this.attackTime < this.data.AttackSpeed)
        {
            return;
        }

        this.attackTime = 0f;
        if (this.GetComponent<UnitAttackEffect>() != null)
        {
            this.GetComponent<UnitAttackEffect>().StartAttackEffect(this.data.Type, building.ID, new Vector2(building.Position.x, building.Position.z));
        }

        List<string> hit = new List<string>(this.areaTargets);
        hit.Insert(0, building.ID);
        for (int i = 0; i < hit.Count; i++)
        {
            if (Building.SP.SectorBuildings.ContainsKey(hit[i]))
            {
                Building.BuildingData hitBuilding = Building.SP.SectorBuildings[hit[i]];
                int damage = (hitBuilding.Type == this.data.PrimaryTargets && !this.data.AttackAll && this.data.SpecialDamage > 0) ? this.data.SpecialDamage : this.data.NormalDamage;
                if (this.data.SpecialAttack == FightingUnits.SpecialAttacks.stun)
                {
                    hitBuilding.Building.GetComponent<AbstractBuilding>().StunBuilding(this.data.SpecialAttackTime);
                }

                hitBuilding.Building.GetComponent<AbstractBuilding>().ReceiveDamage(damage + this.damageBoost);
            }
        }
    }

    /// <summary>
    /// Leaves the fight: out of every collection of FightingCharacterController, the active unit
    /// count lowered, the object destroyed. When a leader dies, the first remaining member leads
    /// the swarm and searches a target.
    /// </summary>
    private void Die()
    {
        FightingCharacterController controller = FightingCharacterController.SP;
        controller.Army.Remove(this.unitId);
        controller.Healers.Remove(this.unitId);
        this.SetPatientDebuff(false);

        if (controller.Swarms.ContainsKey(this.swarmId))
        {
            controller.Swarms[this.swarmId].Remove(this.unitId);
            if (controller.Swarms[this.swarmId].Count == 0)
            {
                controller.Swarms.Remove(this.swarmId);
            }
        }

        if (this.isLeader)
        {
            controller.Leaders.Remove(this.unitId);
            controller.Targets.Remove(this.unitId);
            if (controller.Swarms.ContainsKey(this.swarmId))
            {
                foreach (KeyValuePair<int, GameObject> member in controller.Swarms[this.swarmId])
                {
                    member.Value.GetComponent<AbstractCharacter>().SetLeader(true);
                    controller.Leaders.Add(member.Key, member.Value);
                    controller.AddUnit(member.Key);
                    break;
                }
            }
        }

        Fight.SP.CurrentActiveUnits--;
        FightHUD.SP.UpdateMaximumFightingUnits();

        this.DestroyHitBar();
        Destroy(this.gameObject);
    }

    /// <summary>
    /// A healer walks to its patient and heals a share (Healing) of the patient's hitpoints every
    /// HealSpeed seconds. Without a patient, or once the patient is whole or gone, it asks for a new
    /// one once a second.
    /// </summary>
    private void Heal()
    {
        AbstractCharacter patient = null;
        if (this.hasHealTarget && FightingCharacterController.SP.Army.ContainsKey(this.healTarget))
        {
            patient = FightingCharacterController.SP.Army[this.healTarget].GetComponent<AbstractCharacter>();
        }

        this.attackTime += Time.deltaTime;
        if (patient == null || patient.currentHitpoints <= 0 || patient.currentHitpoints >= patient.data.Hitpoints)
        {
            if (this.attackTime >= 1f)
            {
                this.attackTime = 0f;
                this.SetPatientDebuff(false);
                this.healTarget = -1;
                FightingCharacterController.SP.SetHealTarget(this.unitId);
            }

            return;
        }

        if (Vector3.Distance(this.transform.position, patient.transform.position) > this.data.ActionRange)
        {
            this.MoveTo(patient.transform.position);
        }
        else if (this.attackTime >= this.data.HealSpeed)
        {
            this.attackTime = 0f;
            patient.RecieveHeal(Mathf.CeilToInt(patient.data.Hitpoints * this.data.Healing));
            if (this.GetComponent<UnitAttackEffect>() != null)
            {
                this.GetComponent<UnitAttackEffect>().StartAttackEffect(this.data.Type, string.Empty, new Vector2(patient.transform.position.x, patient.transform.position.z));
            }
        }
    }

    /// <summary>
    /// True when a cell of the building lies within the action range (at least 1, so the attack
    /// points beside the building count) of the unit's cell, measured in cells on either axis.
    /// </summary>
    private bool IsInRange(string buildingId)
    {
        int range = System.Math.Max(this.data.ActionRange, 1);
        int x = Mathf.FloorToInt(this.transform.position.x);
        int z = Mathf.FloorToInt(this.transform.position.z);
        for (int i = System.Math.Max(0, x - range); i <= System.Math.Min((int)Sector.SP.SectorRect.width - 1, x + range); i++)
        {
            for (int j = System.Math.Max(0, z - range); j <= System.Math.Min((int)Sector.SP.SectorRect.height - 1, z + range); j++)
            {
                if (Sector.SP.SectorArrayData[i, j].BuildingId == buildingId)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Moves towards the point at MoveSpeed (raised by haste) per second, keeping the height.
    /// Returns true once the point is reached.
    /// </summary>
    private bool MoveTo(Vector3 point)
    {
        point.y = this.transform.position.y;
        if (Vector3.Distance(this.transform.position, point) > 0.001f)
        {
            this.transform.LookAt(point);
        }

        this.transform.position = Vector3.MoveTowards(this.transform.position, point, this.data.MoveSpeed * (1f + this.speedBoost) * Time.deltaTime);
        return Vector3.Distance(this.transform.position, point) <= 0.001f;
    }

    private void OnDestroy()
    {
        this.DestroyHitBar();
    }

    private void SetHitBar()
    {
        if (this.hitBar == null)
        {
            this.hitBar = MenuController.SP.CreateNewInfoDisplay(BuildingController.SP.InfoDisplayHitpoints, this.transform, default(Vector3), new Vector2(0f, 35f));
        }

        this.hitBar.ChangeProgressBar(Mathf.Max(this.currentHitpoints, 0), this.data.Hitpoints);
        this.hitBar.ChangeText(string.Empty);
    }

    private void SetPatientDebuff(bool debuff)
    {
        if (this.healTarget > -1 && FightingCharacterController.SP.Army.ContainsKey(this.healTarget))
        {
            FightingCharacterController.SP.Army[this.healTarget].GetComponent<AbstractCharacter>().healingDebuff = debuff;
        }
    }

    /// <summary>
    /// Only units placed by FightingCharacterController (SetData) act; prefabs and previews do not.
    /// A unit without hitpoints dies here, not in RecieveDamage, because the towers still read the
    /// army while they fire. Units act only while the fight is active.
    /// </summary>
    private void Update()
    {
        if (!this.hasData)
        {
            return;
        }

        if (this.currentHitpoints <= 0)
        {
            this.Die();
            return;
        }

        if (!Fight.SP.FightInformation.Active || Fight.SP.FightInformation.Finished)
        {
            return;
        }

        if (this.data.IsHealer)
        {
            this.Heal();
            return;
        }

        if (!Building.SP.SectorBuildings.ContainsKey(this.targetBuilding))
        {
            // A leader whose target is gone without a word asks for a new one; members wait for
            // their leader.
            if (this.isLeader && this.aimSearchState)
            {
                this.StopMoving();
            }

            return;
        }

        Building.BuildingData building = Building.SP.SectorBuildings[this.targetBuilding];
        if (this.IsInRange(building.ID))
        {
            this.Attack(building);
        }
        else if (this.waypoints.Count > 0)
        {
            if (this.MoveTo(new Vector3(this.waypoints[0].x, 0f, this.waypoints[0].y)))
            {
                this.waypoints.RemoveAt(0);
            }
        }
        else if (this.hasEndPoint)
        {
            this.hasEndPoint = !this.MoveTo(new Vector3(this.target.x, 0f, this.target.y));
        }
        else
        {
            this.MoveTo(new Vector3(building.Position.x + (building.Size.x / 2), 0f, building.Position.z + (building.Size.z / 2)));
        }
    }
}
