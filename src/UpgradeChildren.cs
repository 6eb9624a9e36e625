/*
 * Fills one slot of a scrolling upgrade list and makes it react to how far it sits from a fixed
 * grid point. SetUpgradeData sets the labels and picks one of two states. The locked state applies
 * when the maximum level is reached or the building level is too low; it shows a sprite, a notice
 * label and a locked background. The unlocked state shows either a live 3D unit preview placed
 * under Picture or a spell sprite. It also stores gridPos. Every frame, Update measures the
 * distance from that point to the slot, grows the slot and raises its depth as it nears, and
 * passes its id on through SetUpgrade once close enough. Until SetUpgradeData runs, gridPos is the
 * zero vector and upgradeId is null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// A upgrade item in the upgrade detail list.
/// </summary>
public class UpgradeChildren : MonoBehaviour
{
    #region Fields

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel BuildingLevel;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite BuildingLevelBG;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Item;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Picture;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Shine;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite SlotBG;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel UpgradeName;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel UpgradeStep;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite UpgradeStepBG;

    /// <summary>
    /// World-space point that Update measures this slot against; only SetUpgradeData assigns it.
    /// </summary>
    private Vector3 gridPos;
    /// <summary>
    /// True when SetUpgradeData took either locked branch (max level or building level too low);
    /// IsLocked exposes it.
    /// </summary>
    private bool locked;
    /// <summary>
    /// Preview instance created only in the unlocked unit branch; it is a child of Picture, so
    /// hiding Picture also hides the model.
    /// </summary>
    private GameObject unitModell;

    /// <summary>
    /// The upgrade identifier.
    /// </summary>
    private string upgradeId;

    #endregion

    #region Methods and Operators

    /// <summary>
    /// Determines whether this instance is locked.
    /// </summary>
    ///
    /// <returns>
    /// The locked.
    /// </returns>
    public bool IsLocked()
    {
        return this.locked;
    }

    /// <summary>
    /// Ons the click select upgrade.
    /// </summary>
    public void OnClickSelectUpgrade()
    {
        // Clicking does not select the upgrade directly: it hands this slot's transform to
        // AcademyWindow.SP.CenterItem, and selection happens in Update once the slot's distance to
        // gridPos drops below 0.2.
        AcademyWindow.SP.CenterItem(transform);
    }

    /// <summary>
    /// Sets the upgrade.
    /// </summary>
    public void SetUpgrade()
    {
        // Passes this slot's upgradeId and GameObject. Update calls this on every frame the slot
        // stays within 0.2 of gridPos, so it runs repeatedly, not once.
        AcademyWindow.SP.SetUnitID(this.upgradeId, gameObject);
    }

    /// <summary>
    /// Sets the upgrade data.
    /// </summary>
    ///
    /// <param name="name">
    /// The name.
    /// </param>
    /// <param name="modellId">
    /// The modell identifier.
    /// </param>
    /// <param name="id">
    /// The identifier.
    /// </param>
    /// <param name="level">
    /// The level.
    /// </param>
    /// <param name="buildingLevel">
    /// The building level.
    /// </param>
    /// <param name="buildingName">
    /// The building name.
    /// </param>
    /// <param name="step">
    /// The step.
    /// </param>
    /// <param name="type">
    /// The type.
    /// </param>
    /// <param name="gridPos">
    /// The grid position.
    /// </param>
    /// <param name="maxLevel">
    /// The max level.
    /// </param>
    public void SetUpgradeData(
        string name,
        int modellId,
        string id,
        int level,
        int buildingLevel,
        string buildingName,
        int step,
        Academy.UpgradeTypes type,
        Vector3 gridPos,
        bool maxLevel)
    {
        this.UpgradeName.text = name;
        this.upgradeId = id;
        this.UpgradeStep.text = step.ToString();
        // maxLevel is checked before the building level, so a maxed upgrade shows the MAX_RESEARCH
        // notice and stays locked even when the building level would be high enough.
        if (maxLevel)
        {
            this.BuildingLevel.text = Translation.SP.GetTranslation("MAX_RESEARCH");
            this.BuildingLevel.gameObject.SetActive(true);
            this.BuildingLevelBG.gameObject.SetActive(true);

            // Locked units get a static sprite rather than a 3D model, for example modellId 3
            // gives "InactiveUnit_3"; every type other than unit falls to the spell sprite.
            if (type == Academy.UpgradeTypes.unit)
            {
                this.Picture.GetComponent<UISprite>().spriteName = "InactiveUnit_" + modellId;
            }
            else
            {
                this.Picture.GetComponent<UISprite>().spriteName = "Spell_" + modellId;
            }

            this.SlotBG.spriteName = "Karte_i";
            this.locked = true;
        }
        else
        {
            // Only a required level strictly above the building level locks the slot; level 4 with
            // buildingLevel 4 goes to the unlocked branch.
            if (level > buildingLevel)
            {
                string text = Translation.SP.GetTranslation("REQUIRED_BUILDING_LEVEL");
                // The translated text carries ##BuildingName## and ##Level## placeholders; the
                // number filled in is the required level, not the building's current one.
                text = text.Replace("##BuildingName##", buildingName.ToString());
                text = text.Replace("##Level##", level.ToString());

                this.BuildingLevel.text = text;
                this.BuildingLevel.gameObject.SetActive(true);
                this.BuildingLevelBG.gameObject.SetActive(true);

                if (type == Academy.UpgradeTypes.unit)
                {
                    this.Picture.GetComponent<UISprite>().spriteName = "InactiveUnit_" + modellId;
                }
                else
                {
                    this.Picture.GetComponent<UISprite>().spriteName = "Spell_" + modellId;
                }

                this.SlotBG.spriteName = "Karte_i";
                this.locked = true;
            }
            else
            {
                // Unlocked slots need no notice, so both the label and its background are hidden.
                this.BuildingLevel.gameObject.SetActive(false);
                this.BuildingLevelBG.gameObject.SetActive(false);
                if (type == Academy.UpgradeTypes.unit)
                {
                    // The sprite is turned off so the instantiated 3D model shows in its place;
                    // the prefab is chosen from UnitPrefabs by modellId and created at the origin.
                    this.Picture.GetComponent<UISprite>().enabled = false;
                    this.unitModell = Instantiate(FightingCharacterController.SP.UnitPrefabs[modellId], 
                        new Vector3(), 
                        new Quaternion()) as GameObject;
                    this.unitModell.name = "Preview_" + name;
                    // Parenting under Picture ties the model's visibility to Picture, which Update
                    // switches on and off.
                    this.unitModell.transform.parent = this.Picture.transform;
                    // Removing the Rigidbody keeps physics from moving the preview.
                    Destroy(this.unitModell.GetComponent<Rigidbody>());
                    // Uniform scale on all three axes, taken from the unit's
                    // AbstractCharacter.PreviewSize.
                    this.unitModell.transform.localScale = new Vector3(
                        this.unitModell.transform.GetComponent<AbstractCharacter>().PreviewSize, 
                        this.unitModell.transform.GetComponent<AbstractCharacter>().PreviewSize, 
                        this.unitModell.transform.GetComponent<AbstractCharacter>().PreviewSize);
                    // Vertical offsets are hand-tuned per unit kind: air units sit lower, at -84,
                    // or -105 for the bomb. Tank, catapult and mortar sit at -37.2 and every other
                    // ground unit at -40. All of them share z -70.
                    if (FightingUnits.SP.UnitsConfig[modellId].AttackType == FightingUnits.AttackTypes.air)
                    {
                        if (FightingUnits.SP.UnitsConfig[modellId].Type == (int)UnitType.Bomb)
                        {
                            this.unitModell.transform.localPosition = new Vector3(0, -105, -70);
                        }
                        else
                        {
                            this.unitModell.transform.localPosition = new Vector3(0, -84, -70);
                        }
                    }
                    else
                    {
                        if (FightingUnits.SP.UnitsConfig[modellId].Type == (int)UnitType.Tank || 
                            FightingUnits.SP.UnitsConfig[modellId].Type == (int)UnitType.Catapult || 
                            FightingUnits.SP.UnitsConfig[modellId].Type == (int)UnitType.Mortar)
                        {
                            this.unitModell.transform.localPosition = new Vector3(0, -37.2f, -70.0f);
                        }
                        else
                        {
                            this.unitModell.transform.localPosition = new Vector3(0, -40f, -70.0f);
                        }
                    }

                    // A fixed world rotation, set after parenting, so every preview faces the same
                    // way whatever the parent's rotation.
                    this.unitModell.transform.rotation = Quaternion.Euler(15, 140, 345);

                    // Sets the layer on the model and every child, not just the root, so the whole
                    // preview shares the NGUI layer.
                    ChangeLayer.SetLayerRecursively(this.unitModell.gameObject, LayerMask.NameToLayer("NGUI"));
                }
                else
                {
                    this.Picture.GetComponent<UISprite>().spriteName = "Spell_" + modellId;
                }

                // Unlocked slots use the "Karte_n" background; both locked branches use "Karte_i".
                this.SlotBG.spriteName = "Karte_n";
                this.locked = false;
            }
        }

        // Stored in every branch, so proximity scaling works for locked slots too.
        this.gridPos = gridPos;
    }

    /// <summary>
    /// Update is called once per frame.
    /// </summary>
    private void Update()
    {
        // Rounding to four decimals makes exact zero reachable when the slot sits on gridPos.
        var distance = (float)Math.Round(Vector3.Distance(this.gridPos, this.gameObject.transform.position), 4);
        // Zero is replaced because the depths below divide 100 by distance; at 0.01 the base depth
        // is 10000.
        if (distance == 0)
        {
            distance = 0.01f;
        }

        // Inside 0.40 the slot scales up as it nears: at 0.1 the scale is (1.45, 1.35, 1) and at
        // 0.39 it is (1.16, 1.06, 1). Depth base is ceil(100/distance), e.g. 0.25 gives 400, so
        // SlotBG 401, name 402, step label 404. Even at 0.39 the base is 257, well above the 1–4
        // depths of far slots, so the nearest slot draws on top.
        if (distance < 0.40)
        {
            this.Item.transform.localScale = new Vector3(1.55f - distance, 1.45f - distance, 1);
            this.SlotBG.depth = Mathf.CeilToInt(100f / distance) + 1;
            this.Shine.GetComponent<UISprite>().depth = Mathf.CeilToInt(100f / distance) + 1;
            this.UpgradeName.depth = Mathf.CeilToInt(100f / distance) + 2;
            this.Picture.GetComponent<UISprite>().depth = Mathf.CeilToInt(100f / distance) + 2;
            this.BuildingLevel.depth = Mathf.CeilToInt(100f / distance) + 4;
            this.BuildingLevelBG.depth = Mathf.CeilToInt(100f / distance) + 3;
            this.UpgradeStep.depth = Mathf.CeilToInt(100f / distance) + 4;
            this.UpgradeStepBG.depth = Mathf.CeilToInt(100f / distance) + 3;
            // Inside 0.2 the slot counts as the selected one.
            if (distance < 0.2f)
            {
                this.SetUpgrade();
            }

            // While any popup is open, Picture (and with it any unit preview) is hidden; it
            // returns once no popups remain.
            if (PopupManager.Instance.ActivePopups.Count > 0)
            {
                if (this.Picture.activeSelf)
                {
                    this.Picture.SetActive(false);
                }
            }
            else
            {
                if (!this.Picture.activeSelf)
                {
                    this.Picture.SetActive(true);
                }
            }
        }
        else
        {
            // Far slots drop back to scale 1 and the base depths 1–4, keeping the same relative
            // order as the near case.
            this.Item.transform.localScale = new Vector3(1, 1, 1);
            this.SlotBG.depth = 1;
            this.Shine.GetComponent<UISprite>().depth = 1;
            this.UpgradeName.depth = 2;
            this.Picture.GetComponent<UISprite>().depth = 2;
            this.BuildingLevel.depth = 4;
            this.BuildingLevelBG.depth = 3;
            this.UpgradeStep.depth = 4;
            this.UpgradeStepBG.depth = 3;
            // Beyond 0.7 Picture is hidden regardless of popups; between 0.40 and 0.7 the same
            // popup rule as the near case applies.
            if (distance > 0.7f)
            {
                this.Picture.SetActive(false);
            }
            else
            {
                if (PopupManager.Instance.ActivePopups.Count > 0)
                {
                    if (this.Picture.activeSelf)
                    {
                        this.Picture.SetActive(false);
                    }
                }
                else
                {
                    if (!this.Picture.activeSelf)
                    {
                        this.Picture.SetActive(true);
                    }
                }
            }
        }
    }

    #endregion
}
