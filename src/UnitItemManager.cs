/*
 * Drives one unit card in the unit HUD. SetData fills the labels and picks one of three looks:
 * locked, unowned but buyable, or owned. SetAmount rebuilds that look when the count changes.
 * Owned cards show a live 3D model spawned from the unit prefab under UnitPicture, while unowned
 * ones show an InactiveUnit_ sprite. Each frame, Update measures how far the card sits from
 * gridPos, enlarging and raising the card's widgets near it and selecting the unit once it is
 * close enough. The click handlers open the buy or detail window or centre the card, and all of
 * them are ignored during the tutorial.
 */
using UnityEngine;
using System.Diagnostics.CodeAnalysis;

[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
public class UnitItemManager : MonoBehaviour
{
    /// <summary>
    /// Count shown on the card. Zero selects the locked or unowned look and makes SelectUnit clear
    /// the fighting type to -1.
    /// </summary>
    public int Amount { get; set; }
    public GameObject BuyUnitBTN;
    public GameObject Item;
    public GameObject LevelBG;
    public UILabel LevelText;
    /// <summary>
    /// Level needed for this unit. When it is above the player's level, the card is drawn locked
    /// and OnClickBuyUnit shows a warning instead of the buy window.
    /// </summary>
    public int Level { get; set; }
    public GameObject Shine;
    public UILabel UnitAmount;
    public UISprite UnitAmountBG;
    public UISprite UnitAmountIcon;
    public UISprite UnitBG;
    public UILabel UnitName;
    public GameObject UnitPicture;
    public UILabel UnitUpgrade;
    public UISprite UnitUpgradeBG;
    public GameObject UnitDetailBTN;
    public UISprite UnitDetailIcon;
    /// <summary>
    /// Unit type this card last handed to the fighting controller, or -1 when it has none to hand
    /// over. SelectUnit compares it with the controller's type to skip repeat work.
    /// </summary>
    private int currentUnitType;
    /// <summary>
    /// Reference point set by SetData. Update measures the card's world position against it every
    /// frame.
    /// </summary>
    private Vector3 gridPos;
    /// <summary>
    /// Preview model instance owned by this card. SetAmount destroys it before building a new one.
    /// </summary>
    private GameObject unitModell;
    private int unitType;

    /// <summary>
    /// Does nothing during the tutorial. A locked card gets a warning popup whose ##Level##
    /// placeholder is filled from the unit config entry for unitType. Otherwise the buy window is
    /// set up for unitType and the menu switches to it.
    /// </summary>
    public void OnClickBuyUnit()
    {
         
        string text;
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            if (this.Level > Player.SP.CurrentPlayerData.PlayerLevel.Level) 
            {
                text = Translation.SP.GetTranslation("ERROR_CODE_88");
                text = text.Replace("##Level##", FightingUnits.SP.UnitsConfig[this.unitType].Level.ToString());
                PopupManager.NewPopup(text, Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
            }
            else
            {
                BuyUnitWindow.SP.Init(this.unitType, 0);
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.buyUnit);    
            }
        }
    }

    /// <summary>
    /// Ignored during the tutorial; otherwise hands this card's transform to the HUD to centre.
    /// </summary>
    public void OnClickSelectUnit()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            UnitHUD.SP.CenterItem(this.transform);
        }
    }

    /// <summary>
    /// Ignored during the tutorial; otherwise prepares the detail window for unitType and switches
    /// the menu to it.
    /// </summary>
    public void OnClickSetDetail()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            UnitDetailWindow.SP.Init(this.unitType);
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.unitDetail);
        }
    } 

    /// <summary>
    /// Acts only when the controller's type differs from currentUnitType, so the per-frame calls
    /// from Update settle after one change. Example: with Amount 3 and unitType 5, a controller
    /// holding 2 is set to 5, and later calls see 5 == 5 and return. With Amount 0, both the
    /// controller and currentUnitType become -1, and later calls see -1 == -1.
    /// </summary>
    public void SelectUnit()
    {
        if (FightingCharacterController.SP.Type != this.currentUnitType)
        {
            // The HUD is told about this card's button even when the amount is zero.
            UnitHUD.SP.SetCurrentUnitButton(this.unitType);

            if (this.Amount > 0)
            {
                this.currentUnitType = this.unitType;
                FightingCharacterController.SP.Type = this.unitType;
            }
            else
            {
                this.currentUnitType = -1;
                FightingCharacterController.SP.Type = -1;
            }
        }
    }

    /// <summary>
    /// Rebuilds the card after its count changes, using the same three looks as SetData. It relies
    /// on unitType, Level and UnitName having been set by SetData first.
    /// </summary>
    public void SetAmount(int amount)
    {
        this.UnitAmount.text = amount.ToString();
        this.Amount = amount;

        // Removes the earlier preview so this call does not add a second model next to it. Unity
        // performs the Destroy at the end of the frame.
        if (unitModell != null)
        {
            Destroy(unitModell.gameObject);
        }

        if (this.Amount == 0)
        {
            // -1 makes the next SelectUnit push -1 to the controller if the controller holds any
            // other type.
            this.currentUnitType = -1;
            // Locked look: the level hint shows, while the buy button, detail button and amount
            // tag are hidden, and the flat sprite is chosen by unitType.
            if (this.Level > Player.SP.CurrentPlayerData.PlayerLevel.Level)
            {
                this.UnitBG.spriteName = "Karte_i";
                this.UnitAmountBG.spriteName = "preisschild_i";
                this.LevelBG.SetActive(true);
                this.BuyUnitBTN.SetActive(false);
                this.UnitDetailBTN.SetActive(false);
                this.UnitAmountBG.gameObject.SetActive(false);
                this.UnitPicture.GetComponent<UISprite>().enabled = true;
                this.UnitPicture.GetComponent<UISprite>().spriteName = "InactiveUnit_"+unitType;
            }
            else
            {
                this.UnitAmountBG.gameObject.SetActive(true);
                this.LevelBG.SetActive(false);
                this.UnitPicture.GetComponent<UISprite>().enabled = true;
                this.UnitPicture.GetComponent<UISprite>().spriteName = "InactiveUnit_"+unitType;
                this.UnitBG.spriteName = "Karte_i";
                this.UnitAmountBG.spriteName = "preisschild_i";  

                // During the tutorial both buttons stay hidden, even for a buyable card.
                if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
                {
                    this.BuyUnitBTN.SetActive(true);
                    this.UnitDetailBTN.SetActive(true);
                }
                else
                {
                    this.BuyUnitBTN.SetActive(false);
                    this.UnitDetailBTN.SetActive(false);
                }

            }
        }
        else
        {
            this.UnitBG.spriteName = "Karte_n";
            this.UnitAmountBG.spriteName = "preisschild";  
            this.BuyUnitBTN.SetActive(false);
            // An owned card offers its own type to the controller on the next SelectUnit.
            this.currentUnitType = this.unitType;

            if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
            {
                this.UnitDetailBTN.SetActive(true);
            }
            else
            {
                this.UnitDetailBTN.SetActive(false);
            }

            // Hides the flat sprite so only the 3D model shows inside UnitPicture.
            this.UnitPicture.GetComponent<UISprite>().enabled = false;

            // A prefab without an AbstractCharacter gets no model, which leaves the picture area
            // empty because the sprite is already disabled.
            if (FightingCharacterController.SP.UnitPrefabs[this.unitType].GetComponent<AbstractCharacter>() != null)
            {
                unitModell = Instantiate(FightingCharacterController.SP.UnitPrefabs[this.unitType], new Vector3(0, 0, 0), new Quaternion()) as GameObject;
                // Uses the label text, so UnitName must already hold the unit's name.
                unitModell.name = "Preview_" + this.UnitName.text;                
                unitModell.transform.parent = this.UnitPicture.transform;                
                // Removing the Rigidbody keeps physics from moving the preview.
                Destroy(unitModell.GetComponent<Rigidbody>());

                // Uniform scale of 80% of the character's PreviewSize; for example, PreviewSize 50
                // gives 40 on every axis.
                unitModell.transform.localScale = new Vector3(unitModell.transform.GetComponent<AbstractCharacter>().PreviewSize * 0.8f,
                    unitModell.transform.GetComponent<AbstractCharacter>().PreviewSize * 0.8f,
                    unitModell.transform.GetComponent<AbstractCharacter>().PreviewSize * 0.8f);
                // Vertical offset depends on unit type: flying units sit lower (-58), catapult,
                // mortar and tank higher (-28), others at -38; z -70 keeps the model in front of
                // the card.
                if (this.unitType == (int)UnitType.FlyingUnit || this.unitType == (int)UnitType.Bomb || this.unitType == (int)UnitType.RangedBalloon || this.unitType == (int)UnitType.Toxinhunter)    
                {
                    unitModell.transform.localPosition = new Vector3(0, -58, -70);
                }
                else if (this.unitType == (int)UnitType.Catapult || this.unitType == (int)UnitType.Mortar || this.unitType == (int)UnitType.Tank)
                {
                    unitModell.transform.localPosition = new Vector3(0, -28, -70);
                }
                else
                {
                    unitModell.transform.localPosition = new Vector3(0, -38, -70);
                }
                // Sets the world rotation after parenting, so the model's tilt does not depend on
                // the card's own rotation.
                unitModell.transform.rotation = Quaternion.Euler(15, 140, 345);
                // Puts the model and all of its children on the NGUI layer. Setting only the root
                // would leave child meshes on their prefab layers.
                ChangeLayer.SetLayerRecursively(unitModell.gameObject, LayerMask.NameToLayer("NGUI"));
            }
        }        
    }

    /// <summary>
    /// Fills the card for one unit and chooses its look. It must run before SetAmount or Update
    /// rely on unitType, Level, UnitName and gridPos. currentUnitType starts as unitType even when
    /// the amount is zero, so the first SelectUnit then clears the controller to -1.
    /// </summary>
    public void SetData(string name, int amount,int unitType, int level, int upgrade, Vector3 gridPos)
    {
        this.Amount = amount;
        this.unitType = unitType;
        this.currentUnitType = this.unitType;
        this.Level = level;      
        this.UnitAmount.text = amount.ToString();
        this.UnitName.text = name;
        this.UnitUpgrade.text = upgrade.ToString();
        // The label reads as the translated LEVEL text, then ": ", then the number; for example,
        // level 7 ends in ": 7".
        this.LevelText.text = Translation.SP.GetTranslation("LEVEL") + ": " + level.ToString();

        this.Shine.SetActive(false);

        if (this.Amount == 0)
        {
            if (this.Level > Player.SP.CurrentPlayerData.PlayerLevel.Level)
            {
                this.UnitBG.spriteName = "Karte_i";
                this.UnitAmountBG.spriteName = "preisschild_i"; 
                this.LevelBG.SetActive(true);
                this.BuyUnitBTN.SetActive(false);
                this.UnitDetailBTN.SetActive(false);
                this.UnitAmountBG.gameObject.SetActive(false);
                this.UnitPicture.GetComponent<UISprite>().enabled = true;
                this.UnitPicture.GetComponent<UISprite>().spriteName = "InactiveUnit_" + unitType;
            }
            else
            {
                this.UnitAmountBG.gameObject.SetActive(true);
                this.LevelBG.SetActive(false);
                this.UnitPicture.GetComponent<UISprite>().enabled = true;
                this.UnitPicture.GetComponent<UISprite>().spriteName = "InactiveUnit_"+unitType;
                this.UnitBG.spriteName = "Karte_i";
                this.UnitAmountBG.spriteName = "preisschild_i";  

                if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
                {
                    this.BuyUnitBTN.SetActive(true);
                    this.UnitDetailBTN.SetActive(true);
                }
                else
                {
                    this.BuyUnitBTN.SetActive(false);
                    this.UnitDetailBTN.SetActive(false);
                }

            }
        }
        else
        {
            // Owned cards show the amount tag and hide the level hint.
            this.UnitAmountBG.gameObject.SetActive(true);
            this.LevelBG.SetActive(false);
            this.UnitBG.spriteName = "Karte_n";
            this.UnitAmountBG.spriteName = "preisschild"; 
            this.BuyUnitBTN.SetActive(false);

            if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
            {
                this.UnitDetailBTN.SetActive(true);
            }
            else
            {
                this.UnitDetailBTN.SetActive(false);
            }

            this.UnitPicture.GetComponent<UISprite>().enabled = false;

            if (FightingCharacterController.SP.UnitPrefabs[this.unitType].GetComponent<AbstractCharacter>() != null)
            {
                // The model is spawned at the origin and then parented, and its final place comes
                // from the localPosition set below.
                unitModell = Instantiate(FightingCharacterController.SP.UnitPrefabs[this.unitType], new Vector3(0, 0, 0), new Quaternion()) as GameObject;
                unitModell.name = "Preview_" + name;
                unitModell.transform.parent = this.UnitPicture.transform;                
                Destroy(unitModell.GetComponent<Rigidbody>());

                unitModell.transform.localScale = new Vector3(unitModell.transform.GetComponent<AbstractCharacter>().PreviewSize * 0.8f,
                    unitModell.transform.GetComponent<AbstractCharacter>().PreviewSize * 0.8f,
                    unitModell.transform.GetComponent<AbstractCharacter>().PreviewSize * 0.8f);

                if (this.unitType == (int)UnitType.FlyingUnit || this.unitType == (int)UnitType.Bomb || this.unitType == (int)UnitType.RangedBalloon || this.unitType == (int)UnitType.Toxinhunter)    
                {
                    unitModell.transform.localPosition = new Vector3(0, -58, -70);
                }
                else if (this.unitType == (int)UnitType.Catapult || this.unitType == (int)UnitType.Mortar || this.unitType == (int)UnitType.Tank)
                {
                    unitModell.transform.localPosition = new Vector3(0, -28, -70);
                }
                else
                {
                    unitModell.transform.localPosition = new Vector3(0, -38, -70);
                }

                unitModell.transform.rotation = Quaternion.Euler(15, 140, 345);
                ChangeLayer.SetLayerRecursively(unitModell.gameObject, LayerMask.NameToLayer("NGUI"));
            }
        }

        // Stored last; Update measures against this point from then on.
        this.gridPos = gridPos;
    }

    /// <summary>
    /// Per-frame layout. Cards within 0.25 of gridPos scale and stack above the rest, cards within
    /// 0.2 select their unit, and cards beyond 1 hide their picture.
    /// </summary>
    private void Update()
    {
        // Rounds the distance to 4 decimals, so any distance under 0.00005 becomes 0.
        float distanceNumber = (float)System.Math.Round(Vector3.Distance(this.gridPos, this.gameObject.transform.position),4);

        // Zero is replaced by 0.01 so the 100 / distance below stays finite. A card sitting on
        // gridPos gets a base depth of ceil(100 / 0.01) = 10000.
        if (distanceNumber == 0)
        {
            distanceNumber = 0.01f;
        }

        // Near band. For example, a distance of 0.05 gives ceil(100 / 0.05) = 2000, so UnitBG gets
        // depth 2001 and the buttons get 2201. Even at 0.2499 the base is 401, above the far
        // depths of 1 to 202, so a near card always draws over far ones.
        if (distanceNumber < 0.25f)
        {
            // Together the two tests hold only below 0.1, since 0.9 - d > 0.8 needs d < 0.1. Scale
            // runs from 0.99 at d = 0.01 down to just over 0.9, and between 0.1 and 0.25 the last
            // scale set is kept.
            if ((1.0f - distanceNumber > 0.8f) && (0.9f - distanceNumber > 0.8))
            {
                this.Item.transform.localScale = new Vector3((1.0f - distanceNumber), (1.0f - distanceNumber), 1);     
            }

            // The offsets keep the card's inner stacking: background and shine +1, name and
            // picture +2, badge backgrounds +3, their text and icons +4, buttons +201 and the
            // detail icon +202.
            this.UnitBG.depth = Mathf.CeilToInt(100.0f / distanceNumber) + 1;
            this.Shine.GetComponent<UISprite>().depth = Mathf.CeilToInt(100.0f / distanceNumber) + 1;
            this.UnitName.depth = Mathf.CeilToInt(100.0f / distanceNumber) + 2;
            this.UnitPicture.GetComponent<UISprite>().depth = Mathf.CeilToInt(100.0f / distanceNumber) + 2;
            this.UnitUpgradeBG.depth = Mathf.CeilToInt(100.0f / distanceNumber) + 3;
            this.UnitUpgrade.depth = Mathf.CeilToInt(100.0f / distanceNumber) + 4;
            this.LevelBG.GetComponent<UISprite>().depth = Mathf.CeilToInt(100.0f / distanceNumber) + 3;
            this.LevelText.depth = Mathf.CeilToInt(100.0f / distanceNumber) + 4;
            this.UnitAmountBG.GetComponent<UISprite>().depth = Mathf.CeilToInt(100.0f / distanceNumber) + 3;
            this.UnitAmount.depth = Mathf.CeilToInt(100.0f / distanceNumber) + 4;
            this.UnitAmountIcon.GetComponent<UISprite>().depth = Mathf.CeilToInt(100.0f / distanceNumber) + 4;
            this.BuyUnitBTN.GetComponent<UISprite>().depth = Mathf.CeilToInt(100.0f / distanceNumber) + 201;
            this.UnitDetailBTN.GetComponent<UISprite>().depth = Mathf.CeilToInt(100.0f / distanceNumber) + 201;
            this.UnitDetailIcon.depth = Mathf.CeilToInt(100.0f / distanceNumber) + 202;

            // Below 0.2 this runs every frame; SelectUnit itself returns early once the controller
            // holds currentUnitType.
            if (distanceNumber < 0.2f)
            {
                this.SelectUnit();
            }
            UnitPicture.SetActive(true);
        }
        else
        {
            // Far cards fall back to scale 0.8 and fixed depths in the same stacking order.
            this.Item.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            this.UnitBG.depth = 1;
            this.Shine.GetComponent<UISprite>().depth = 1;
            this.UnitName.depth = 2;
            this.UnitPicture.GetComponent<UISprite>().depth = 2;
            this.UnitUpgradeBG.depth = 3;
            this.UnitUpgrade.depth = 4;
            this.LevelBG.GetComponent<UISprite>().depth = 3;
            this.LevelText.depth = 4;
            this.UnitAmountBG.GetComponent<UISprite>().depth = 3;
            this.UnitAmount.depth = 4;
            this.UnitAmountIcon.GetComponent<UISprite>().depth = 4;
            this.BuyUnitBTN.GetComponent<UISprite>().depth = 201;
            this.UnitDetailBTN.GetComponent<UISprite>().depth = 201;
            this.UnitDetailIcon.depth = 202;

            // Beyond distance 1 the picture object is deactivated, and with it any preview model
            // parented under it.
            if (distanceNumber > 1)
            {
                UnitPicture.SetActive(false);      
            }
            else
            {    
                UnitPicture.SetActive(true);      
            }

        }
    }
}
