/*
 * Drives one unit card in a scrolling selection strip. SetUnitData fills the labels and either
 * shows a locked card with a building-level requirement or builds a live 3D preview of the unit
 * under Picture. Each frame, Update compares the card's world position with the gridPos stored by
 * SetUnitData. Near that point the card grows, its widgets are raised above neighbouring cards,
 * and the card reports its unit id to UnitProduction. Open popups hide the preview and disable the
 * card's collider, so SetUnitData must run before Update's distance checks mean anything.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Unitschildren.
/// </summary>
public class UnitsChildren : MonoBehaviour
{
	/// <summary>
	/// The Item.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject Item;

	/// <summary>
	/// The Level.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject Level;

	/// <summary>
	/// The Picture.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject Picture;

	/// <summary>
	/// The Shine.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject Shine;

	/// <summary>
	/// The SlotBG.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite SlotBG;

	/// <summary>
	/// The UnitBuildingLevel.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel UnitBuildingLevel;

	/// <summary>
	/// The UnitCount.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel UnitCount;

	/// <summary>
	/// The UnitCountBG.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite UnitCountBG;

	/// <summary>
	/// The UnitName.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel UnitName;

	/// <summary>
	/// The UnitUpgradeStep.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel UnitUpgradeStep;

	/// <summary>
	/// The UnitUpgradeStepBG
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite UnitUpgradeStepBG;

	/// <summary>
	/// Reference point that Update measures the card's distance from; it is zero until SetUnitData
	/// stores it.
	/// </summary>
	Vector3	gridPos;
	/// <summary>
	/// True when the unit's required level exceeds the building level given to SetUnitData.
	/// </summary>
	bool	locked;
	/// <summary>
	/// Index into Barracks.SP.AvailableUnits; it is also the value passed to UnitProduction.
	/// </summary>
	int		unitId;
	/// <summary>
	/// Preview instance parented under Picture; it is created only for unlocked cards.
	/// </summary>
	GameObject unitModell;

	/// <summary>
	/// Gets the type of the unit.
	/// </summary>
	/// <returns>The unit type.</returns>
	public int GetUnitType()
	{
		// Returns the index stored by SetUnitData, not the Type field of the AvailableUnits entry.
		return this.unitId;
	}

	/// <summary>
	/// Is the unit locked.
	/// </summary>
	public bool IsLocked()
	{
		return this.locked;
	}

	/// <summary>
	/// Raises the click select unit event.
	/// </summary>
	public void OnClickSelectUnit()
	{
		// The card's own SetDetails call happens later, in Update, once its distance to gridPos
		// drops below 0.2.
		UnitProduction.SP.CenterItem(this.transform);
	}

	/// <summary>
	/// Sets the details.
	/// </summary>
	public void SetDetails()
	{
		// Update calls this on every frame while the card is within 0.2 of gridPos, so repeated
		// calls must be harmless.
		UnitProduction.SP.SetUnitID(this.unitId, this.gameObject);
	}

	/// <summary>
    /// Sets the data of the unit.
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="count">Count.</param>
    /// <param name="id">Identifier.</param>
    /// <param name="level">Level.</param>
    /// <param name="buildingLevel">Building level.</param>
    /// <param name="buildingName">Building name.</param>
    /// <param name="step">Step.</param>
    /// <param name="isActive">If set to <c>true</c> is active.</param>
    /// <param name="gridPos">Grid position.</param>
	public void SetUnitData(string name, int count, int id, int level, int buildingLevel, string buildingName, int step, bool isActive, Vector3 gridPos)
	{
		this.UnitName.text = name;
		this.UnitCount.text = "x" + count.ToString();
		// The count text set above is cleared again in the locked branch.
		this.UnitUpgradeStep.text = step.ToString();

		this.unitId = id;

		this.Shine.SetActive(false);

		// Equal levels count as unlocked; for example, level 3 against building level 2 locks the
		// card, while 3 against 3 does not.
		if (level > buildingLevel)
		{
			this.Picture.GetComponent<UISprite>().enabled = true;
			// The sprite name comes from the Type of the AvailableUnits entry at index unitId, not
			// from the id itself.
			this.Picture.GetComponent<UISprite>().spriteName = "InactiveUnit_" + Barracks.SP.AvailableUnits[this.unitId].Type.ToString();

			string barracksTranslation = Translation.SP.GetTranslation("REQUIRED_BUILDING_LEVEL");

			// Fills the two placeholders in the translated requirement text.
			barracksTranslation = barracksTranslation.Replace("##BuildingName##", buildingName);
			barracksTranslation = barracksTranslation.Replace("##Level##", level.ToString());

        	this.UnitBuildingLevel.text = barracksTranslation;

			this.Level.SetActive(true);
			this.SlotBG.spriteName = "Karte_i";
			// A locked card shows no count badge at all.
			this.UnitCountBG.spriteName = string.Empty;
			this.UnitCount.text = string.Empty;

			this.locked = true;
		}
		else
		{
			this.Picture.GetComponent<UISprite>().enabled = false;

			// The prefab is chosen by unit Type, and each unlocked call creates a new instance
			// under Picture.
			this.unitModell = Instantiate(FightingCharacterController.SP.UnitPrefabs[Barracks.SP.AvailableUnits[this.unitId].Type], new Vector3(), new Quaternion()) as GameObject;
			this.unitModell.name = "Preview_" + Barracks.SP.AvailableUnits[this.unitId].Name;
			this.unitModell.transform.parent = this.Picture.transform;
			// Removes physics from the preview so it stays where it is placed.
			Destroy(this.unitModell.GetComponent<Rigidbody>());

			// Applies the prefab's PreviewSize uniformly on all three axes.
			this.unitModell.transform.localScale = new Vector3(this.unitModell.transform.GetComponent<AbstractCharacter>().PreviewSize, this.unitModell.transform.GetComponent<AbstractCharacter>().PreviewSize, this.unitModell.transform.GetComponent<AbstractCharacter>().PreviewSize);

			// Vertical offset depends on the unit kind: a bomb uses -85, other air units -65,
			// tank, catapult and mortar -20.5, and everything else -28.8; z is always -70.
			if (Barracks.SP.AvailableUnits[this.unitId].AttackType == FightingUnits.AttackTypes.air)
			{
				if (Barracks.SP.AvailableUnits[this.unitId].Type == (int)UnitType.Bomb)
				{
					this.unitModell.transform.localPosition = new Vector3(0f, -85f, -70f);
				}
				else
				{
					this.unitModell.transform.localPosition = new Vector3(0f, -65f, -70f);
				}
			}
			else if (Barracks.SP.AvailableUnits[this.unitId].Type == (int)UnitType.Tank
				|| Barracks.SP.AvailableUnits[this.unitId].Type == (int)UnitType.Catapult
				|| Barracks.SP.AvailableUnits[this.unitId].Type == (int)UnitType.Mortar)
			{
				this.unitModell.transform.localPosition = new Vector3(0f, -20.5f, -70f);
			}
			else
			{
				this.unitModell.transform.localPosition = new Vector3(0f, -28.8f, -70f);
			}

			this.unitModell.transform.rotation = Quaternion.Euler(15, 140, 345);

			// Moves the whole model hierarchy onto the NGUI layer, the same layer as the card's
			// widgets.
			ChangeLayer.SetLayerRecursively(this.unitModell.gameObject, LayerMask.NameToLayer("NGUI"));

			this.UnitBuildingLevel.text = string.Empty;

			this.Level.SetActive(false);
			this.UnitCountBG.spriteName = "preisschild";

			// Only an unlocked, active card gets the highlighted frame and the shine.
			if (isActive)
			{
				this.SlotBG.spriteName = "Karte_s";
				this.Shine.SetActive(true);
			}
			else
			{
				this.SlotBG.spriteName = "Karte_n";
			}

			this.locked = false;
		}

		this.gridPos = gridPos;
	}

	/// <summary>
	/// Updates the amount.
	/// </summary>
	/// <param name="amount">Amount.</param>
	public void UpdateAmount(int amount)
	{
		this.UnitCount.text = "x" + amount.ToString();
	}

	void Update()
	{
		// The distance is rounded to 4 decimals before any threshold comparison.
		float distance = (float)System.Math.Round(Vector3.Distance(this.gridPos, this.gameObject.transform.position), 4);

		if (distance == 0)
		{
			// Prevents a division by zero in the depth math below; at 0.01 the base depth becomes
			// 10000.
			distance = 0.01f;			
		}

		if (distance < 0.4)
		{
			// At distance 0.25, the scale is 1.45 - 0.25 = 1.2 wide and 1.35 - 0.25 = 1.1 high, so
			// closer cards grow larger.
			this.Item.transform.localScale = new Vector3((1.25f + 0.2f) - distance, (1.25f + 0.1f) - distance, 1f);

			// The base depth is CeilToInt(100 / distance); at 0.25 that is 400, so SlotBG gets 401
			// and UnitBuildingLevel gets 404, keeping the offsets used in the far branch.
			this.SlotBG.depth = Mathf.CeilToInt(100f / distance) + 1;
			this.Shine.GetComponent<UISprite>().depth = Mathf.CeilToInt(100f / distance) + 1;
			this.UnitName.depth = Mathf.CeilToInt(100f / distance) + 2;
			this.UnitCountBG.depth = Mathf.CeilToInt(100f / distance) + 2;
			this.Picture.GetComponent<UISprite>().depth = Mathf.CeilToInt(100f / distance) + 2;
			this.UnitCount.depth = Mathf.CeilToInt(100f / distance) + 3;
			this.Level.GetComponent<UISprite>().depth = Mathf.CeilToInt(100f / distance) + 3;
			this.UnitBuildingLevel.depth = Mathf.CeilToInt(100f / distance) + 4;
			this.UnitUpgradeStepBG.depth = Mathf.CeilToInt(100f / distance) + 2;
			this.UnitUpgradeStep.depth = Mathf.CeilToInt(100f / distance) + 3;

			// A tighter threshold than the scaling one, so a card only becomes the selected unit
			// when it is nearly centred.
			if (distance < 0.2f)
			{
				this.SetDetails();
			}

			// While any popup is open, the preview is hidden and clicks on the card are blocked.
			if (PopupManager.Instance.ActivePopups.Count > 0)
			{
				if (this.Picture.activeSelf)
				{
					this.Picture.SetActive(false);
				}

				this.Item.GetComponent<BoxCollider>().enabled = false;
			}
			else
			{
				if (!this.Picture.activeSelf)
				{
					this.Picture.SetActive(true);
				}

				this.Item.GetComponent<BoxCollider>().enabled = true;
			}
		}
		else
		{
			// Between 0.4 and 0.7 the card returns to normal size and base depths of 1 to 4.
			this.Item.transform.localScale = new Vector3(1f, 1f, 1f);

			this.SlotBG.depth = 1;
			this.Shine.GetComponent<UISprite>().depth = 1;
			this.UnitName.depth = 2;
			this.UnitCountBG.depth = 2;
			this.Picture.GetComponent<UISprite>().depth = 2;
			this.UnitCount.depth = 3;
			this.Level.GetComponent<UISprite>().depth = 3;
			this.UnitBuildingLevel.depth = 4;
			this.UnitUpgradeStepBG.depth = 2;
			this.UnitUpgradeStep.depth = 3;

			// Beyond 0.7 only the preview is hidden; the collider keeps whatever state it last
			// had.
			if (distance > 0.7f)
			{
				this.Picture.SetActive(false);
			}
			else if (PopupManager.Instance.ActivePopups.Count > 0)
			{
				if (this.Picture.activeSelf)
				{
					this.Picture.SetActive(false);
				}

				this.Item.GetComponent<BoxCollider>().enabled = false;
			}
			else
			{
				if (!this.Picture.activeSelf)
				{
					this.Picture.SetActive(true);
				}

				this.Item.GetComponent<BoxCollider>().enabled = true;
			}
		}
	}
}
